/*
 * Gives each ItemsControl that shares a view-model property's name a template that builds item
 * views through the view factory, and fills it from that property.
 */
using System.Collections;
using System.Linq;
using System.Windows.Controls;

namespace Mvvm.Bindings
{
	internal class ItemsControlBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory, 
			System.Windows.FrameworkElement view, 
			object viewModel)
		{
			viewModel
				.GetType()
				.GetProperties()
				.Select(it => new {ItemsControl = view.FindName(it.Name).AsExactly<ItemsControl>(), Property = it})
				.Where(it => it.ItemsControl != null)
				.ForEach(it =>
				{
					it.ItemsControl.ItemTemplate = new DynamicDataTemplate(viewFactory).DataTemplate;
					var collection = it.Property.GetValue(viewModel, null);
					// The value is read once and assigned, not bound, so a later replacement of
					// the collection is not seen. Null or a non-enumerable value gives an empty
					// list.
					it.ItemsControl.ItemsSource = collection as IEnumerable ?? Enumerable.Empty<object>();
				});
		}
	}
}
