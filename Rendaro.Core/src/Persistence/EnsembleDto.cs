namespace Rendaro.Persistence
{
    /// <summary>
    /// Represents a saved ensemble state
    /// </summary>
    public class EnsembleDto
    {
        public EnsembleDto()
        {
            // Starts as an empty array so Patches is never null on a new instance.
            Patches = new string[0];
        }
        
        /// <summary>
        /// Each element is a separately serialised PatchDto JSON string, not a nested object.
        /// </summary>
        public string[] Patches { get; set; }

        /// <summary>
        /// File name of the loaded ensemble
        /// </summary>
        public string EnsembleFileName { get; set; }

        /// <summary>
        /// File name relative to Env.PatchPath
        /// </summary>
        public string RelativeEnsembleFileName { get; set; }
        
        /// <summary>
        /// True if runner was running when serialized
        /// </summary>
        public bool WasRunning { get; set; }
    }
}
