using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;

namespace Utils.CtorSubstitution
{
    /// <summary>
    /// Completes every component the container constructs: readonly reference fields the
    /// constructor left null are set from the container, then the [In] properties, then the
    /// private parameterless Ctor() runs.
    /// </summary>
    public class CtorSubstitutionModule : Autofac.Module
    {
        private const BindingFlags DeclaredInstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            // Instances and delegates are made elsewhere and stay as they are.
            if (registration.Activator is ReflectionActivator)
                registration.Activating += (s, e) => Substitute(e.Instance, e.Context);
        }

        private static void Substitute(object instance, IComponentContext context)
        {
            var types = GetOwnTypes(instance.GetType()).ToList();

            foreach (var field in types.SelectMany(it => it.GetFields(DeclaredInstanceMembers)))
            {
                if (!field.IsInitOnly || field.FieldType.IsValueType || field.IsDefined(typeof(IgnoreAttribute), false))
                    continue;
                if (field.GetValue(instance) == null)
                    field.SetValue(instance, context.ResolveOptional(field.FieldType));
            }

            foreach (var property in types.SelectMany(it => it.GetProperties(DeclaredInstanceMembers)).Where(it => it.IsDefined(typeof(InAttribute), false)))
                property.SetValue(instance, context.Resolve(property.PropertyType), null);

            // Base classes first, as with constructors.
            foreach (var type in Enumerable.Reverse(types))
            {
                var ctor = type.GetMethod("Ctor", DeclaredInstanceMembers, null, Type.EmptyTypes, null);
                if (ctor != null)
                    ctor.Invoke(instance, null);
            }
        }

        /// <summary>
        /// The type and its base classes up to the first framework class, whose fields are not the
        /// application's to fill.
        /// </summary>
        private static IEnumerable<Type> GetOwnTypes(Type type)
        {
            for (; type != null && !type.Assembly.GlobalAssemblyCache; type = type.BaseType)
                yield return type;
        }
    }
}
