/*
 * Offers to create a default library when the library's root folder is empty. Creating the root
 * folder is the check itself, and only an empty result prompts the user. Answering Yes resets the
 * library to factory defaults, and a failure there is reported in an error dialog instead of
 * propagating.
 */
using System;
using Rendaro.EnsembleLibrary;
using Utils;
using Utils.DialogManagement;
using Utils.Messaging;

namespace Rendaro.Frontend
{
    internal class LibraryFactoryResetWorkflow
    {
        private readonly Library _library;
        private readonly IDialogManager _dialogManager;
        private readonly Env _env;

        public event MessageEventHandler SendMessage;

        public void ResetToFactoryDefaultsIfEmpty()
        {
            var folder = _library.CreateRootFolder();
            if (!folder.IsEmpty)
                return;
            var messageDialog = _dialogManager.CreateMessageDialog("Do you want to create a default library in your Documents folder?", "No library was found", DialogMode.YesNo);
            messageDialog.Yes = ResetToFactoryDefaults;
            messageDialog.Show();
        }

        private void ResetToFactoryDefaults()
        {
            try
            {
                _library.ResetToFactoryDefaults(true);
            }
            catch (Exception)
            {
                _dialogManager.CreateMessageDialog("Could not reset the library to factory defaults.", "Error", DialogMode.Ok).Show();
            }
        }
    }
}
