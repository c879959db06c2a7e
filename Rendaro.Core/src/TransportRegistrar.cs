/*
 * Holds two callback lists, one for started and one for stopped, and invokes each list in
 * registration order when asked.
 */
using System.Collections.Generic;

namespace Rendaro
{
    #pragma warning disable 1591
    internal sealed class TransportRegistrar
    {
        private readonly List<System.Action> _startedCallbacks = new List<System.Action>();
        private readonly List<System.Action> _stoppedCallbacks = new List<System.Action>();

        public void CallStartedCallbacks()
        {
            // A throwing callback ends the loop and skips later ones; registering a callback
            // during the loop makes the enumeration throw.
            foreach (System.Action callback in _startedCallbacks)
            {
                callback();
            }
        }

        public void CallStoppedCallbacks()
        {
            foreach (System.Action callback in _stoppedCallbacks)
            {
                callback();
            }
        }

        public void RegisterStartedCallback(System.Action callback)
        {
            _startedCallbacks.Add(callback);
        }

        public void RegisterStoppedCallback(System.Action callback)
        {
            _stoppedCallbacks.Add(callback);
        }
    }

    #pragma warning restore 1591
}
