using System;
using System.Collections.Generic;
using System.Linq;
using Fasterflect;

namespace Rendaro.UIRuntime
{
    /// <summary>
    /// The backend binding end point of a binding.
    /// This end point is defined in the code-behind
    /// </summary>
    public class BackendBindingEndpoint
    {
        #region Fields

        #pragma warning disable 0169, 1591, 0067

        private readonly IEnumerable<Action<object, int?>> _setValueMethods;
        private readonly Func<int?, object> _getValueMethod;
        private readonly Action<object> _invoke;
        private object _lastValue;

        #pragma warning restore 0169, 1591, 0067

        #endregion
        #region Constructor

        /// <summary>
        /// If any target is an action, the endpoint becomes action-only: get and set are never set
        /// up and CanGetValue and CanSetValue stay false.
        /// </summary>
        internal BackendBindingEndpoint(IEnumerable<FieldAndPropWrapper> targets)
        {
            Targets = targets;
            List<FieldAndPropWrapper> actionBindings = Targets.Where(it => it.IsAction).ToList();
            
            if (actionBindings.Any())
            {
                _invoke = param =>
                          {
                              foreach (FieldAndPropWrapper actionBinding in actionBindings)
                              {
                                  // A parameterless action ignores param.
                                  if (actionBinding.IsParamlessAction)
                                  {
                                      ((Action)actionBinding.GetValueMethod(0))();
                                  }
                                  else
                                  {
                                      var action = actionBinding.GetValueMethod(0);
                                      // The parameter type is the delegate's first generic
                                      // argument. A null or mismatched param fails
                                      // IsInstanceOfType and throws.
                                      Type propType = action.GetType().GetGenericArguments().First();
                                      if (!propType.IsInstanceOfType(param))
                                          throw new Exception($"Cannot bind parameter '{param}' to action with type {propType.Name}.");

                                      Type actionType = typeof(Action<>).MakeGenericType(propType);
                                      // Action<T>.Invoke is called through reflection because T is
                                      // known only at runtime.
                                      actionType.GetMethod("Invoke").Invoke(action, new object[] { param });
                                  }
                              }
                          };
            }
            else
            {
                // Values are read from the first target only, but writes go to every target.
                _getValueMethod = Targets.Select(it => it.GetValueMethod).FirstOrDefault();
                CanGetValue = _getValueMethod != null;

                _setValueMethods = Targets.Select(it => it.SetValueMethod).ToList();
                CanSetValue = _setValueMethods.Any();
            }
        }

        #endregion
        #region Properties

        internal IEnumerable<FieldAndPropWrapper> Targets { get; private set; }

        /// <summary>
        /// True if value of backend endpoint field can be retrieved, e.g. fields can be read from
        /// </summary>
        public bool CanGetValue { get; private set; }
        
        /// <summary>
        /// True if value of backend endpoint field can be set, e.g. property bound to backend method has setter
        /// </summary>
        public bool CanSetValue { get; private set; }

        /// <summary>
        /// True if binding is to an action
        /// </summary>
        public bool IsAction => _invoke != null;

        #endregion
        #region Methods

        /// <summary>
        /// Gets the value of the backend endpoint
        /// </summary>
        public object GetValue(int? index) => !CanGetValue || IsAction ? null : _getValueMethod(index);

        /// <summary>
        /// Sets the value of the backend endpoint
        /// </summary>
        public void SetValue(object value, int? index)
        {
            // This compares references. A boxed value type usually differs each time and is passed
            // on, while the same reference is skipped. Because _lastValue starts null, a first
            // SetValue(null) does nothing.
            if (_lastValue == value) return;

            _lastValue = value;
            foreach (Action<object, int?> setValueMethod in _setValueMethods)
            {
                setValueMethod(value, index);
            }
        }

        /// <summary>
        /// Invokes the backend endpoint if it is bound to a action
        /// </summary>
        public void Invoke(object actionParam) => _invoke(actionParam);

        #endregion
    }
}
