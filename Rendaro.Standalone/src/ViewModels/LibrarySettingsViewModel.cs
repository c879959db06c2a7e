using System.Diagnostics;
using Rendaro.EnsembleLibrary;
using Utils.DialogManagement;

namespace Rendaro.Standalone.ViewModels
{
    class LibrarySettingsViewModel
    {
        readonly Env _env;
        readonly Library _library;
        readonly IDialogManager _dialogManager;

        public void OpenInExplorer()
        {
            Process.Start(_env.PatchPath);
        }

        /// <summary>
        /// The factory patches overwrite those of the same name; other patches stay.
        /// </summary>
        public void ResetLibrary()
        {
            var dialog = _dialogManager.CreateMessageDialog("The factory patches will overwrite the patches of the same name.", "Reset the library?", DialogMode.YesNo);
            dialog.Yes = () => _library.ResetToFactoryDefaults(true);
            dialog.Show();
        }
    }
}
