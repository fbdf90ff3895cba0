/*
 * Supplies a ToolTipResolver as the resolver this converter creates.
 */
namespace Autodesk.Private.Windows
{
    class ToolTipResolverConverter : UriResolverConverter
    {
        protected override UriResolver CreateUriResolver()
        {
            return new ToolTipResolver();
        }
    }
}
