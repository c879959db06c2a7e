using System;
using System.Collections.Generic;
using Rendaro.Persistence;

namespace Rendaro
{
    /// <summary>
    /// Runs and stops ensembles.
    /// </summary>
    public interface IEnsembleRunner
    {
        /// <summary>
        /// With restore info, the state it holds is put into the new patches once they run.
        /// </summary>
        void Run(string fileName, Lazy<IEnumerable<PatchDto>> pendingRestoreInfo = null);
        void Stop();
        /// <summary>
        /// Stops the ensemble after an error in its code; callable from any thread.
        /// </summary>
        void ReportRuntimeError(Exception exception);
    }

    /// <summary>
    /// Reads ensembles from their files.
    /// </summary>
    public interface IEnsembleQueryService
    {
        Ensemble GetByFileName(string fileName);
        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        Ensemble TryGetByFileName(string fileName);
    }
}
