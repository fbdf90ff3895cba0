/*
 * Declares three marker attributes with no members, each allowed on any target, more than once,
 * and inherited by derived members.
 */
using System;

namespace Autodesk.Windows
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    internal sealed class PublicApiAttribute : Attribute
    {
        public PublicApiAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    internal sealed class InternalUseOnlyAttribute : Attribute
    {
        public InternalUseOnlyAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    internal sealed class PrivateUseOnlyAttribute : Attribute
    {
        public PrivateUseOnlyAttribute()
        {
        }
    }
}
