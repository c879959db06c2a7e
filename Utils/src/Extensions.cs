/*
 * Helpers that read an optional XML child's text, return changed copies of arrays rather than
 * altering them, and let Autofac build types through constructors picked by binding flags.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autofac.Builder;
using Autofac.Core.Activators.Reflection;

namespace Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Returns null when the element is missing.
        /// </summary>
        public static string GetElementValue(this XElement element, XName name)
        {
            var child = element.Element(name);
            return child == null ? null : child.Value;
        }

        public static T[] Add<T>(this T[] array, T item)
        {
            // The input array is left untouched; [1,2].Add(3) returns a new [1,2,3].
            return array.Concat(new[] { item }).ToArray();
        }

        public static T[] Remove<T>(this T[] array, T item)
        {
            // Every element equal to item by object.Equals is dropped, so duplicates all go:
            // [1,2,1].Remove(1) gives [2].
            return array.Where(it => !Equals(it, item)).ToArray();
        }

        /// <summary>
        /// Lets Autofac use the instance constructors that the binding flags select, e.g. internal ones.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> FindConstructorsWith<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration, BindingFlags bindingFlags)
            where TActivatorData : ReflectionActivatorData
        {
            // Instance is always added, so callers pass only the visibility flags, such as
            // NonPublic.
            return Autofac.RegistrationExtensions.FindConstructorsWith(registration, type => type.GetConstructors(BindingFlags.Instance | bindingFlags));
        }
    }
}
