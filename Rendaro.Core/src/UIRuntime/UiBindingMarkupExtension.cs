using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Rendaro.UIRuntime
{
    /// <summary>
    /// What "$Path" in the patch UI code becomes: it records the control and property it is set on,
    /// so PatchManager can bind them to the patch member the path names.
    /// </summary>
    public class UiBindingMarkupExtension : MarkupExtension
    {
        private static readonly List<UiBindingMarkupExtension> Registrations = new List<UiBindingMarkupExtension>();

        public UiBindingMarkupExtension(string bindingPath)
        {
            BindingPath = bindingPath;
        }

        public string BindingPath { get; private set; }
        public DependencyObject Parent { get; private set; }
        /// <summary>
        /// A DependencyProperty, or the PropertyInfo of a plain property.
        /// </summary>
        public object Property { get; private set; }

        public static IEnumerable<UiBindingMarkupExtension> GetRegistrations()
        {
            lock (Registrations)
                return Registrations.ToList();
        }

        public static void RemoveRegistration(IEnumerable<UiBindingMarkupExtension> registrations)
        {
            lock (Registrations)
                Registrations.RemoveAll(registrations.Contains);
        }

        /// <summary>
        /// The property keeps its default until the first refresh of the binding.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            Parent = target.TargetObject as DependencyObject;
            Property = target.TargetProperty;
            lock (Registrations)
                Registrations.Add(this);

            var dependencyProperty = Property as DependencyProperty;
            if (dependencyProperty != null)
                return dependencyProperty.DefaultMetadata.DefaultValue;
            var propertyInfo = Property as PropertyInfo;
            return propertyInfo != null && propertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(propertyInfo.PropertyType) : null;
        }
    }
}
