/*
 * Queues controller raises together with their arguments so they can run later, on the thread that
 * calls Raise. Store and Clear lock the list and may be called from other threads.
 */
using System;
using System.Collections.Generic;

namespace Rendaro.HostObjects
{
    class CallbackControllerCache
    {
        private readonly List<Action> _cache = new List<Action>();


        public void Store<T>(T arg, CallbackController<T> executionController)
        {
            lock (_cache)
                _cache.Add(() => executionController.Raise(arg));
        }


        public void Raise()
        {
            // The unlocked check is only a quick exit; a Store racing with it is handled by the
            // next Raise.
            if (_cache.Count == 0)
                return;

            lock (_cache)
            {
                // A callback stored by a handler during this loop waits for the next Raise.
                var callbacks = _cache.ToArray();
                _cache.Clear();
                // Callbacks run while the lock is held, so a Store from another thread waits until
                // they all finish.
                foreach (var callback in callbacks)
                    callback();
            }
        }


        public void Clear()
        {
            lock (_cache)
                _cache.Clear();
        }
    }
}
