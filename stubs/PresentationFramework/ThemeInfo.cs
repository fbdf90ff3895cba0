/*
 * Test-only stand-in for PresentationFramework, the WPF assembly that Mono does not have. It holds
 * only the ThemeInfo assembly attribute the library carries. Without it Mono cannot read the
 * library's own attributes, and so every ResourceManager on the library (string tables, icons, the
 * Windows Forms layouts) fails before it reads a resource. All other WPF types stay absent, so code
 * that touches them still cannot run under Mono.
 */
namespace System.Windows
{
    public enum ResourceDictionaryLocation
    {
        None = 0,
        SourceAssembly = 1,
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
        }
    }
}
