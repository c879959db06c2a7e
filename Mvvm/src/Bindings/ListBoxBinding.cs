/*
 * Fills each ListBox named after a view-model property with that property's value, using an item
 * template built from the view factory. It then binds the SelectedItem of a ListBox to the
 * matching "Selected"-prefixed property. For example, SelectedOrder loses its prefix and gains an
 * "s", so it binds to a ListBox named "Orders".
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Mvvm.Bindings
{
	internal class ListBoxBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory,
			FrameworkElement view,
			object viewModel)
		{
			// The first ForEach fills each ListBox named after a property, then passes every
			// property on to the selection step.
			viewModel
				.GetType()
				.GetProperties()
				.Select(it => new {ListBox = view.FindName(it.Name).AsExactly<ListBox>(), Property = it})
				.ForEach(it =>
				{
					if (it.ListBox == null) return;
					// Each ListBox gets its own template instance built from the shared view
					// factory.
					it.ListBox.ItemTemplate = new DynamicDataTemplate(viewFactory).DataTemplate;
					var collection = it.Property.GetValue(viewModel, null);
					it.ListBox.ItemsSource = collection as IEnumerable ?? Enumerable.Empty<object>();
				})
				.Where(it => it.Property.Name.StartsWith("Selected"))
				.Select(it => new {ListBox = view.FindName(it.Property.Name.Remove(0,"Selected".Length) + "s").AsExactly<ListBox>(), it.Property})
				.Where(it => it.ListBox != null)
				.ForEach(it =>
				         	it.ListBox.SetBinding(Selector.SelectedItemProperty, it.Property.Name));
		}
	}
}
