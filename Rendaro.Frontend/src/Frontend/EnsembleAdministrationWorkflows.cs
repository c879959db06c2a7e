/*
 * Runs the user-facing library operations: deleting an item, and creating a folder or patch from a
 * name typed into a dialog. Each operation is deferred into a dialog callback, so nothing changes
 * until the user confirms. Try wraps the library call, logs any exception and shows a short error
 * message, so failures never reach the caller.
 */
namespace Rendaro.Frontend
{
    using System;
    using Rendaro.EnsembleLibrary;
    using Rendaro.Logging;
    using Utils.DialogManagement;

    internal class EnsembleAdministrationWorkflows
    {
        private readonly IDialogManager _dialogManager;
        private readonly Library _library;
        private readonly IUserLogger _logger;

        public void Delete(string path)
        {
            // The item is deleted only after the user answers Yes. Answering No does nothing.
            TryAndAsk(() => _library.DeleteItem(path), "Really delete this patch?", "Could not delete item.");
        }

        public void NewFolder(string path)
        {
            var dialog = _dialogManager.CreateInputDialog("Enter folder name", DialogMode.OkCancel);

            // Runs only when the user confirms the input dialog. Cancel leaves the library
            // untouched.
            dialog.Ok = () =>
                {
                    string folderName = dialog.Value;

                    // Null, empty or whitespace-only names are rejected with a message and never
                    // reach the library.
                    if (string.IsNullOrWhiteSpace(folderName))
                    {
                        _dialogManager.CreateMessageDialog("Folder name is not valid.", DialogMode.Ok).Show();
                        return;
                    }

                    Try(() => _library.CreateFolder(path, folderName), "Could not create the folder.");
                };

            dialog.Show();
        }

        public void NewItem(string folderPath)
        {
            var dialog = _dialogManager.CreateInputDialog("Enter patch name", DialogMode.OkCancel);

            dialog.Ok = () =>
                {
                    string patchName = dialog.Value;

                    // Same validation as for folders: a blank name such as "   " shows a message
                    // and creates nothing.
                    if (string.IsNullOrWhiteSpace(patchName))
                    {
                        _dialogManager.CreateMessageDialog("Patch name is not valid.", DialogMode.Ok).Show();
                        return;
                    }

                    Try(() => _library.CreateItem(folderPath, patchName), "Could not create the patch.");
                };

            dialog.Show();
        }

        private void TryAndAsk(Action del, string question, string userErrorMessage)
        {
            var dlg = _dialogManager.CreateMessageDialog(question, DialogMode.YesNo);

            dlg.Yes = () => Try(del, userErrorMessage);

            dlg.Show();
        }

        /// <summary>
        /// Swallows every exception thrown by the action. The full exception text goes to the log
        /// with false as its second argument, while the user sees only the given short message in
        /// an "Error" dialog.
        /// </summary>
        private void Try(Action del, string userErrorMessage)
        {
            try
            {
                del();
            }
            catch (Exception e)
            {
                _logger.Log(e.ToString(), false);
                _dialogManager.CreateMessageDialog(userErrorMessage, "Error", DialogMode.Ok).Show();
            }
        }
    }
}
