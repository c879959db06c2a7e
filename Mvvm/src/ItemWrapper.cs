/*
 * Content host created by DynamicDataTemplate for each item. When first loaded, it asks the
 * factory registered under ViewFactoryKey for a view of its DataContext and shows that view.
 */
using System;
using System.Windows;
using Mvvm.Bindings;

namespace Mvvm
{
	public class ItemWrapper : System.Windows.Controls.ContentControl
	{
		public static readonly DependencyProperty VisualDelayProperty =
			DependencyProperty.Register("VisualDelay", typeof (TimeSpan), typeof (ItemWrapper), 
				new PropertyMetadata(default (TimeSpan)));

		static ItemWrapper()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (ItemWrapper), 
				new FrameworkPropertyMetadata(typeof (ItemWrapper)));
		}

		public string ViewFactoryKey { get; set; }

		public ItemWrapper()
		{
			Loaded +=ItemsControlContent_Loaded;
		}

		public TimeSpan VisualDelay
		{
			get { return (TimeSpan) GetValue(VisualDelayProperty); }
			set { SetValue(VisualDelayProperty, value); }
		}

		private void ItemsControlContent_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing first means the view is built only once, even if the element is loaded
			// again later.
			Loaded -= ItemsControlContent_Loaded;
			// If ViewFactoryKey is not in the table, the dictionary indexer throws.
			var visual = DynamicDataTemplate.ViewFactories[ViewFactoryKey].GetViewForModel(DataContext);
			Content = visual;

			Animate();
		}

		private void Animate()
		{
			Opacity = 1;
		}
	}
}
