/*
 * Abstract WPF button base that adds a checked state and two mouse-driven press actions. The
 * static constructor registers PressDown and PressUp with ControlPropertyManager, so that when
 * bound, a left-button down or up on the button calls the supplied callback with PressDownParam or
 * PressUpParam. IsChecked is a dependency property whose change callback forwards to the virtual
 * OnIsCheckedChanged for subclasses.
 */
using Rendaro.UIRuntime;
using System;
using System.Windows;
using System.Windows.Input;

namespace Rendaro.PatchUiControls
{
    public abstract class ButtonBase : UiControl
    {
        /// <summary>
        /// Defaults to false. The change callback casts the sender to ButtonBase, so it runs for
        /// instances of every derived class and hands off to their override.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ButtonBase), new UIPropertyMetadata(false, (s, e) =>
        {
            var button = (ButtonBase)s;
            button.OnIsCheckedChanged();
        }));

        static ButtonBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonBase), new FrameworkPropertyMetadata(typeof(ButtonBase)));
            ControlPropertyManager.RegisterProperty<ButtonBase>("PressDown").BindAsAction((button, callback) =>
            {
                // The preview (tunnelling) event reaches the button before its template children,
                // and PressDownParam is read at click time, not when the action is bound.
                button.PreviewMouseLeftButtonDown += delegate(object s, MouseButtonEventArgs e)
                {
                    callback(button.PressDownParam);
                };
            });
            ControlPropertyManager.RegisterProperty<ButtonBase>("PressUp").BindAsAction((button, callback) =>
            {
                button.PreviewMouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e)
                {
                    callback(button.PressUpParam);
                };
            });
        }

        [Utils.Documentation.Doc]
        public string PressDown { get; set; }

        [Utils.Documentation.Doc]
        public int PressDownParam { get; set; }

        [Utils.Documentation.Doc]
        public string PressUp { get; set; }

        [Utils.Documentation.Doc]
        public int PressUpParam { get; set; }

        [Utils.Documentation.Doc]
        public bool IsChecked
        {
            get { return (bool)this.GetValue(ButtonBase.IsCheckedProperty); }
            set { this.SetValue(ButtonBase.IsCheckedProperty, value); }
        }

        /// <summary>
        /// Empty hook, called for any change of IsChecked, whether from code, a binding or a style.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
        }
    }
}
