using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Rendaro.UIRuntime
{
    /// <summary>
    /// The properties of patch controls that a "$Action" can be bound to, with the way each one
    /// calls the action.
    /// </summary>
    public static class ControlPropertyManager
    {
        private static readonly List<ControlProperty> Properties = new List<ControlProperty>();

        public static ControlProperty<T> RegisterProperty<T>(string name) where T : DependencyObject
        {
            var property = new ControlProperty<T>(name);
            lock (Properties)
                Properties.Add(property);
            return property;
        }

        internal static void BindAsAction(DependencyObject control, string name, Action<object> callback)
        {
            List<ControlProperty> properties;
            lock (Properties)
                properties = Properties.Where(it => it.Name == name && it.ControlType.IsInstanceOfType(control)).ToList();
            foreach (var property in properties)
                property.Bind(control, callback);
        }
    }

    public abstract class ControlProperty
    {
        protected ControlProperty(string name, Type controlType)
        {
            Name = name;
            ControlType = controlType;
        }

        public string Name { get; private set; }
        public Type ControlType { get; private set; }

        internal abstract void Bind(DependencyObject control, Action<object> callback);
    }

    public class ControlProperty<T> : ControlProperty where T : DependencyObject
    {
        private Action<T, Action<object>> _bindAction;

        internal ControlProperty(string name) : base(name, typeof(T))
        {
        }

        /// <summary>
        /// The given method hooks the control's event up to the callback, which invokes the bound
        /// action with its parameter.
        /// </summary>
        public void BindAsAction(Action<T, Action<object>> bindAction)
        {
            _bindAction = bindAction;
        }

        internal override void Bind(DependencyObject control, Action<object> callback)
        {
            if (_bindAction != null)
                _bindAction((T)control, callback);
        }
    }
}
