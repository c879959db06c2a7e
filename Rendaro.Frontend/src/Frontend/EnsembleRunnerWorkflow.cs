/*
 * Starts, replaces and stops the running ensemble patch, and reports the outcome through messages,
 * dialogs and the user log. Run looks up the ensemble and, when a patch is already running, asks
 * the user before replacing it. The chosen action builds the new patch in the runtime scope's
 * future context and makes it current only after it is created and started. Stopping resets the
 * runtime scope and sends EnsembleStoppedMessage, either at once or after an error dialog is
 * acknowledged; runtime errors are first marshalled onto the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac.Core;
using Rendaro.Frontend.Messages;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Messages;
using Rendaro.Persistence;
using Rendaro.Util;
using NLog;
using Utils;
using Utils.DialogManagement;
using Utils.Messaging;

namespace Rendaro.Frontend
{
    internal class EnsembleRunnerWorkflow : IEnsembleRunner
    {
        private readonly Logger _logger;
        private readonly IDialogManager _dialogManager;
        private readonly IEnsembleQueryService _ensembleQueryService;
        private readonly RuntimeScope _runtimeScope;
        private readonly PersistenceManager _persistenceManager;
        private readonly Lazy<IUserLogger> _userLogger;
        private readonly UiDispatcher _dispatcher;

        public event MessageEventHandler SendMessage;

        /// <summary>
        /// pendingRestoreInfo, when given, is state to restore into the new patch; being lazy, its
        /// value is taken only after the new patch is running.
        /// </summary>
        public void Run(string patchFileName, Lazy<IEnumerable<PatchDto>> pendingRestoreInfo = null)
        {
            var ensemble = _ensembleQueryService.GetByFileName(patchFileName);

            var normalRun = new Action(() => Run(ensemble, pendingRestoreInfo));

            // Captures the running patch's state before the switch and restores it into the new
            // patch; the dialog offers this as Update.
            var runWithReset = new Action(() =>
            {
                var restoreInfo = _persistenceManager.PersistCurrentState();
                Run(ensemble, restoreInfo);
            });

            var patch = _runtimeScope.Current.PatchManager.RootPatch;
            // With no patch running there is nothing to overwrite, so the ensemble runs without
            // asking.
            if (patch == Patch.Empty)
            {
                normalRun();
                return;
            }

            // When the file's class name matches the running root patch's type and no restore info
            // was passed in, the user may keep state (Update) or discard it (Reset); Cancel has no
            // action assigned here.
            if (patchFileName.GetClassName() == patch.GetType().Name && pendingRestoreInfo == null)
            {
                var messageDialog = _dialogManager.CreateMessageDialog("The state of the current patch will be overwritten.", "Stop current patch and replace it?", DialogMode.YesNoCancel);
                messageDialog.YesText = "Update";
                messageDialog.NoText = "Reset";
                messageDialog.Yes = runWithReset;
                messageDialog.No = normalRun;
                messageDialog.Show();
            }
            else
            {
                // Otherwise the only choice is to replace, and any restore info that was given
                // passes through unchanged.
                var messageDialog = _dialogManager.CreateMessageDialog("The state of the current patch will be overwritten.", "Stop current patch and replace it?", DialogMode.YesNo);
                messageDialog.Yes = normalRun;
                messageDialog.Show();
            }
        }

        public void Stop()
        {
            DoStop();
        }

        /// <summary>
        /// Routes the stop through the UI dispatcher, so the reset and the error dialog run there.
        /// </summary>
        public void ReportRuntimeError(Exception exception)
        {
            _dispatcher.Invoke(() => DoStop(exception));
        }

        /// <summary>
        /// The scope is reset before anything is reported. With an exception, the stopped message
        /// is sent only when the user acknowledges the error dialog; without one it is sent
        /// immediately. The log line is written in both cases.
        /// </summary>
        private void DoStop(Exception exception = null)
        {
            _runtimeScope.Reset();
            if (exception != null)
            {
                _logger.ErrorException("An Error occured in the patch code", exception);
                var messageDialog = _dialogManager.CreateMessageDialog(exception.ToString(), "An Error occured in the patch code", DialogMode.Ok);
                messageDialog.Ok = () => SendMessage(new EnsembleStoppedMessage());
                messageDialog.Show();
            }
            else
                SendMessage(new EnsembleStoppedMessage());
            _userLogger.Value.Log("Ensemble stopped.", false);
        }

        /// <summary>
        /// Creates and starts the patch in the future context and makes it current only after both
        /// steps succeed. Any exception, including one from RestoreState or the edit request, shows
        /// the unwrapped message, logs the full text, discards the future context and skips the
        /// running message.
        /// </summary>
        private void Run(Ensemble ensemble, Lazy<IEnumerable<PatchDto>> pendingRestoreInfo)
        {
            _runtimeScope.PrepareFutureContext();
            try
            {
                _runtimeScope.MostFuture.PatchManager.CreatePatch(ensemble);
                _runtimeScope.MostFuture.PatchManager.RunCreatedPatch();
                _runtimeScope.ApplyFutureContext();
                // Restore happens after the switch, against the now-current patch manager.
                if (pendingRestoreInfo != null)
                    _runtimeScope.Current.PatchManager.RestoreState(pendingRestoreInfo.Value);
                SendMessage(new EditDocumentRequest(ensemble.FileName));
            }
            catch (Exception ex)
            {
                var actual = UnwrapException(ex);
                _dialogManager.CreateMessageDialog(actual.Message, "Could not compile or run the patch", DialogMode.Ok).Show();
                _userLogger.Value.Log(ex.ToString(), false);
                _runtimeScope.DiscardFutureContext();
                return;
            }
            SendMessage(new EnsembleRunningMessage());
            _userLogger.Value.Log("Ensemble created: " + ensemble.FileName, false);
        }

        /// <summary>
        /// Strips DependencyResolutionException and TargetInvocationException layers until a
        /// different type remains. A layer with no inner exception is the result itself.
        /// </summary>
        private static Exception UnwrapException(Exception originalException)
        {
            Exception exception = originalException;
            while (true)
            {
                if (exception.InnerException == null)
                    break;
                if (exception is DependencyResolutionException)
                    exception = exception.InnerException;
                else if (exception is TargetInvocationException)
                    exception = exception.InnerException;
                else
                    break;
            }
            return exception;
        }
    }
}
