using System;
using System.Linq;
using System.Reflection;
using Utils.Documentation;

namespace DocuGenerator {
    internal static class Extensions {
        public static string GetTypeName(this System.Type that)
        {
            var args = that.GetGenericArguments();
            return args.Any() ?
                string.Format("{0}<{1}>", that.GetFormatedTypeName(), args.Select(GetTypeName).Aggregate((a, b) => a + ", " + b)) :
                that.GetFormatedTypeName();
        }

        public static string GetMethodName(this MethodBase that)
        {
            var args = that.GetGenericArguments();
            return args.Any() ?
                string.Format("{0}<{1}>", that.Name, args.Select(GetTypeName).Aggregate((a, b) => a + ", " + b)) :
                that.Name;
        }

        public static bool CanLinkTo(this System.Type that)
        {
            // Only types in a Rendaro namespace get a link, since only those have pages of their
            // own.
            return that.Namespace.StartsWith("Rendaro");
        }

        private static string GetFormatedTypeName(this System.Type that)
        {
            // Rendaro and System types keep the short name and all others use the full name. A
            // null Namespace throws here.
            var myName = that.Namespace.StartsWith("Rendaro") || that.Namespace.Equals("System") ? 
                that.Name : 
                (that.IsGenericType ? that.GetGenericTypeDefinition() : that).FullName;
            var args = that.GetGenericArguments();
            return args.Any() ?
                myName.Replace( "`" + args.Length, "") :
                myName;
        }

        public static DocAttribute Doc(this MemberInfo that, bool includeInherited = true)
        {
            // Only the first DocAttribute found counts, and null means the member carries no
            // marker.
            return that.GetCustomAttributes(includeInherited).OfType<DocAttribute>().FirstOrDefault();
        }
    }
}
