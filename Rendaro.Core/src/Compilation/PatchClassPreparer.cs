/*
 * Turns an ensemble's patch text into C# source files ready for compilation. GeneratePatch wraps
 * the root ensemble's code in a sealed class derived from Patch, writes it to a temp file, then
 * follows its "#i" include directives recursively and prepares each included ensemble the same
 * way. Each prepared file adds its "#r" names to Imports and its temp file to SourceCodeFiles,
 * which a compiler reads once GeneratePatch returns. RootPatchName tells the caller which
 * generated class is the entry point.
 */
using System;
using Autofac;
using System.Linq;
using System.Collections.Generic;
using Rendaro.EnsembleLibrary;
using System.IO;

namespace Rendaro.Compilation
{
    class PatchClassPreparer
    {
        private readonly Rendaro.EnsembleLibrary.Library _library;
        private readonly Ensemble _ensemble;
        private readonly IEnsembleQueryService _ensembleQueryService;

        /// <summary>
        /// Every include found so far, in discovery order; it only grows, and duplicates can appear
        /// when several ensembles include the same file.
        /// </summary>
        private readonly List<Include> _includes = new List<Include>();
        /// <summary>
        /// Includes already prepared, compared by FullFileName, so each included file yields one
        /// class even when includes form a cycle.
        /// </summary>
        private readonly List<Include> _processedIncludes = new List<Include>();

        private readonly List<string> _imports = new List<string>();
        public IEnumerable<string> Imports { get { return _imports; } }

        private readonly List<SourceFile> _sourceCodeFiles = new List<SourceFile>();
        public IEnumerable<SourceFile> SourceCodeFiles { get { return _sourceCodeFiles; } }

        public string RootPatchName { get; private set; }

        public PatchClassPreparer(Ensemble ensemble)
        {
            _ensemble = ensemble;
        }


        public void GeneratePatch()
        {
            RootPatchName = _ensemble.FileName.GetClassName();
            // The namespace is derived from the ensemble's file path relative to the library
            // directory, the same way Include derives it for included files.
            var nameSpace = _ensemble.FileName.GetNameSpace(_library.LibraryDirectory);

            PrepareSourceCode(_ensemble.PatchCode, _ensemble.FileName, RootPatchName, nameSpace);

            // Must follow the root preparation, because that call is what fills _includes.
            ProcessIncludes();
        }


        private void ProcessIncludes()
        {
            // Iterates a copy because PrepareSourceCode appends to _includes inside the loop; the
            // recursive call below picks up those new entries, and already processed ones are
            // skipped.
            foreach (var include in _includes.ToList())
            {
                if (_processedIncludes.Any(it2 => it2.Equals(include)))
                    continue;

                _processedIncludes.Add(include);

                var ensemble = _ensembleQueryService.TryGetByFileName(include.FullFileName);
                // A single missing include aborts the whole preparation.
                if (ensemble == null)
                    throw new Exception("Include '" + include.FullFileName + "' could not be found.");

                PrepareSourceCode(ensemble.PatchCode, ensemble.FileName, include.ClassName, include.Namespace);

                ProcessIncludes();
            }
        }


        /// <summary>
        /// Strips the header directives in the order #i, #u, #r, #new, then wraps what remains in
        /// the class template and records the results in the shared lists.
        /// </summary>
        private void PrepareSourceCode(string sourceCode, string ensembleFileName, string className, string nameSpace)
        {
            //1. Compose Big One-File-Compilation-Ready-Source-Code

            string ctorCode;
            string classCode;
            SplitClassAndCtorCode(sourceCode, out ctorCode, out classCode);

            IEnumerable<string> includes;
            var newClassCode = ParseAndProcessDirectives(classCode, "#i", out includes);

            // Relative include paths resolve against this ensemble's own file, not the root's.
            var newIncludes = includes.Select(it => new Include(it, ensembleFileName, _library.LibraryDirectory)).ToList();

            IEnumerable<string> localUsings;
            newClassCode = ParseAndProcessDirectives(newClassCode, "#u", out localUsings);

            IEnumerable<string> imports;
            newClassCode = ParseAndProcessDirectives(newClassCode, "#r", out imports);

            IEnumerable<string> functions;
            newClassCode = ParseAndProcessDirectives(newClassCode, "#new", out functions);

            if (functions.Any())
                throw new Exception("#new statements are not supported yet.");

            var functionMembers = functions.Aggregate(string.Empty, (a, b) => a + "public " + b + "\r\n");
            var functionStatements = functions.Aggregate(string.Empty, (a, b) => a + "public " + b + ";\r\n");
            // Each include's namespace becomes a using, so included classes can be referenced by
            // their bare class name; Distinct drops repeats.
            var usings = localUsings.Concat(newIncludes.Select(it => it.Namespace)).Distinct().Aggregate(string.Empty, (a, b) => a + "using " + b + ";\r\n");
            // Placeholders: {0} usings, {1} namespace, {2} class name, {3} the code after #go as
            // the body of Go, {4} the remaining code as class members, {7} the source file name in
            // the metadata attribute; doubled braces are literal braces.
            var code = string.Format(
    @"
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Input;
using System.Threading.Tasks;
using Rendaro;
using Rendaro.HostObjects;
using Rendaro.Midi;
using Rendaro.Builtin;
using Rendaro.Persistence;
{0}

namespace {1}
{{
	[PatchMetadataAttribute(@""{7}"")]
	sealed class {2} : Patch
	{{
		{5}

		public {2}(Patch parent = null, string memberName = null, bool registerPatch = false)
			: base(parent, memberName, registerPatch)
		{{
		}}
		
		public override void Go()
		{{
			{6}
			{3}
		}}

		{4}
	}}
}}", usings, nameSpace, className, ctorCode, newClassCode, functionMembers, functionStatements, ensembleFileName);


            var tempFileName = Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, code);
            _sourceCodeFiles.Add(new SourceFile(tempFileName, className));
            // Import names are appended without removing duplicates.
            _imports.AddRange(imports);
            _includes.AddRange(newIncludes);
        }


        /// <summary>
        /// Lines before the first line whose first word is "#go" become class code; everything
        /// after that line becomes ctorCode, and the "#go" line itself is dropped. Example: "int
        /// x;\n#go\nx = 1;" gives classCode "int x;\r\n" and ctorCode "x = 1;". Without a "#go"
        /// line, ctorCode stays empty.
        /// </summary>
        private static void SplitClassAndCtorCode(string sourceCode, out string ctorCode, out string classCode)
        {
            ctorCode = string.Empty;
            classCode = string.Empty;
            using (var sr = new StringReader(sourceCode))
            {
                while (true)
                {
                    var line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    // Trimming and splitting on spaces let "  #go now" match, while "#gone" does
                    // not.
                    if (line.Trim().Split(' ').FirstOrDefault() == "#go")
                        ctorCode = sr.ReadToEnd();
                    else
                        classCode += (line + "\r\n");
                }
            }
        }

        private static string ParseAndProcessDirectives(string sourceCode, string directive, out IEnumerable<string> directives)
        {
            var path = new List<string>();
            var others = string.Empty;

            using (var sr = new StringReader(sourceCode))
            {
                bool commentBlock = false;

                while (true)
                {
                    var line = sr.ReadLine();
                    if (line == null)
                        break;

                    line = line.Trim();

                    if (line.StartsWith("/*"))
                        commentBlock = true;                    

					if (line.EndsWith("*/"))
					{
						commentBlock = false;
					}
					else if (line == string.Empty)
					{
					}
					else if (line.StartsWith("//"))
					{
					}
					else if (!commentBlock)
					{
						// Matching is by prefix, so with "#i" the line "#i Sub\Osc" yields
						// "Sub\Osc".
						if (line.StartsWith(directive))
                        {
                            var p = line.Remove(0, directive.Length).Trim();
                            // A directive with no argument is dropped.
                            if (!string.IsNullOrEmpty(p))
                                path.Add(p);
                        }
                        else if (line.StartsWith("#"))
                            others += (line + "\r\n");
                        else
                            others += (line + "\r\n" + (sr.ReadToEnd() ?? string.Empty));
                    }
                }
            }

            directives = path;
            return others;
        }
    }
}
