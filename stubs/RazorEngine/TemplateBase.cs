// Part of the RazorEngine stand-in (see Razor.cs): the base class of the compiled templates.
using System;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Text;

namespace RazorEngine.Templating
{
    /// <summary>
    /// The base class of compiled templates: the generated Execute writes through these members.
    /// </summary>
    public abstract class TemplateBase
    {
        private StringBuilder _output;

        public dynamic Model { get; private set; }

        internal string Run(object model)
        {
            _output = new StringBuilder();
            // Wrapped, because the binder of a dynamic call sees no members of another assembly's
            // internal types, such as anonymous types.
            Model = new ReflectionDynamicObject(model);
            Execute();
            return _output.ToString();
        }

        public abstract void Execute();

        /// <summary>
        /// Written as it is, without HTML encoding.
        /// </summary>
        public object Raw(object value)
        {
            return new RawString(value);
        }

        public void Write(object value)
        {
            WriteTo(new StringWriter(_output), value);
        }

        public void WriteLiteral(string literal)
        {
            _output.Append(literal);
        }

        public static void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
                return;
            writer.Write(value is RawString ? value.ToString() : WebUtility.HtmlEncode(value.ToString()));
        }

        /// <summary>
        /// An attribute whose value holds code: each part is written after its prefix, literal
        /// parts as they are and code parts encoded.
        /// </summary>
        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            WriteLiteral(prefix.Item1);
            // Each part is a Tuple of its prefix, its value and whether it is literal.
            foreach (dynamic value in values)
            {
                WriteLiteral((string)value.Item1.Item1);
                if ((bool)value.Item3)
                    WriteLiteral(Convert.ToString((object)value.Item2.Item1));
                else
                    Write((object)value.Item2.Item1);
            }
            WriteLiteral(suffix.Item1);
        }

        private class RawString
        {
            private readonly object _value;

            public RawString(object value)
            {
                _value = value;
            }

            public override string ToString()
            {
                return Convert.ToString(_value);
            }
        }

        private class ReflectionDynamicObject : DynamicObject
        {
            private readonly object _target;

            public ReflectionDynamicObject(object target)
            {
                _target = target;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                var property = _target.GetType().GetProperty(binder.Name);
                result = property == null ? null : property.GetValue(_target, null);
                return property != null;
            }
        }
    }
}
