/*
 * Provides a templated numeric input whose text and numeric value are kept in step through
 * dependency property coercion. Text written to InputText is parsed and, if it differs, stored in
 * Value, whose coercion rounds it to Digits decimal places. The Value change callback then writes
 * the rounded number back into InputText, so InputText always coerces to the text of the current
 * Value. DisplayText combines Value and Unit and is announced through INotifyPropertyChanged
 * because it is a plain computed property. The template supplies a TextBox named PART_TextBox,
 * which gets select-all on focus, revert on Escape and move-on on Return.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rendaro.Frontend.Controls
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    public class NumericTextBox : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register("InputText",
                                                                                                  typeof(string),
                                                                                                  typeof(NumericTextBox),
                                                                                                  new FrameworkPropertyMetadata(
                                                                                                      string.Empty,
                                                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                                      (s, e) =>
                                                                                                      {
                                                                                                          var ntb = (NumericTextBox)s;
                                                                                                          ntb.OnPropertyChanged(
                                                                                                              "DisplayText");
                                                                                                      },
                                                                                                      (s, e) =>
                                                                                                      {
                                                                                                          var ntb = (NumericTextBox)s;
                                                                                                          // Coercion turns any incoming text into the text of
                                                                                                          // Value. With Digits 2, "3.14159" parses, sets Value
                                                                                                          // to 3.14 and returns "3.14". Unparsable text such
                                                                                                          // as "abc" leaves Value untouched and returns its
                                                                                                          // current text, e.g. "0". Parsing and formatting
                                                                                                          // both use the current culture.
                                                                                                          double val;
                                                                                                          if (double.TryParse(e.ToString(), out val) && ntb.Value != val) ntb.Value = val;
                                                                                                          return ntb.Value.ToString();
                                                                                                      }));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                                                                                              typeof(double),
                                                                                              typeof(NumericTextBox),
                                                                                              new FrameworkPropertyMetadata(0d,
                                                                                                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                                                            (s, e) =>
                                                                                                                            {
                                                                                                                                if (e.OldValue ==
                                                                                                                                    e.
                                                                                                                                        NewValue)
                                                                                                                                    return;
                                                                                                                                var ntb =
                                                                                                                                    (NumericTextBox)
                                                                                                                                    s;
                                                                                                                                // Writing the number back lets InputText show the
                                                                                                                                // rounded value when Value is set from a binding
                                                                                                                                // rather than typed.
                                                                                                                                ntb.InputText =
                                                                                                                                    e.NewValue.ToString();
                                                                                                                                ntb.OnPropertyChanged
                                                                                                                                    (
                                                                                                                                    "DisplayText");
                                                                                                                            },
                                                                                                                            (s, e) =>
                                                                                                                            {
                                                                                                                                // Rounding uses Math.Round's default to-even
                                                                                                                                // midpoint rule, so with Digits 0 (the default) 2.5
                                                                                                                                // becomes 2 and 3.5 becomes 4.
                                                                                                                                var dblVal = (double)e;
                                                                                                                                var ntb = (NumericTextBox)s;
                                                                                                                                return Math.Round(dblVal, ntb.Digits);
                                                                                                                            }));

        /// <summary>
        /// Backing field for Digits. It starts at 0, so Value is rounded to whole numbers until
        /// Digits is set.
        /// </summary>
        int _digits;
        static NumericTextBox()
        {
            // Points the default style key at this type so WPF looks up a default style keyed by
            // NumericTextBox rather than by Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBox),
                                                                      new FrameworkPropertyMetadata(typeof(NumericTextBox)));
        }
        public string InputText
        {
            get { return (string)GetValue(InputTextProperty); }
            set { SetValue(InputTextProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// For Value 3.5 and Unit "mm" this yields "3.5 mm", while a null Unit leaves a trailing
        /// space. Unit raises no change notification, so only Value and InputText changes refresh
        /// it.
        /// </summary>
        public string DisplayText { get { return Value + " " + Unit; } }
        /// <summary>
        /// Clamped to 0 through 15, the range Math.Round accepts for decimal places. Changing it
        /// does not re-round the current Value; only later sets are coerced with the new count.
        /// </summary>
        public int Digits { get { return _digits; } set { _digits = value < 0 ? 0 : value > 15 ? 15 : value; } }
        public string Unit { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a TextBox named PART_TextBox.
            var tb = (Template.FindName("PART_TextBox", this) as TextBox);
            tb.GotKeyboardFocus += (s, e) =>
                                   {
                                       // Selecting everything on focus lets a newly typed number
                                       // replace the old one instead of being inserted into it.
                                       tb.SelectAll();
                                   };

            // Escape reverts the edit, and Return moves focus to the next element in tab order.
            tb.KeyDown += (s, e) =>
                {
                    // Escape drops keyboard focus and restores the box to the last accepted
                    // InputText, discarding what was typed.
                    if (e.Key == Key.Escape)
                    {
                        Keyboard.ClearFocus();
                        tb.Text = InputText;
                    }
                    else if (e.Key == Key.Return)
                        tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        
                    
                };
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raised by hand for DisplayText, which has no dependency property of its own. It does
            // nothing when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
