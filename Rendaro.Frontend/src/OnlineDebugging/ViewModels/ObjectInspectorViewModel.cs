/*
 * Holds the single root node of the inspector tree. UpdateInstance wraps a null result in a
 * NullReference so that GetType can be called, then replaces whatever node was shown before.
 */
using System.Collections.ObjectModel;

namespace Rendaro.OnlineDebugging.ViewModels
{
	public class ObjectInspectorViewModel
	{
		public ObjectInspectorViewModel()
		{
			Nodes = new ObservableCollection<InspectionNodeViewModel>();
		}

		public ObservableCollection<InspectionNodeViewModel> Nodes { get; private set; }

		public void UpdateInstance(object instance)
		{
			instance = NullReference.GetValue(instance);
			var node = new InspectionNodeViewModel(instance, string.Empty, instance.GetType());
			Nodes.Clear();
			Nodes.Add(node);
		}
	}
}
