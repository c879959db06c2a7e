/*
 * String helpers turn library file paths into class and namespace names and parse indexed binding
 * expressions such as "Gain[3]". FieldAndPropWrapper pairs a member's name and type with getter
 * and setter delegates that take an optional index. It uses the same parser to decide whether a
 * binding expression names that member.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Rendaro
{
    public static class Extensions
    {
        /// <summary>
        /// The file name without its extension must be a valid identifier, e.g. "My Patch.rendaro" is
        /// rejected for the space.
        /// </summary>
        public static string GetClassName(this string fileName)
        {
            var className = Path.GetFileNameWithoutExtension(fileName);
            if (!CodeGenerator.IsValidLanguageIndependentIdentifier(className))
                throw new System.Exception("'" + className + "' is not a valid class name.");
            return className;
        }

        /// <summary>
        /// Turns a path under rootPath into a namespace: "Bass\Lead-1.rendaro" gives
        /// "RootBass.Lead-1", then "RootBass._Lead__1". Each dot becomes "._" so segments starting
        /// with a digit stay valid.
        /// </summary>
        public static string GetNameSpace(this string fileName, string rootPath)
        {
            // Trace with a root that has no trailing separator: file "C:\Lib\Bass\Lead-1.rendaro"
            // and root "C:\Lib" leave "\Bass\Lead-1.rendaro". That becomes ".Bass.Lead-1" and then
            // "Root._Bass._Lead__1". The form shown in the summary needs a root that ends in a
            // separator.
            var namespaceName = "Root" + Path.GetFileNameWithoutExtension(fileName.SubtractLeftPath(rootPath).Replace("\\", "."));
            return namespaceName.Replace("-", "__").Replace(".", "._");
        }

              public static string SubtractLeftPath(this string path, string prefix)
        {
            // The prefix test is case-sensitive. A path that is not under the prefix is returned
            // whole, apart from a leading dot.
            if(path.StartsWith(prefix)) path = path.Substring(prefix.Length);
            return path.StartsWith(".") ? path.Remove(0, 1) : path;
        }

        public static bool TryGetBindingIndex(this string bindingExpression, out int? index,
                                             out string bindingExpressionWithoutIndex)
        {
            index = null;
            bindingExpressionWithoutIndex = bindingExpression;

            if (!bindingExpression.EndsWith("]"))
                return false;

            // Walks backwards from the character before "]", collecting digits until "[". The
            // counter ends as the length of "[digits]". Example: "Gain[12]" reaches "[" with
            // counter 4, giving index 12 and "Gain". "Gain[]", "Gain[-1]" and digits with no "["
            // return false and leave the expression unchanged.
            var reversedChars = bindingExpression.ToCharArray().Reverse().Skip(1);

            string indexString = string.Empty;
            var counter = 1;
            foreach (var c in reversedChars)
            {
                counter++;
                if (char.IsDigit(c))
                    indexString = c + indexString;
                else if (c == '[' && indexString != string.Empty)
                {
                    int indexResult;
                    if (int.TryParse(indexString, out indexResult))
                    {
                        index = indexResult;
                        bindingExpressionWithoutIndex = bindingExpression.Substring(0,
                                                                                    bindingExpression.Length - counter);
                        return true;
                    }
                    // Reached when the digits are too large for an int.
                    return false;
                }
                else
                    return false;
            }
            return false;
        }
    }

    class FieldAndPropWrapper
    {
        public FieldAndPropWrapper(string memberName, System.Type memberType, bool persist, System.Func<int?, object> getValueMethod, System.Action<object, int?> setValueMethod)
        {
            MemberName = memberName;
            MemberType = memberType;
            Persist = persist;
            GetValueMethod = getValueMethod;
            SetValueMethod = setValueMethod;
            // A delegate type's BaseType is MulticastDelegate, so any delegate member other than
            // Action or Action<T> is rejected here. Non-delegate types pass.
            if(typeof(System.Delegate).IsAssignableFrom(MemberType.BaseType) && !IsAction)
            {
                throw new System.Exception(string.Format("Cannot bind the member {0} of type {1}. Type must be Action or Action<T>.", memberName, memberType));
            }
        }

        public string MemberName { get; private set; }
        public System.Type MemberType { get; private set; }
        public bool Persist { get; private set; }
        public System.Func<int?, object> GetValueMethod { get; private set; }
        public System.Action<object, int?> SetValueMethod { get; private set; }
        public bool IsAction { get { return IsParamlessAction || IsParamAction; } }
        public bool IsParamAction { get { return MemberType.IsGenericType && MemberType.GetGenericTypeDefinition() == typeof(System.Action<>); } }
        public bool IsParamlessAction { get { return MemberType == typeof(System.Action); } }

        /// <summary>
        /// "Gain[3]" and "Gain" both match a member named Gain. An expression whose index fails to
        /// parse is compared whole.
        /// </summary>
        public bool BindingMatches(string bindingExpression)
        {
            int? index;
            string indexLess;
            if (!bindingExpression.TryGetBindingIndex(out index, out indexLess))
                return MemberName == bindingExpression;

            return MemberName == indexLess;
  
        }
    }
}
