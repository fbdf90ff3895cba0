namespace Autodesk.Private.Windows
{
}
