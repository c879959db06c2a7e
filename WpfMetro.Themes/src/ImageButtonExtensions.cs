/*
 * Declares two attached properties that any DependencyObject can carry, an ImageSource and an
 * IconSize, each stored in the object's own property store and read or written through a static
 * Get/Set pair.
 */
using System.Windows;
using System.Windows.Media;

namespace WpfMetro.Themes
{
    public static class ImageButtonExtensions
    {
        /// <summary>
        /// The metadata default is null, so an object that never set this property reads null.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.RegisterAttached("IconSource", typeof(ImageSource), typeof(ImageButtonExtensions), new UIPropertyMetadata(null));
        public static ImageSource GetIconSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageButtonExtensions.IconSourceProperty);
        }

        public static void SetIconSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageButtonExtensions.IconSourceProperty, value);
        }
        /// <summary>
        /// Defaults to IconSize.Medium, so the getter's unboxing cast always has a value to unbox.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.RegisterAttached("IconSize", typeof(IconSize), typeof(ImageButtonExtensions), new UIPropertyMetadata(IconSize.Medium));
        public static IconSize GetIconSize(DependencyObject obj)
        {
            return (IconSize)obj.GetValue(ImageButtonExtensions.IconSizeProperty);
        }

        public static void SetIconSize(DependencyObject obj, IconSize value)
        {
            obj.SetValue(ImageButtonExtensions.IconSizeProperty, value);
        }
    }
    /// <summary>
    /// No explicit values, so XSmall is 0 and Large is 3.
    /// </summary>
    public enum IconSize
    {
        XSmall,
        Small,
        Medium,
        Large
    }
}
