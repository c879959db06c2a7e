using System;

namespace Rendaro.Persistence
{
    /// <summary>
    /// A member of a patch and its value
    /// </summary>
    public class PropertyDto
    {
        public PropertyDto(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// The member's value is kept with the session even when no UI binds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PersistAttribute : Attribute
    {
    }
}
