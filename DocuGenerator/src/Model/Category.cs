/*
 * A read-only model for generated documentation: a Category groups DeclaringTypes, and each
 * DeclaringType carries its Properties, Constructors and Methods. Property, Method and Arg point
 * back to a DeclaringType for their types, so a page can render a member's type name and, where
 * CanLinkTo is set, link it. Every setter is private and each constructor copies its sequences
 * into lists, so an object keeps the contents it was built with.
 */
using System.Collections.Generic;
using System.Linq;

namespace DocuGenerator.Model
{
    /// <summary>
    /// A group of documented types, named after their category or namespace.
    /// </summary>
    public class Category
    {
        public Category(string name, IEnumerable<DeclaringType> types)
        {
            Name = name;
            // ToList takes a snapshot, so later changes to the caller's sequence are not seen; a
            // null types argument throws here.
            Types = types.ToList();
        }

        public string Name { get; private set; }
        public IEnumerable<DeclaringType> Types { get; private set; }
    }

    /// <summary>
    /// A type: one that has a page, with its members, or one that a member names.
    /// </summary>
    public class DeclaringType
    {
        public DeclaringType(string name, bool canLinkTo, string summary = null, IEnumerable<Property> properties = null,
            IEnumerable<Method> constructors = null, IEnumerable<Method> methods = null)
        {
            Name = name;
            CanLinkTo = canLinkTo;
            Summary = summary;
            // A missing collection becomes an empty list, so code walking Properties, Constructors
            // or Methods needs no null checks.
            Properties = (properties ?? Enumerable.Empty<Property>()).ToList();
            Constructors = (constructors ?? Enumerable.Empty<Method>()).ToList();
            Methods = (methods ?? Enumerable.Empty<Method>()).ToList();
        }

        public string Name { get; private set; }
        // Windows file names take no angle brackets: the page of Box<T> is Box(T).html.
        public string FileName { get { return Name.Replace('<', '(').Replace('>', ')'); } }
        public bool CanLinkTo { get; private set; }
        /// <summary>
        /// Summary stays null for a type built only from a name, such as one a member merely refers
        /// to.
        /// </summary>
        public string Summary { get; private set; }
        public IEnumerable<Property> Properties { get; private set; }
        public IEnumerable<Method> Constructors { get; private set; }
        public IEnumerable<Method> Methods { get; private set; }
    }

    public class Property
    {
        public Property(string name, DeclaringType type, string summary)
        {
            Name = name;
            Type = type;
            Summary = summary;
        }

        public string Name { get; private set; }
        public DeclaringType Type { get; private set; }
        public string Summary { get; private set; }
    }

    /// <summary>
    /// A method, or a constructor, which has no return type.
    /// </summary>
    public class Method
    {
        public Method(string name, DeclaringType returnType = null, string summary = null, string example = null, IEnumerable<Arg> args = null)
        {
            Name = name;
            ReturnType = returnType;
            Summary = summary;
            Example = example;
            // Null args becomes an empty list, so a method without parameters and one whose args
            // were left out look the same.
            Args = (args ?? Enumerable.Empty<Arg>()).ToList();
        }

        public string Name { get; private set; }
        public DeclaringType ReturnType { get; private set; }
        public string Summary { get; private set; }
        public string Example { get; private set; }
        public IEnumerable<Arg> Args { get; private set; }
    }

    public class Arg
    {
        public Arg(string name, DeclaringType type)
        {
            Name = name;
            // The argument's type is a full DeclaringType rather than a string, so it carries its
            // own CanLinkTo flag.
            Type = type;
        }

        public string Name { get; private set; }
        public DeclaringType Type { get; private set; }
    }
}
