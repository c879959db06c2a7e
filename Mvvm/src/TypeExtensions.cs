/*
 * Casts an object only when its runtime type is exactly the requested class.
 */
namespace Mvvm {
    public static class TypeExtensions {
        public static T AsExactly<T>(this object me) where T : class {
            if (me == null) return null;
            return me.GetType() == typeof (T) ? (T) me : null;
        }
    }
}
