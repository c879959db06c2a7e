/*
 * Creates a StandaloneBootstrapper for this application when the App instance is constructed and
 * keeps it in a field.
 */
using System.Windows;

namespace Rendaro.Standalone
{
    public partial class App
    {
        readonly FrameworkBootstrapper _bootstrapper;

        public App()
        {
            _bootstrapper = new StandaloneBootstrapper(this);
        }
    }
}
