using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Rendaro.AudioMidi;

namespace Rendaro.UIRuntime
{
    /// <summary>
    /// Keeps the patch UI and the patch members it is bound to in step.
    /// </summary>
    public sealed class UiManager
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly RuntimeInfo _runtimeInfo;
        private Dispatcher _dispatcher;
        private int _refreshPending;

        /// <summary>
        /// An action is invoked when the control's event fires; a value is refreshed with the
        /// others.
        /// </summary>
        public void RegisterBinding(Binding binding)
        {
            _dispatcher = binding.Frontend.Parent.Dispatcher;
            if (binding.Backend.IsAction)
            {
                ControlPropertyManager.BindAsAction(binding.Frontend.Parent, binding.Frontend.PropertyName, binding.Backend.Invoke);
                return;
            }
            lock (_bindings)
                _bindings.Add(binding);
        }

        /// <summary>
        /// Called on the audio thread; the controls are read and written on their own thread. A
        /// value the user changed goes to the patch, otherwise the patch's value is shown.
        /// </summary>
        public void RefreshBindings()
        {
            if (_dispatcher == null || Interlocked.Exchange(ref _refreshPending, 1) == 1)
                return;
            _dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshPending = 0;
                _runtimeInfo.StartUiPerformanceMeasure();
                List<Binding> bindings;
                lock (_bindings)
                    bindings = _bindings.ToList();
                foreach (var binding in bindings)
                {
                    object value;
                    if (binding.Frontend.TryTakeUserValue(out value))
                    {
                        if (binding.Backend.CanSetValue)
                            binding.Backend.SetValue(value, binding.Index);
                    }
                    else if (binding.Backend.CanGetValue)
                        binding.Frontend.SetValue(binding.Backend.GetValue(binding.Index));
                }
                _runtimeInfo.StopUiPerformanceMeasure();
            }));
        }

        /// <summary>
        /// No patch control enables smoothing, so there is nothing to smooth.
        /// </summary>
        public void RefreshSmoothings()
        {
        }
    }
}
