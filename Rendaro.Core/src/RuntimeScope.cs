/*
 * Keeps a live RuntimeContext and an optional prepared one, each in its own Autofac child scope.
 * Reset starts over with a fresh current context. PrepareFutureContext builds a future context
 * beside it, which ApplyFutureContext promotes or DiscardFutureContext drops. Disposing a scope
 * releases what was resolved from it.
 */
using Autofac;

namespace Rendaro
{
    public  sealed class RuntimeScope
    {
        private readonly ILifetimeScope _lifetimeScope;

        public RuntimeContext Current { get; private set; }
        public RuntimeContext Future { get; private set; }
        /// <summary>
        /// Equals Future while one is prepared and Current otherwise.
        /// </summary>
        public RuntimeContext MostFuture { get; private set; }

        private ILifetimeScope _currentScope;
        private ILifetimeScope _futureScope;

        public void Reset()
        {
            if (_futureScope != null)
                _futureScope.Dispose();
            _futureScope = null;
            Future = null;
            if (_currentScope != null)
                _currentScope.Dispose();
            _currentScope = _lifetimeScope.BeginLifetimeScope();
            Current = _currentScope.Resolve<RuntimeContext>();

            MostFuture = Current;
        }


        public void PrepareFutureContext()
        {
            if (_futureScope != null)
                _futureScope.Dispose();

            _futureScope = _lifetimeScope.BeginLifetimeScope();
            Future = _futureScope.Resolve<RuntimeContext>();
            MostFuture = Future;
        }

        /// <summary>
        /// Requires a PrepareFutureContext call since the last Reset, apply or discard. Otherwise
        /// Current becomes null after the old scope is disposed.
        /// </summary>
        public void ApplyFutureContext()
        {
            if (_currentScope != null)
                _currentScope.Dispose();
            _currentScope = _futureScope;
            _futureScope = null;
            Current = Future;
            MostFuture = Current;
            Future = null;
        }

        public void DiscardFutureContext()
        {
            if (_futureScope != null)
                _futureScope.Dispose();
            _futureScope = null;
            MostFuture = Current;
            Future = null;
        }
    }
}
