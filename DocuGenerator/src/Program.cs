/*
 * Loads the assembly named by the first argument and collects the types that carry a DocAttribute
 * themselves. It groups them by their Category, or by namespace when none is set, and builds
 * Category, DeclaringType, Property, Method and Arg objects. It then renders the Razor "type"
 * template once as "index" and once per type into the output directory. _outputPath is set in Main
 * and read by every writing method, so the writing methods must only run after Main assigns it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DocuGenerator.Model;
using RazorEngine;
using RazorEngine.Configuration;
using RazorEngine.Templating;
using Utils.Documentation;

namespace DocuGenerator {
    internal class Program {
        private static string _outputPath;

        private static void Main(string[] args) {
            // Anything other than exactly two arguments prints usage, waits for Enter and exits.
            if (args.Count() != 2)
            {
                Console.WriteLine("Please specify the assembly and the output directory.");
                Console.ReadLine();
                return;
            }
            var path = args[0];
            _outputPath = args[1];
            try
            {
                // Without BindingFlags.Static, only instance properties, constructors and methods
                // are picked up.
                const BindingFlags privateAndPublic = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

                var assembly = Assembly.LoadFrom(path);
                // Doc(false) ignores inherited attributes, so a type is listed only if it declares
                // DocAttribute itself. Members below use Doc() and also accept inherited
                // attributes.
                var types = assembly.GetTypes().Where(it => it.Doc(false) != null).ToList();
                // Types with a non-blank Category are grouped under that category.
                var categorizedTypes = types.Where(it => !string.IsNullOrWhiteSpace(it.Doc(false).Category))
                    .GroupBy(it => it.Doc(false).Category);
                // The remaining types are grouped by namespace. For example, A with Category
                // "Math" and B without a category in namespace Rendaro.Core give the groups "Math"
                // [A] and "Rendaro.Core" [B].
                var typesByNamespace = types.Where(it => !categorizedTypes.SelectMany(it2 => it2).Contains(it))
                    .GroupBy(it => it.Namespace);

                // Category groups come before namespace groups. The query is not materialized, so
                // each enumeration in WriteIndex and WriteTypes rebuilds the model through
                // reflection.
                var categories = categorizedTypes.Concat(typesByNamespace).Select(it =>
                    new Category(
                        it.Key,
                        it.Select(it2 => new DeclaringType(
                            it2.GetTypeName(),
                            true,
                            it2.Doc().Summary,
                            it2.GetProperties(privateAndPublic).Where(it3 => it3.Doc() != null).Select(it3 => new Property(
                                it3.Name,
                                new DeclaringType(it3.PropertyType.GetTypeName(), it3.PropertyType.CanLinkTo()),
                                it3.Doc().Summary
                                )),
                            it2.GetConstructors(privateAndPublic).Where(it3 => it3.Doc() != null).Select(it3 =>
                                new Method(
                                    it3.Name,
                                    summary: it3.Doc().Summary,
                                    example: it3.Doc().Example,
                                    args: it3.GetParameters().Select(it4 =>
                                        new Arg(
                                            it4.Name,
                                            new DeclaringType(
                                                it4.ParameterType.GetTypeName(),
                                                it4.ParameterType.CanLinkTo()
                                                )))
                                    )),
                            it2.GetMethods(privateAndPublic).Where(it3 => it3.Doc() != null).Select(it3 =>
                                new Method(
                                    it3.GetMethodName(),
                                    new DeclaringType(it3.ReturnType.GetTypeName(), it3.ReturnType.CanLinkTo()),
                                    it3.Doc().Summary,
                                    it3.Doc().Example,
                                    it3.GetParameters().Select(it4 =>
                                        new Arg(
                                            it4.Name,
                                            new DeclaringType(
                                                it4.ParameterType.GetTypeName(),
                                                it4.ParameterType.CanLinkTo()
                                                )))
                                    ))
                            )
                        ))
                    );
                // Any exception from loading, reflection or rendering ends in the catch below,
                // which prints it and waits for Enter.
                WriteTemplates(categories);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                Console.ReadLine();
            }
        }

        private static void WriteTemplates(IEnumerable<Category> categories) {
            // An existing directory loses its top-level files, while its subdirectories are kept.
            if (!Directory.Exists(_outputPath))
                Directory.CreateDirectory(_outputPath);
            else
                Directory.GetFiles(_outputPath).ToList().ForEach(File.Delete);
            
            var config = new TemplateServiceConfiguration {
                Resolver = new DelegateTemplateResolver(fileName => File.ReadAllText("Templates\\" + fileName))
            };

            // The service must be set before the Razor.Parse calls that WriteIndex and WriteTypes
            // reach.
            Razor.SetTemplateService(new TemplateService(config));
            CopyNonTemplateFiles();
            WriteIndex(categories);
            WriteTypes(categories);
        }


        private static void WriteIndex(IEnumerable<Category> categories)
        {
            // The index page is the first type of the first category. With no documented types,
            // First throws.
            var declaringType = categories.First().Types.First();
            WriteType(categories, declaringType, "index");
        }

        private static void WriteTypes(IEnumerable<Category> categories)
        {
            var declaringTypes = categories.SelectMany(it => it.Types).ToList();
            foreach(var declaringType in declaringTypes)
                WriteType(categories, declaringType, declaringType.FileName);
        }

        private static void WriteType(IEnumerable<Category> categories, DeclaringType type, string fileName)
        {
            // The template receives every category, for navigation, along with the type the page
            // is about.
            var templateData = new {
                categories,
                CurrentType = type
            };
            var output = Razor.Parse(ReadTemplate("type"), templateData);
            WriteOutput(output, fileName);
        }


        private static string ReadTemplate(string fileName) {
            return File.ReadAllText("Templates\\" + fileName + ".cshtml");
        }


        private static void WriteOutput(string output, string fileName) {
            Console.WriteLine("Writing " + fileName);
            // The file is named "<fileName>.html", with a backslash as the path separator.
            File.WriteAllText(_outputPath + "\\" + fileName + ".html", output);
        }

        private static void CopyNonTemplateFiles() {
            // true overwrites a layout.css that is already there.
            File.Copy("Templates\\layout.css", _outputPath + "\\layout.css", true);
        }
    }
}
