/*
 * GetValue swaps null for a NullReference marker; PropertyGetError is an empty type.
 */
namespace Rendaro.Frontend.OnlineDebugging
{
    class NullReference
    {
        public static object GetValue(object instance)
        {
            return instance ?? new NullReference();
        }
    }

    class PropertyGetError { }
}
