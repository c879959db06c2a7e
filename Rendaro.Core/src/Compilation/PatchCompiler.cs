using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;
using Utils;
using Rendaro.HostObjects;
using Rendaro.EnsembleLibrary;
using System.Collections;
using System.Collections.Generic;
using Microsoft.CSharp;

namespace Rendaro.Compilation
{
	sealed class PatchCompiler
	{
		static readonly string _outputDirectory;

		private readonly PatchCompilationInfo _patchCompilationInfo;
		private readonly Rendaro.EnsembleLibrary.Library _library;
		private readonly PatchBuilder _patchBuilder;
		private readonly Func<Ensemble, PatchClassPreparer> _patchClassPreparerFactory;

		static PatchCompiler()
		{
			_outputDirectory = Path.Combine(Path.GetTempPath(), "Rendaro_Dynamic_Assemblies");
			if (!Directory.Exists(_outputDirectory))
				Directory.CreateDirectory(_outputDirectory);

			CleanupAssemblyFiles();
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(it => it.FullName == args.Name);
		}


		private readonly Dictionary<string, Func<Control>> _xamlCache = new Dictionary<string, Func<Control>>();
		private bool _patchGenerated;


		public Patch GeneratePatch(Ensemble ensemble)
		{
			if (_patchGenerated)
				throw new Exception("PatchCompiler cannot be used twice.");
			_patchGenerated = true;

			var pcp = _patchClassPreparerFactory(ensemble);
			pcp.GeneratePatch();

			var importAssemblies = LoadImportAssemblies(pcp);
			var patchAssembly = CompileAssembly(pcp);
			var types = patchAssembly.GetTypes().Where(it => typeof(Patch).IsAssignableFrom(it));
			var rootPatchType = types.FirstOrDefault(it => it.Name == pcp.RootPatchName);

			if (rootPatchType == null)
				throw new Exception("No Root Patch Found.");

			new[] { patchAssembly }.Concat(importAssemblies).ForEach(PreJitAssembly);

			_patchBuilder.RegisterAssemblyTypes(patchAssembly);
			return _patchBuilder.ResolvePatch(rootPatchType);
		}


		private IEnumerable<Assembly> LoadImportAssemblies(PatchClassPreparer pcp)
		{
			return pcp.Imports.Select(it => Assembly.LoadFrom(Path.Combine(_library.DependenciesDirectory, it + ".dll"))).ToList();
		}


		private Assembly CompileAssembly(PatchClassPreparer pcp)
		{
			_patchCompilationInfo.BeginNewCompilationCycle();

			var codeDomProvider = new CSharpCodeProvider(new Dictionary<string, string> { { "CompilerVersion", "v4.0" } });
			var compilerParameters = new CompilerParameters();

			var frameworkVersion = string.Format("{0}.{1}.{2}", Environment.Version.Major, Environment.Version.Minor, Environment.Version.Build);
			var wpfBuildInLocation = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}\WPF", frameworkVersion);
			var netfwLibLocation = string.Format(@"C:\WINDOWS\Microsoft.NET\Framework\v{0}", frameworkVersion);

			new[]
			{
				typeof(Action<>).Assembly.Location,
				typeof(Enumerable).Assembly.Location,
                typeof(UIElement).Assembly.Location,
                typeof(DependencyObject).Assembly.Location,
                typeof(System.Diagnostics.Debug).Assembly.Location,
                GetType().Assembly.Location
			}.Concat(pcp.Imports.Select(it => Path.Combine(_library.DependenciesDirectory, it + ".dll")).ToList())
			.ForEach(it =>
			{
				compilerParameters.ReferencedAssemblies.Add(it);
			});

			compilerParameters.GenerateExecutable = false;
			compilerParameters.GenerateInMemory = false;
			compilerParameters.TempFiles = new TempFileCollection(Path.GetTempPath(), false);
			compilerParameters.OutputAssembly = Path.Combine(_outputDirectory, PatchCompilationInfo.DynamicAssemblyCountingName + _patchCompilationInfo.CountingSuffix + ".dll");
			compilerParameters.TreatWarningsAsErrors = false;
			compilerParameters.CompilerOptions = string.Format("/lib:{0}", wpfBuildInLocation);
			compilerParameters.CompilerOptions += string.Format(" /lib:{0}", netfwLibLocation);
			compilerParameters.CompilerOptions += " /optimize+";
			compilerParameters.IncludeDebugInformation = false;            

			var compilerResults = codeDomProvider.CompileAssemblyFromFile(compilerParameters, pcp.SourceCodeFiles.Select(it => it.TempFileName).ToArray());

			if (compilerResults.Errors.HasErrors)
			{
				var errors = "\r\n------------ COMPILATION ERRORS ------------";

				foreach (CompilerError error in compilerResults.Errors)
				{
					var sourceFile = pcp.SourceCodeFiles.FirstOrDefault(it => Path.GetFileName(it.TempFileName) == Path.GetFileName(error.FileName));
					if (sourceFile != null)
						errors += string.Format("\r\n'{0}' in  LINE: {1}  -  {2}", sourceFile.ClassName, sourceFile.MapLine(error.Line), error.ErrorText);
					else
						errors += "\r\n" + error.ErrorText;
				}

				errors += "\r\n------------ END ERRORS ------------\r\n";

				foreach (var sourceFile in pcp.SourceCodeFiles)
					errors += File.ReadAllLines(sourceFile.TempFileName).SkipWhile(string.IsNullOrWhiteSpace).Select((it, i) => (i + 1) + "  " + it).Aggregate("\r\n" + sourceFile.ClassName + ":", (a, b) => a + "\r\n" + b);

				pcp.SourceCodeFiles.ForEach(it => File.Delete(it.TempFileName));
				throw new Exception(errors);
			}

			pcp.SourceCodeFiles.ForEach(it => File.Delete(it.TempFileName));
			return compilerResults.CompiledAssembly;
		}




		private static void PreJitAssembly(Assembly assembly)
		{
			assembly.GetTypes()
			.SelectMany(it => it.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(it => !it.IsAbstract && !it.ContainsGenericParameters && !it.IsGenericMethod && !it.IsGenericMethodDefinition && (it.Attributes & MethodAttributes.PinvokeImpl) == 0)
			.ForEach(it => RuntimeHelpers.PrepareMethod(it.MethodHandle));
		}




		public Control GenerateUi(string xaml)
		{
			Func<Control> func;
			if (_xamlCache.TryGetValue(xaml, out func))
				return func();

			xaml = @"<wpf:UserControl 
	xmlns:wpf='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
	xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
	xmlns:uiRuntime='clr-namespace:Rendaro.UIRuntime;assembly=Rendaro.Core'
	xmlns='clr-namespace:Rendaro.PatchUiControls;assembly=Rendaro.Core'>" + xaml + @"
</wpf:UserControl>";

			var xDocument = XDocument.Parse(xaml);
			xDocument.Descendants().Attributes().Where(it => it.Value.StartsWith("$")).ForEach(it => { it.Value = "{uiRuntime:UiBindingMarkupExtension " + it.Value.Substring(1) + "}"; });

			var control = (Control)XamlReader.Parse(xDocument.ToString());
			_xamlCache[xaml] = () => (Control)XamlReader.Parse(xDocument.ToString());

			return control;
		}


		private static void CleanupAssemblyFiles()
		{
			var files = Directory.GetFiles(_outputDirectory).Where(it => Path.GetFileName(it).StartsWith(PatchCompilationInfo.DynamicAssemblyCountingName));
			foreach (var file in files)
			{
				try
				{
					File.Delete(file);
				}
				catch
				{
					//Just don't crash..
				}
			}
		}
	}
}
