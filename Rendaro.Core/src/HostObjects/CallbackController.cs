/*
 * Keeps an array of registered callbacks and returns a CallbackControl for each registration.
 * Raise calls every callback not yet stopped, then removes the stopped ones. The non-generic form
 * uses an object argument that is always null, and adapts callbacks that take no argument.
 */
using Utils;
using System;

namespace Rendaro.HostObjects
{
    public class CallbackController<T>
    {
        private CallbackControl<T>[] _callbackControls = new CallbackControl<T>[0];


        internal CallbackControl Register(Action<T> callback)
        {
            return Register((arg, c) => callback(arg));
        }


        internal CallbackControl Register(Action<T, CallbackControl> callback)
        {
            var callbackControl = new CallbackControl<T>(callback);
            _callbackControls = _callbackControls.Add(callbackControl);
            return callbackControl;
        }


        internal void Raise(T args)
        {
            // The loop uses the array referenced at entry, so registrations made by callbacks
            // during this pass take effect from the next Raise.
            var cbs = _callbackControls;
            var hasStopRequests = false;

            // A callback that calls Stop during its own invocation still runs this time; one
            // stopped earlier is skipped; both are removed below.
            foreach (var cb in cbs)
            {
                if (cb.StopRequest)
                    hasStopRequests = true;
                else
                    cb.Raise(args);
            }

            // The second pass runs only when some callback was found stopped before its turn, so
            // one that stops itself during the loop stays registered until a later Raise.
            if (hasStopRequests)
            {
                foreach (var cb in cbs)
                {
                    if (cb.StopRequest)
                        _callbackControls = _callbackControls.Remove(cb);
                }
            }
        }


        internal void Clear()
        {
            _callbackControls = new CallbackControl<T>[0];
        }
    }


    public class CallbackController : CallbackController<object>
    {
        internal CallbackControl Register(Action<CallbackControl> callback)
        {
            AssertCallback(callback);
            return Register((o, c) => callback(c));
        }


        internal CallbackControl Register(Action callback)
        {
            AssertCallback(callback);
            return Register(c => callback());
        }


        internal void Raise()
        {
            Raise(null);
        }


        private static void AssertCallback(object callback)
        {
            // Null callbacks are rejected at registration rather than failing later inside Raise.
            if (callback == null)
                throw new Exception("Callback must not be null!");
        }
    }


    /// <summary>
    /// Adds no members to CallbackController.
    /// </summary>
    public sealed class Note96CallbackController : CallbackController
    {
    }
}
