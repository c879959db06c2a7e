/*
 * Ordered list of view bindings, added either at the end or in front of the first binding of a
 * given type.
 */
using System.Collections.Generic;
using Mvvm.Bindings;

namespace Mvvm
{
	public class ViewBindingConfiguration
	{
		private readonly List<ViewBinding> _bindings;

		internal ViewBindingConfiguration()
		{
			_bindings = new List<ViewBinding>();
		}

		public IEnumerable<ViewBinding> Bindings
		{
			get { return _bindings; }
		}

		public void AddBinding(ViewBinding binding)
		{
			_bindings.Add(binding);
		}

		/// <summary>
		/// Inserts before the first binding that is a TBefore, subclasses included, and appends if
		/// there is none. With [A, B, C] and TBefore matching B, the list becomes [A, new, B, C].
		/// </summary>
		public void AddBindingBefore<TBefore>(ViewBinding binding)
		{
			int index = -1;
			for (int i = 0; i < _bindings.Count; i++)
			{
				if (_bindings[i] is TBefore)
				{
					index = i;
					break;
				}
			}

			if (index > -1)
				_bindings.Insert(index, binding);
			else
				_bindings.Add(binding);
		}
	}
}
