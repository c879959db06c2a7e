/*
 * Marker types that stand in for null values and failed property reads.
 */
namespace Rendaro.OnlineDebugging
{
	internal class NullReference
	{
		public static object GetValue(object instance)
		{
			return instance ?? new NullReference();
		}
	}

	internal class PropertyGetError
	{
	}
}
