/*
 * Common base for the runtime's custom controls, built on WPF Control. A static constructor
 * registers Label, Size and Padding as dependency properties. Each instance starts unfocusable and
 * centred, with five-unit padding. OnPropertyChanged gives derived classes INotifyPropertyChanged,
 * and GetTemplatePart lets them fetch named template elements without null checks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utils.Documentation;

// ReSharper disable once CheckNamespace
namespace Rendaro.UIRuntime
{
    public abstract class UiControl : Control, INotifyPropertyChanged, IUiControl
    {
        public static readonly DependencyProperty LabelProperty;

        public static readonly DependencyProperty SizeProperty;

        public static readonly DependencyProperty PaddingProperty;

        static UiControl()
        {
            UiControl.LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(UiControl), new UIPropertyMetadata(string.Empty));
            UiControl.SizeProperty = DependencyProperty.Register("Size", typeof(ControlSize), typeof(UiControl), new UIPropertyMetadata(ControlSize.S));
            UiControl.PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(UiControl), new PropertyMetadata(default(Thickness)));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UiControl), new FrameworkPropertyMetadata(typeof(UiControl)));
        }

        public bool EnableBindToMe { get; protected set; }

        protected UiControl()
        {
            // The control takes no keyboard focus and draws no focus rectangle.
            this.Focusable = false;
            this.FocusVisualStyle = null;
            this.EnableBindToMe = true;
            // This uses the hiding Padding below, so the five-unit default is stored in
            // UiControl.PaddingProperty.
            this.Padding = new Thickness(5);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
        }

        public virtual bool IsSmoothEnabled { get { return false; } }

        /// <summary>
        /// The control text.
        /// </summary>
        [Doc]
        public string Label
        {
            get { return (string) this.GetValue(UiControl.LabelProperty); }
            set { this.SetValue(UiControl.LabelProperty, value); }
        }

        /// <summary>
        /// The control size.
        /// </summary>
        [Doc]
        public ControlSize Size
        {
            get { return (ControlSize) this.GetValue(UiControl.SizeProperty); }
            set { this.SetValue(UiControl.SizeProperty, value); }
        }

        /// <summary>
        /// This hides Control.Padding. Values set here go to UiControl.PaddingProperty rather than
        /// the inherited property, so a template must bind to this one to see them.
        /// </summary>
        public new Thickness Padding
        {
            get { return (Thickness)this.GetValue(UiControl.PaddingProperty); }
            set { this.SetValue(UiControl.PaddingProperty, value); }
        }

        public bool WasChangedByUser { get; set; }

        protected T GetTemplatePart<T>(string partName) where T : class, new()
        { // Little helper to fallback on a temp object if there is no template part.
            // FindName gives null when the part is absent, and the cast gives null when the part
            // has another type. In both cases a new detached T is returned, so changes to it are
            // never shown on screen.
            return (this.Template.FindName(partName, this) as T) ?? (new T());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string p)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }
    }
}
