using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Rendaro.OnlineDebugging.ViewModels
{
	public class InspectionNodeViewModel
	{
		private readonly object _instance;
		private readonly Type _instanceType;

		/// <summary>
		/// instanceType is the declared member type and drives TypeName and child discovery. A null
		/// instance becomes a NullReference so that Value never throws.
		/// </summary>
		public InspectionNodeViewModel(object instance, string memberName, Type instanceType)
		{
			MemberName = memberName;
			_instanceType = instanceType;
			_instance = instance ?? new NullReference();
		}

		public string Value
		{
			get { return _instance.ToString(); }
		}

		public string MemberName { get; private set; }

		public string TypeName
		{
			get { return _instanceType.Name; }
		}

		public IEnumerable<InspectionNodeViewModel> Children
		{
			get
			{
				// Skip members of primitive types & string
				var primitive = _instanceType.IsPrimitive || typeof (string).IsAssignableFrom(_instanceType);
				if (primitive)
					return Enumerable.Empty<InspectionNodeViewModel>();

				// Enumerate members of IEnumerable types
				if (typeof (IEnumerable).IsAssignableFrom(_instanceType))
				{
					// The sequence is enumerated twice, once to count it and once to take the
					// first 100 items.
					// A null value or a failed getter stands in for the collection and has no items.
					var enumerable = (_instance as IEnumerable ?? new object[0]).OfType<object>();
					if (enumerable.Count()>100)
						MessageBox.Show("There are too many results - only the first 100 results will be shown.");
					// We are only interested in the first 100
					return
						enumerable.Take(100)
							.Select(it => new InspectionNodeViewModel(it, string.Empty, NullReference.GetValue(it).GetType()))
							.ToArray();
				}

				// Inspect child properties
				return
					_instanceType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Select(it =>
						{
							// A throwing getter yields a PropertyGetError node, so one bad
							// property does not stop the listing.
							try
							{
								var value = it.GetValue(_instance, null);
								return new InspectionNodeViewModel(value, it.Name, it.PropertyType);
							}
							catch
							{
								return new InspectionNodeViewModel(new PropertyGetError(), it.Name, it.PropertyType);
							}
						})
						.ToArray();
			}
		}
	}
}
