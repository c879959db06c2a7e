using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace EnumerableExtensions
{
    public static class VisualTreeExtensions
    {
        public static IEnumerable<DependencyObject> GetVisualDescendants(this DependencyObject element, bool includeSelf)
        {
            var descendants = new List<DependencyObject>();
            if (includeSelf)
                descendants.Add(element);
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                descendants.AddRange(VisualTreeHelper.GetChild(element, i).GetVisualDescendants(true));
            return descendants;
        }
    }
}
