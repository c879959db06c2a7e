// Part of the RazorEngine stand-in (see Razor.cs): compiles each template once and runs it.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Razor;
using Microsoft.CSharp;
using RazorEngine.Configuration;

namespace RazorEngine.Templating
{
    public interface ITemplateResolver
    {
    }

    /// <summary>
    /// Parse is handed each template whole, so nothing is resolved.
    /// </summary>
    public class DelegateTemplateResolver : ITemplateResolver
    {
        /// <summary>
        /// The resolver is ignored here; RazorEngine calls it to get the text of a template that
        /// another one includes by name.
        /// </summary>
        public DelegateTemplateResolver(Func<string, string> resolver)
        {
        }
    }

    public class TemplateService
    {
        private readonly Dictionary<string, Type> _compiledTemplates = new Dictionary<string, Type>();

        /// <summary>
        /// The configuration, and so its Resolver, is ignored here, while RazorEngine takes its
        /// resolver and other settings from it.
        /// </summary>
        public TemplateService(TemplateServiceConfiguration configuration)
        {
        }

        public string Parse(string template, object model)
        {
            Type templateType;
            if (!_compiledTemplates.TryGetValue(template, out templateType))
                _compiledTemplates[template] = templateType = Compile(template);

            var instance = (TemplateBase)Activator.CreateInstance(templateType);
            return instance.Run(model);
        }

        private static Type Compile(string template)
        {
            var className = "Template_" + Guid.NewGuid().ToString("N");
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(TemplateBase).FullName,
                DefaultNamespace = "RazorEngine.Dynamic",
                DefaultClassName = className
            };
            foreach (var import in new[] { "System", "System.Collections.Generic", "System.Linq" })
                host.NamespaceImports.Add(import);

            GeneratorResults razorResults;
            using (var reader = new StringReader(template))
                razorResults = new RazorTemplateEngine(host).GenerateCode(reader);
            if (!razorResults.Success)
                throw new Exception("Template could not be parsed: " + string.Join("; ", razorResults.ParserErrors.Select(it => it.Location + " " + it.Message)));

            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.AddRange(new[]
            {
                typeof(object).Assembly.Location,
                typeof(Uri).Assembly.Location,
                typeof(Enumerable).Assembly.Location,
                typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location,
                typeof(TemplateBase).Assembly.Location
            });
            var compilerResults = new CSharpCodeProvider().CompileAssemblyFromDom(parameters, razorResults.GeneratedCode);
            if (compilerResults.Errors.HasErrors)
                throw new Exception("Template could not be compiled: " + string.Join("; ", compilerResults.Errors.Cast<CompilerError>().Select(it => it.Line + " " + it.ErrorText)));

            return compilerResults.CompiledAssembly.GetType("RazorEngine.Dynamic." + className);
        }
    }
}
