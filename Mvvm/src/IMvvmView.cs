/*
 * Contract for views notified once the factory finishes setting them up.
 */
namespace Mvvm
{
    public interface IMvvmView
    {
        void OnViewSetupComplete();
    }
}
