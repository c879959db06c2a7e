using System;

namespace Utils.CtorSubstitution
{
    /// <summary>
    /// The property is set from the container after the component is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InAttribute : Attribute
    {
    }

    /// <summary>
    /// The field is left as the constructor leaves it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreAttribute : Attribute
    {
    }
}
