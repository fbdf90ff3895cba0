using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Marks the attribute classes that the API checks skip.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    internal sealed class AdanIgnoreSymbolAttribute : Attribute
    {
        public AdanIgnoreSymbolAttribute()
        {
        }
    }
}
