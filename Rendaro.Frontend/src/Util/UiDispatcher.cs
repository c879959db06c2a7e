using System;
using System.Windows.Threading;

namespace Rendaro.Util
{
    /// <summary>
    /// Runs code on the UI thread, the thread of the shell's dispatcher.
    /// </summary>
    public class UiDispatcher
    {
        // Lazy, because the shell that owns the dispatcher is built by services that use this class.
        private readonly Lazy<Dispatcher> _dispatcher;

        public void Invoke(Action action)
        {
            _dispatcher.Value.Invoke(action);
        }

        /// <summary>
        /// Does nothing once the dispatcher has begun to shut down.
        /// </summary>
        public void BeginInvokeIfInitialized(Action action)
        {
            var dispatcher = _dispatcher.Value;
            if (!dispatcher.HasShutdownStarted)
                dispatcher.BeginInvoke(action);
        }
    }
}
