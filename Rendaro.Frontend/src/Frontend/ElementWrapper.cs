using System.Windows;
using System.Windows.Controls;

namespace Rendaro.Frontend
{
    /// <summary>
    /// Hosts a registered menu item in a list: being an element itself, the list shows it as it
    /// is.
    /// </summary>
    public class ElementWrapper<T> : ContentControl where T : UIElement
    {
        public ElementWrapper(T element)
        {
            Content = element;
        }
    }
}
