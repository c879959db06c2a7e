/*
 * Handle returned for a registered callback. Stop only sets a flag, which the controller reads on
 * its next raise to skip and remove the callback. The generic subclass passes itself to the
 * callback so that the callback can stop itself.
 */
using Utils.Documentation;
using System;

namespace Rendaro.HostObjects
{
    [Doc]
    public abstract class CallbackControl
    {
        internal bool StopRequest { get; private set; }

        [Doc]
        public virtual void Stop()
        {
            StopRequest = true;
        }
    }

    public sealed class CallbackControl<T> : CallbackControl
    {
        private readonly Action<T, CallbackControl> _callback;


        internal CallbackControl(Action<T, CallbackControl> callback)
        {
            _callback = callback;
        }


        internal void Raise(T arg)
        {
            _callback(arg, this);
        }
    }
}
