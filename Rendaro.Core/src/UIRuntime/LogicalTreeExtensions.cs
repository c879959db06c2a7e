using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Rendaro.PatchUiControls;

namespace Rendaro.UIRuntime
{
    public static class LogicalTreeExtensions
    {
        /// <summary>
        /// A patch without a control of its own passes null, which has no descendants. The content
        /// of a PatchPanel is another patch's UI and is left out.
        /// </summary>
        public static IEnumerable<DependencyObject> GetLogicalDescendants(this DependencyObject element, bool includeSelf)
        {
            var descendants = new List<DependencyObject>();
            if (element == null)
                return descendants;
            if (includeSelf)
                descendants.Add(element);
            if (element is PatchPanel)
                return descendants;
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
                descendants.AddRange(child.GetLogicalDescendants(true));
            return descendants;
        }
    }
}
