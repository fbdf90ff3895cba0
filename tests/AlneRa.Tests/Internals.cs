/*
 * Reaches the library's members by name through reflection. Type resolves a full name in the
 * assembly that holds RibbonSeparatorStyle, New runs a constructor matched to the arguments, Call
 * runs a method, and Get reads a property or field. Passing a Type as the target means a static
 * member.
 */
using System;
using System.Linq;
using System.Reflection;

namespace AlneRa.Tests
{
    // The library's internal classes are reached by reflection: under Mono an InternalsVisibleTo
    // check loads every assembly attribute of AlneRa, and its ThemeInfo needs WPF, which Mono lacks.
    internal static class Internals
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public static readonly Assembly Library = typeof(Autodesk.Windows.RibbonSeparatorStyle).Assembly;

        public static Type Type(string name) => Library.GetType(name, true);

        public static object New(string type, params object[] args) =>
            Activator.CreateInstance(Type(type), All | BindingFlags.CreateInstance, null, args, null);

        public static object Call(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            // Takes the first method with this name and parameter count; argument types are not
            // compared.
            var m = t.GetMethods(All).First(x => x.Name == method && x.GetParameters().Length == args.Length);
            // Rethrowing the inner exception lets tests catch the library's own exception type.
            try { return m.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static object Get(object target, string member)
        {
            Type t = target as Type ?? target.GetType();
            object self = target is Type ? null : target;
            var p = t.GetProperty(member, All);
            // A property wins over a field of the same name.
            return p != null ? p.GetValue(self, null) : t.GetField(member, All).GetValue(self);
        }
    }
}
