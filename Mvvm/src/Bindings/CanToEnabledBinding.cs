/*
 * Binds IsEnabled to each view-model property whose name starts with "Can", targeting the element
 * named by the rest of the name: CanSave drives the element named Save.
 */
using System.Linq;
using System.Windows;

namespace Mvvm.Bindings
{
	internal class CanToEnabledBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory,
			FrameworkElement view,
			object viewModel)
		{
			viewModel
				.GetType()
				.GetProperties()
				.Where(it => it.Name.StartsWith("Can"))
				.Select(it => new { FrameworkElement = view.FindName(it.Name.Remove(startIndex: 0, count: 3)) as FrameworkElement, Property = it })
				.Where(it => it.FrameworkElement != null)
				.Where(it => it.FrameworkElement.GetBindingExpression(FrameworkElement.IsEnabledProperty) == null)
				.ForEach(it => it.FrameworkElement.SetBinding(FrameworkElement.IsEnabledProperty, it.Property.Name));
		}
	}
}
