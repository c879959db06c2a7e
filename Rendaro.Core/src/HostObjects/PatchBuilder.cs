using System;
using System.Reflection;
using Autofac;

namespace Rendaro.HostObjects
{
    /// <summary>
    /// Builds patches through the container, so their base fields are filled, and initializes
    /// them.
    /// </summary>
    internal sealed class PatchBuilder : IDisposable
    {
        private readonly ILifetimeScope _lifetimeScope;
        private ILifetimeScope _patchScope;

        /// <summary>
        /// The patch types live in a scope of their own, disposed with this builder's scope.
        /// </summary>
        public void RegisterAssemblyTypes(Assembly assembly)
        {
            _patchScope = _lifetimeScope.BeginLifetimeScope(builder =>
            {
                builder.RegisterAssemblyTypes(assembly).Where(it => typeof(Patch).IsAssignableFrom(it));
                // The patches of this scope build their sub-patches through this builder.
                builder.RegisterInstance(this).ExternallyOwned();
            });
        }

        public Patch ResolvePatch(Type patchType)
        {
            return ResolvePatch(patchType, null, null, true);
        }

        public Patch ResolvePatch(Type patchType, Patch parent, string memberName, bool registerPatch)
        {
            var patch = (Patch)(_patchScope ?? _lifetimeScope).Resolve(patchType,
                new NamedParameter("parent", parent),
                new NamedParameter("memberName", memberName),
                new NamedParameter("registerPatch", registerPatch));
            patch.Initialize();
            return patch;
        }

        public void Dispose()
        {
            if (_patchScope != null)
                _patchScope.Dispose();
        }
    }
}
