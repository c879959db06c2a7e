/*
 * Resolves an include directive's text into a patch file path, plus the class name and namespace
 * derived from that path. Two includes are equal when their full file names match.
 */
using System;
using System.IO;

namespace Rendaro
{
	class Include
	{
		public Include(string include, string parentFileName, string libraryPath)
		{
			// A leading backslash means relative to the library root: "\Drums\Kick" becomes the
			// library path plus "\Drums\Kick" plus the extension; any other path is relative to
			// the including file's folder.
			if (include.StartsWith("\\"))
				include = libraryPath + include;
			else
				include = Path.Combine(Path.GetDirectoryName(parentFileName), include);

			// The ".rendaro" extension is always appended, so includes are written without it.
			FullFileName = include + EnsembleLibrary.Library.PatchFileExtension;
			ClassName = FullFileName.GetClassName();
			Namespace = FullFileName.GetNameSpace(libraryPath);
		}

		public string FullFileName { get; private set; }
		public string ClassName { get; private set; }
		public string Namespace { get; private set; }

		public override bool Equals(object obj)
		{
			// Plain string comparison, so two different spellings of the same file count as
			// distinct includes.
			return obj != null && GetType() == obj.GetType() && ((Include)obj).FullFileName == FullFileName;
		}

		public override int GetHashCode()
		{
			return FullFileName.GetHashCode();
		}
	}
}
