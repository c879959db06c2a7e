/*
 * Checks the framework's composition through TestBootstrapper: substitution that fills what a
 * constructor left empty, delivery of sent messages to HandleMessage methods, and the placement of
 * WPF default styles. Component records, inside its private Ctor, what the container had already
 * set, so the test can see the order of construction. Receiver has three HandleMessage overloads
 * so that one message shows which of them it reaches. The style test opens each assembly's
 * compiled resources and looks for the theme entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Autofac;
using Rendaro.EnsembleLibrary;
using Utils.CtorSubstitution;
using Xunit;

namespace Rendaro.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// The expected rule, checked field by field in the first test: a public readonly reference
        /// field left null by the constructor is filled from the container; fields marked Ignore,
        /// fields that are not readonly, value-type fields and fields the constructor set are left
        /// as they were.
        /// </summary>
        class Component
        {
            public readonly Env Env;
            [Ignore] public readonly Env Ignored;
            public readonly int Number;
            public readonly Env Preset;
            public readonly string Name;
            public Env NotReadonly;
            public readonly List<string> Calls = new List<string>();

            public Component(string name)
            {
                Name = name;
                Preset = new Env();
            }

            [In] public Library Library { get; private set; }

            /// <summary>
            /// Ctor is not called in this file; the test expects it to run once, after Env and
            /// Library have been filled.
            /// </summary>
            private void Ctor()
            {
                Calls.Add("Ctor " + (Env != null) + " " + (Library != null));
            }
        }

        /// <summary>
        /// A string message fits both the string and the IComparable overloads but not the Uri one,
        /// so two entries are expected, in declaration order.
        /// </summary>
        class Receiver
        {
            public readonly List<string> Received = new List<string>();
            public void HandleMessage(string message) { Received.Add("string " + message); }
            public void HandleMessage(IComparable message) { Received.Add("comparable " + message); }
            public void HandleMessage(Uri message) { Received.Add("uri"); }
        }

        [Fact]
        public void Substitution_fills_what_the_constructor_left_then_runs_Ctor()
        {
            var bootstrapper = new TestBootstrapper(b => b.RegisterType<Component>());
            // Resolving Func<string, Component> lets Autofac take "given" as the name argument and
            // supply the rest from the container.
            var component = bootstrapper.Resolve<Func<string, Component>>()("given");

            Assert.Equal("given", component.Name);
            Assert.Same(bootstrapper.Resolve<Env>(), component.Env);
            Assert.NotSame(component.Env, component.Preset);
            Assert.Same(bootstrapper.Resolve<Library>(), component.Library);
            Assert.Null(component.Ignored);
            Assert.Null(component.NotReadonly);
            Assert.Equal(0, component.Number);
            Assert.Equal(new[] { "Ctor True True" }, component.Calls);
        }

        [Fact]
        public void A_message_reaches_every_matching_HandleMessage_and_no_other()
        {
            var bootstrapper = new TestBootstrapper(b => b.RegisterType<Receiver>().SingleInstance());
            var receiver = bootstrapper.Resolve<Receiver>();

            // The probe is a single instance, so it also receives what it sends itself, which the
            // next assertion checks.
            bootstrapper.Resolve<MessageProbe>().Send("hello");

            Assert.Equal(new[] { "string hello", "comparable hello" }, receiver.Received);
            Assert.Equal(new object[] { "hello" }, bootstrapper.Resolve<MessageProbe>().Received);
        }

        [Theory]
        [InlineData("Mvvm")]
        [InlineData("Rendaro.Core")]
        public void Default_styles_lie_where_WPF_looks_for_them(string assemblyName)
        {
            var assembly = Assembly.Load(assemblyName);
            // WPF keeps an assembly's compiled XAML in "<assembly>.g.resources", and
            // themes/generic.baml is where it looks for a control's default style.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assemblyName + ".g.resources")))
                Assert.Contains("themes/generic.baml", reader.Cast<DictionaryEntry>().Select(it => (string)it.Key));
        }
    }
}
