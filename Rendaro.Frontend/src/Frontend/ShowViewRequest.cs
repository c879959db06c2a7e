using System;

namespace Rendaro.Frontend
{
	/// <summary>
	/// Carries either a view-model type to resolve or a ready view object. Each constructor sets
	/// exactly one of them and leaves the other null.
	/// </summary>
	public class ShowViewRequest
	{
		public ShowViewRequest(Type viewType)
		{
			ViewModelType = viewType;
		}

		public ShowViewRequest(object view)
		{
			View = view;
		}

		public object View { get; private set; }

		public Type ViewModelType { get; private set; }
	}
}
