/*
 * Class-only attribute naming a patch's ensemble file; MetaPatch requires exactly one on each
 * patch class.
 */
using System;

namespace Rendaro {
    [AttributeUsage(AttributeTargets.Class)]
    public class PatchMetadataAttribute : Attribute {
        public PatchMetadataAttribute(string ensembleFileName) {
            EnsembleFileName = ensembleFileName;
        }
        public string EnsembleFileName { get; private set; }
    }
}
