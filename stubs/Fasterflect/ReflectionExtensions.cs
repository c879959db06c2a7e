// Stand-in for the Fasterflect library, which no package registry serves: the reflection
// helpers Rendaro calls, done with plain reflection.
using System.Reflection;

namespace Fasterflect
{
    public static class ReflectionExtensions
    {
        public static object Get(this FieldInfo field, object target)
        {
            return field.GetValue(target);
        }

        public static void Set(this FieldInfo field, object target, object value)
        {
            field.SetValue(target, value);
        }

        public static object Get(this PropertyInfo property, object target)
        {
            return property.GetValue(target, null);
        }

        public static void Set(this PropertyInfo property, object target, object value)
        {
            property.SetValue(target, value, null);
        }

        public static bool HasAttribute<T>(this MemberInfo member) where T : System.Attribute
        {
            return member.IsDefined(typeof(T), true);
        }
    }
}
