/*
 * Compiles a user-written C# method body at run time, runs it and shows the returned value in the
 * object inspector. Execute calls CompileAndExecute, which places SourceCode in the body of Invoke
 * on a generated _Dynamic class. That method compiles the class in memory with the C# code
 * provider, constructs it with the host object and invokes the method. Compile errors and
 * exceptions thrown by the snippet both end up as a single failure line in the user log.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Rendaro.Logging;
using Mvvm;

namespace Rendaro.Frontend.OnlineDebugging.ViewModels
{
    class DebugEditorViewModel : ViewModelBase
    {
        private readonly DebuggingHostObject _hostObject;
        private readonly Lazy<IUserLogger> _logger;
        private string _sourceCode;

        public DebugEditorViewModel(DebuggingHostObject hostObject, ObjectInspectorViewModel objectInspector, Lazy<IUserLogger> logger)
        {
            _hostObject = hostObject;
            _logger = logger;
            ObjectInspector = objectInspector;
            // The default snippet is a complete method body: Invoke must return an object, so user
            // code needs a return statement on every path.
            SourceCode = "return Host.Sequencer.GetTime(0);";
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

        /// <summary>
        /// The inspector is updated only on success; on failure it is left as it was.
        /// </summary>
        public void Execute()
        {
            try
            {
                var result = CompileAndExecute();
                ObjectInspector.UpdateInstance(result);
            }
            catch (Exception ex)
            {
                _logger.Value.Log("Execution failed: " + ex, false);
            }
        }

        private object CompileAndExecute()
        {
            var provider = new Microsoft.CSharp.CSharpCodeProvider(
                new Dictionary<string, string> { { "CompilerVersion", "v4.0" } });
            var cp = new CompilerParameters();
            string compileVersion = string.Format("{0}.{1}.{2}", System.Environment.Version.Major, System.Environment.Version.MajorRevision, System.Environment.Version.Build);
            var wpfDir = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}\WPF", compileVersion);
            var frameworkDir = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}", compileVersion);
            // References the assemblies that contain these types, plus this frontend assembly, by
            // their loaded locations so the snippet can use them; the dynamic keyword needs the
            // Microsoft.CSharp one.
            new[]{
                typeof(Action<>).Assembly.Location,//mscorlib
                typeof(System.Linq.Enumerable).Assembly.Location,//system.core
                typeof(System.Windows.UIElement).Assembly.Location,//presentationcore
                typeof(System.Windows.DependencyObject).Assembly.Location,//windowsBase
                typeof(System.Diagnostics.Debug).Assembly.Location,//System
                typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location,//Microsoft.CSharp
                GetType().Assembly.Location,//Frontend
        }.ForEach(it => cp.ReferencedAssemblies.Add(it));
            cp.GenerateExecutable = false;
            // GenerateInMemory lets the assembly be reached through CompiledAssembly without
            // writing an output file.
            cp.GenerateInMemory = true;
            cp.IncludeDebugInformation = false;
            cp.TreatWarningsAsErrors = false;
            cp.CompilerOptions = string.Format("/lib:{0}", wpfDir);
            cp.CompilerOptions = string.Format("/lib:{0}", frameworkDir);
            var results = provider.CompileAssemblyFromSource(cp, new[] {
                GetCompilationSourceCode()});

            // All compiler messages, warnings included, are joined into one exception with each on
            // a new tab-indented line, so Execute logs them together.
            if (results.Errors.HasErrors)
            {
                var errors = string.Empty;
                foreach (CompilerError error in results.Errors)
                {
                    errors = errors + "\r\n\t" + error.ErrorText;
                }
                throw new Exception(errors);
            }
            else
            {
                var dynamicClass = results.CompiledAssembly.GetType("_Dynamic");
                // The host object goes to the generated constructor, which stores it as a dynamic
                // Host, so member access on Host is resolved only when the snippet runs.
                var instance = Activator.CreateInstance(dynamicClass, _hostObject);
                return dynamicClass.GetMethod("Invoke").Invoke(instance, null);
            }
        }

        /// <summary>
        /// SourceCode is pasted verbatim in place of the __code__ marker, so it must consist of
        /// statements that form a method body.
        /// </summary>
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
}".Replace("__code__", SourceCode);
        }
    }
}
