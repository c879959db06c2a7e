/*
 * Compiles the user's snippet into an in-memory assembly, runs it against the host object and
 * shows the result in the object inspector. Execute is the entry point. CompileAndExecute wraps
 * SourceCode in the _Dynamic class template, compiles it with the C# code provider, creates that
 * class with the host object and calls its Invoke method. Compile errors and any exception raised
 * while running are caught in Execute and written to the user logger, so they never reach the
 * caller.
 */
using Rendaro.Logging;
using Microsoft.CSharp;
using System.Linq;
using Mvvm;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Rendaro.OnlineDebugging.ViewModels
{
	internal class DebugEditorViewModel : ViewModelBase
	{
		private readonly DebuggingHostObject _hostObject;
		private readonly Lazy<IUserLogger> _logger;
		private string _sourceCode;

		public DebugEditorViewModel(DebuggingHostObject hostObject, ObjectInspectorViewModel objectInspector, Lazy<IUserLogger> logger)
		{
			_hostObject = hostObject;
			_logger = logger;
			ObjectInspector = objectInspector;
			// The default snippet is a method body. It becomes the body of Invoke, so it must
			// return a value.
			SourceCode = @"return Host.Sequencer.GetTime(0);";
		}

		public ObjectInspectorViewModel ObjectInspector { get; private set; }

		public string SourceCode
		{
			get { return _sourceCode; }
			set
			{
				_sourceCode = value;
				OnPropertyChanged("SourceCode");
			}
		}

		public void Execute()
		{
			try
			{
				var result = CompileAndExecute();
				ObjectInspector.UpdateInstance(result);
			}
			catch (Exception ex)
			{
				// Compile errors arrive here as one exception whose message lists each error on
				// its own line.
				_logger.Value.Log("Execution failed: " + ex, false);
			}
		}

		private object CompileAndExecute()
		{
			// CompilerVersion v4.0 selects the .NET 4 C# compiler, which supports the dynamic
			// keyword used in the template.
			var compiler = new CSharpCodeProvider(new Dictionary<string, string> {{"CompilerVersion", "v4.0"}});
			var cp = new CompilerParameters();

			var frameworkVersion = string.Format("{0}.{1}.{2}",
				Environment.Version.Major,
				Environment.Version.Minor,
				Environment.Version.Build);

			var frameworkAssemblyPathWPF = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}\WPF", frameworkVersion);
			var frameworkAssemblyPathFramework = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}", frameworkVersion);



			// Microsoft.CSharp is referenced because the template declares Host as dynamic.
			new[]
            {
                // Add some assemblies for the types we expect to use 
                typeof(Action<>).Assembly.Location,
                typeof(System.Linq.Enumerable).Assembly.Location,
                typeof(System.Windows.UIElement).Assembly.Location,
                typeof(System.Windows.DependencyObject).Assembly.Location,
                typeof(System.Diagnostics.Debug).Assembly.Location,
                typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location,

                // And this assembly 
                this.GetType().Assembly.Location,
                typeof(Rendaro.HostObjects.Patch).Assembly.Location
            }.ForEach(it => cp.ReferencedAssemblies.Add(it));
			
			cp.GenerateExecutable = false;
			cp.GenerateInMemory = true;
			cp.IncludeDebugInformation = false;
			cp.TreatWarningsAsErrors = false;
			// The /lib options add the framework and WPF folders of the running runtime version to
			// the compiler's reference search path.
			cp.CompilerOptions = string.Format("/lib:{0}", frameworkAssemblyPathWPF);
			cp.CompilerOptions += string.Format(" /lib:{0}", frameworkAssemblyPathFramework);

			var sourceCode = GetCompilationSourceCode();
			var result = compiler.CompileAssemblyFromSource(cp, sourceCode);
			compiler.Dispose();

			if (result.Errors.HasErrors)
			{
				var errors = string.Empty;
				foreach (CompilerError error in result.Errors)
				{
					errors += "\r\n\t" + error.ErrorText;
				}

				throw new Exception(errors);
			}

			// This type name must match the class in the template returned by
			// GetCompilationSourceCode.
			var dynType = result.CompiledAssembly.GetType("_Dynamic");
			// Passes the host object to the _Dynamic constructor, where it becomes the Host
			// property.
			var dyn = Activator.CreateInstance(dynType, _hostObject);
			// Invoke takes no arguments. Its return value is what the inspector shows.
			return dynType.GetMethod("Invoke").Invoke(dyn, new object[0]);
		}

		private string GetCompilationSourceCode()
		{
			return @"
using System;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Rendaro;
using Rendaro.HostObjects;

public class _Dynamic
{
	public _Dynamic(dynamic hostObject)
	{
		Host = hostObject;
	}

	public dynamic Host { get; private set; }

	public object Invoke()
	{
		__code__
	}
}"
				.Replace("__code__", SourceCode);
		}
	}
}
