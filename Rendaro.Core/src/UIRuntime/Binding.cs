/*
 * Describes one link between a UI property and a patch member, and keeps the state of its UI end.
 * FrontendBindingEndpoint reads and writes either a DependencyProperty or a plain property through
 * reflection, and watches it for changes. A change raised while its own SetValue writes counts as
 * the patch's, and any other change marks a user value. On each refresh UiManager first takes that
 * value once through TryTakeUserValue and passes it to the backend. Only when there is none does
 * it push the patch's value in through SetValue, so a user edit reaches the patch before the
 * patch's value can replace it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace Rendaro.UIRuntime
{
    /// <summary>
    /// Joins a property of the patch UI to a member of the patch.
    /// </summary>
    public class Binding
    {
        public Binding(FrontendBindingEndpoint frontend, BackendBindingEndpoint backend, int? index)
        {
            Frontend = frontend;
            Backend = backend;
            Index = index;
        }

        public FrontendBindingEndpoint Frontend { get; private set; }
        public BackendBindingEndpoint Backend { get; private set; }
        /// <summary>
        /// Passed to the backend with every get and set of the value; it may be null.
        /// </summary>
        public int? Index { get; private set; }
    }

    /// <summary>
    /// The UI end of a binding: a property of a control. Used on the control's thread only.
    /// </summary>
    public class FrontendBindingEndpoint
    {
        private readonly DependencyProperty _dependencyProperty;
        private readonly PropertyInfo _propertyInfo;
        private bool _isSettingValue;
        private bool _hasUserValue;

        /// <summary>
        /// property must be a DependencyProperty or a PropertyInfo. A DependencyProperty is watched
        /// through its descriptor. A plain property is watched only when the parent implements
        /// INotifyPropertyChanged; otherwise user changes to it are never marked.
        /// </summary>
        public FrontendBindingEndpoint(DependencyObject parent, object property)
        {
            Parent = parent;
            _dependencyProperty = property as DependencyProperty;
            _propertyInfo = property as PropertyInfo;
            if (_dependencyProperty != null)
                DependencyPropertyDescriptor.FromProperty(_dependencyProperty, parent.GetType()).AddValueChanged(parent, (s, e) => OnValueChanged());
            else if (parent is INotifyPropertyChanged)
                ((INotifyPropertyChanged)parent).PropertyChanged += (s, e) => { if (e.PropertyName == PropertyName) OnValueChanged(); };
        }

        public DependencyObject Parent { get; private set; }

        public string PropertyName
        {
            get { return _dependencyProperty != null ? _dependencyProperty.Name : _propertyInfo.Name; }
        }

        private Type PropertyType
        {
            get { return _dependencyProperty != null ? _dependencyProperty.PropertyType : _propertyInfo.PropertyType; }
        }

        public object GetValue()
        {
            return _dependencyProperty != null ? Parent.GetValue(_dependencyProperty) : _propertyInfo.GetValue(Parent, null);
        }

        /// <summary>
        /// Shows the patch's value, converted to the property's type; a value that does not
        /// convert is not shown.
        /// </summary>
        public void SetValue(object value)
        {
            var uiControl = Parent as IUiControl;
            if (uiControl != null && !uiControl.EnableBindToMe)
                return;
            // For example, the double 3.7 bound to an int property is shown as 4. A value of
            // another type is dropped for an enum property or when it is not IConvertible, and a
            // string that does not parse makes ChangeType throw.
            if (value != null && !PropertyType.IsInstanceOfType(value))
            {
                if (!(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(PropertyType) || PropertyType.IsEnum)
                    return;
                value = Convert.ChangeType(value, PropertyType, CultureInfo.InvariantCulture);
            }
            // Skipping an equal value means a refresh that changes nothing does not write to the
            // control.
            if (Equals(GetValue(), value))
                return;

            // While the write raises its change notice, the flag makes OnValueChanged treat that
            // change as the patch's, not the user's; finally clears the flag even when the write
            // throws.
            _isSettingValue = true;
            try
            {
                if (_dependencyProperty != null)
                    Parent.SetValue(_dependencyProperty, value);
                else
                    _propertyInfo.SetValue(Parent, value, null);
            }
            finally
            {
                _isSettingValue = false;
            }
        }

        /// <summary>
        /// True once after the user changed the value.
        /// </summary>
        public bool TryTakeUserValue(out object value)
        {
            value = null;
            if (!_hasUserValue)
                return false;
            // The flag is cleared before reading, so the next call returns false until the user
            // changes the value again.
            _hasUserValue = false;
            value = GetValue();
            return true;
        }

        private void OnValueChanged()
        {
            if (!_isSettingValue)
                _hasUserValue = true;
        }
    }
}
