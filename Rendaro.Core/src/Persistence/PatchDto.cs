using System.Collections.Generic;
using Rendaro.HostObjects;
using Newtonsoft.Json;

namespace Rendaro.Persistence
{
    /// <summary>
    /// A data transfer object that represents a patch and its state
    /// </summary>
    public class PatchDto
    {
        /// <summary>
        /// ctor
        /// </summary>
        public PatchDto()
        {
            // Starts empty so Properties can be enumerated without a null check on a new instance.
            Properties = new List<PropertyDto>();
        }
        
        /// <summary>
        /// Properties and their values that should be serialized with the patch
        /// </summary>
        public List<PropertyDto> Properties { get; set; }

        /// <summary>
        /// Id of the corresponding meta patch
        /// </summary>
        public int Id { get; set; }
        
        /// <summary>
        /// File name of the ensemble this patch lives in
        /// </summary>
        public string EnsembleFileName { get; set; }

        /// <summary>
        /// File name relative to Env.PatchPath
        /// </summary>
        public string RelativeEnsembleFileName { get; set; }

        /// <summary>
        /// Patch type name
        /// </summary>
        public string TypeName { get; set; }
        
        /// <summary>
        /// True if the patch is the root of an ensemble, e.g. a direct child of an ensemble window
        /// </summary>
        public bool IsRootPatch { get; set; }
        
        /// <summary>
        /// Path of the patch's root
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// This back-reference is never written to JSON, so it is null on any deserialised
        /// instance.
        /// </summary>
        [JsonIgnore]
        internal MetaPatch MetaPatch { get; set; } 
    }
}
