/*
 * WPF application object that, when constructed, builds a StandaloneBootstrapper bound to itself
 * and keeps it.
 */
using System.Windows;

namespace Rendaro.Standalone
{
    public partial class App : Application
    {
        private readonly FrameworkBootstrapper _bootstrapper;

        public App()
        {
            _bootstrapper = new StandaloneBootstrapper(this);
        }
    }
}
