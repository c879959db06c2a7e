/*
 * Converts the current patch tree to JSON and back. On save, each `MetaPatch` becomes a `PatchDto`
 * that is serialized to its own string, and those strings are embedded in an `EnsembleDto` that is
 * serialized again. On load, the outer DTO is parsed at once, while the patch strings are parsed
 * lazily after their dynamic assembly names are rewritten to the current suffix.
 * `RestoreAndRunEnsemble` starts the ensemble runner only when the saved state was running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendaro.Compilation;
using Rendaro.HostObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Rendaro.Persistence
{
    /// <summary>
    /// Saves and loads patches as JSON strings
    /// </summary>
    public sealed class PersistenceManager
    {
        #region Fields

        #pragma warning disable 0169, 0649

        private readonly Env _env;
        private readonly RuntimeScope _runtimeScope;

        #pragma warning restore 0169, 0649

        private readonly PatchCompilationInfo _patchCompilationInfo;
        private readonly JsonSerializerSettings _jsonSerializerSettings;
        private readonly Lazy<IEnsembleRunner> _ensembleRunner;

        #endregion
        #region Constructor

        /// <summary>
        /// Creates a persistence manager with dependencies given from its bootstrapper
        /// </summary>
        public PersistenceManager()
        {
            // `TypeNameHandling.All` writes type names for every object so concrete value types
            // survive the round trip; marking every error as handled makes Json.NET skip failing
            // members instead of throwing.
            _jsonSerializerSettings = new JsonSerializerSettings
                                          {
                                              TypeNameHandling = TypeNameHandling.All,
                                              Error = (s1, e1) =>
                                                          {
                                                              e1.ErrorContext.Handled = true;
                                                          }
                                          };
        }

        #endregion
        #region Properties

        /// <summary>
        /// Determines whether there is actually something to persist right now
        /// </summary>
        public bool ShouldPersistCurrentState => _runtimeScope.Current.PatchManager.RootPatch != Patch.Empty;

        #endregion
        #region Methods

        /// <summary>
        /// Serializes the current patch state to a JSON string
        /// </summary>
        public string PersistCurrentStateToJson()
        {
            // Each patch is stored as a separate JSON string, so `ReplaceAssemblyName` can rewrite
            // its text before it is parsed.
            var ensembleDto = new EnsembleDto
                                  {
                                      EnsembleFileName = _runtimeScope.Current.PatchManager.RootEnsemble.FileName,
                                      RelativeEnsembleFileName = _runtimeScope.Current.PatchManager.RootEnsemble.FileName.SubtractLeftPath(_env.PatchPath),
                                      WasRunning = _runtimeScope.Current.PatchManager.RootPatch != Patch.Empty,
                                      Patches = _runtimeScope.Current.PatchManager
                                                    .Patches.Select(it => it.ToDto())
                                                    .ToList()
                                                    .Select(it => JsonConvert.SerializeObject(it, _jsonSerializerSettings))
                                                    .ToArray()
                                  };

            return JsonConvert.SerializeObject(ensembleDto, _jsonSerializerSettings);
        }

        /// <summary>
        /// Persists the current patch state
        /// </summary>
        public Lazy<IEnumerable<PatchDto>> PersistCurrentState()
        {
            // Round-trips the current state through JSON; the patch DTOs are deserialized only
            // when the returned `Lazy` is first read.
            string json = this.PersistCurrentStateToJson();
            return Deserialize(json).Item2;
        }

        /// <summary>
        /// Restores and runs an ensemble from a JSON string
        /// </summary>
        public void RestoreAndRunEnsemble(string json)
        {
            Tuple<EnsembleDto, Lazy<IEnumerable<PatchDto>>> tuple = Deserialize(json);

            if (tuple.Item1.WasRunning)
            {
                // A stored relative name is appended to the current `PatchPath` by plain
                // concatenation, with no separator added; otherwise the absolute file name is
                // used.
                string patchName = string.IsNullOrEmpty(tuple.Item1.RelativeEnsembleFileName) ? tuple.Item1.EnsembleFileName : _env.PatchPath + tuple.Item1.RelativeEnsembleFileName;
                _ensembleRunner.Value.Run(patchName, tuple.Item2);
            }
        }

        private Tuple<EnsembleDto, Lazy<IEnumerable<PatchDto>>> Deserialize(string json)
        {
            EnsembleDto dto = JsonConvert.DeserializeObject<EnsembleDto>(json, _jsonSerializerSettings);
            // The patch strings are parsed on the first access to `Value`, and `ToList` caches the
            // result for later reads.
            var lazy = new Lazy<IEnumerable<PatchDto>>(() => dto.Patches.Select(it => JsonConvert.DeserializeObject<PatchDto>(ReplaceAssemblyName(it), _jsonSerializerSettings)).ToList());

            return new Tuple<EnsembleDto, Lazy<IEnumerable<PatchDto>>>(dto, lazy);
        }

        private string ReplaceAssemblyName(string json)
        {
            int i = 0;
            while (true)
            {
                // Each pass finds the next occurrence of the counting name at or after `i`; no
                // further occurrence returns the rewritten JSON.
                int assemblyNameIndex = json.IndexOf(PatchCompilationInfo.DynamicAssemblyCountingName, i);

                if (assemblyNameIndex == -1)
                {
                    return json;
                }

                // Removes the name plus the following `CountingDigits` characters (with 3 digits,
                // name plus three characters) and inserts the name with the current suffix;
                // `Remove` throws if fewer characters follow.
                json = json.Remove(assemblyNameIndex, PatchCompilationInfo.DynamicAssemblyCountingName.Length + PatchCompilationInfo.CountingDigits);
                json = json.Insert(assemblyNameIndex, PatchCompilationInfo.DynamicAssemblyCountingName + _patchCompilationInfo.CountingSuffix);
                // The search resumes one character after the match, which skips the name that was
                // just inserted.
                i = assemblyNameIndex + 1;
            }
        }

        #endregion
    }
}
