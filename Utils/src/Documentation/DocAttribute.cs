using System;

namespace Utils.Documentation
{
    /// <summary>
    /// Marks a member for the generated patch API documentation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DocAttribute : Attribute
    {
        public string Summary { get; set; }
        public string Category { get; set; }
        public string Example { get; set; }
    }
}
