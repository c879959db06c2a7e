/*
 * Buffers key events instead of delivering them at once. OnKeyDown and OnKeyUp queue the event
 * with its controller, and Raise later delivers all queued events in arrival order, on the calling
 * thread, to the callbacks registered on the two exposed controllers. When the ensemble stops,
 * pending events and all registrations are dropped.
 */
using System.Windows.Input;
using Rendaro.HostObjects;

namespace Rendaro
{
    public class KeyboardCallbackManager
    {
        private readonly CallbackControllerCache _callbackControllerCache = new CallbackControllerCache();
        private readonly CallbackController<KeyEventArgs> _keyDownCallbackController = new CallbackController<KeyEventArgs>();
        private readonly CallbackController<KeyEventArgs> _keyUpCallbackController = new CallbackController<KeyEventArgs>();


        internal CallbackController<KeyEventArgs> KeyDownCallbackController { get { return _keyDownCallbackController; } }
        internal CallbackController<KeyEventArgs> KeyUpCallbackController { get { return _keyUpCallbackController; } }


        public void HandleMessage(Messages.EnsembleStoppedMessage message)
        {
            // Clearing the queue first drops events that arrived before the stop, so they never
            // reach callbacks.
            _callbackControllerCache.Clear();
            _keyDownCallbackController.Clear();
            _keyUpCallbackController.Clear();
        }


        public void OnKeyDown(KeyEventArgs args)
        {
            // The event arguments are captured now and delivered only on the next Raise.
            _callbackControllerCache.Store(args, _keyDownCallbackController);
        }


        public void OnKeyUp(KeyEventArgs args)
        {
            _callbackControllerCache.Store(args, _keyUpCallbackController);
        }


        public void Raise()
        {
            _callbackControllerCache.Raise();
        }
    }
}
