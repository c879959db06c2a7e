/*
 * Groups the audio, MIDI and library settings view models. ApplySettings applies the audio and
 * MIDI settings in turn and then asks the owner to close. Any failure is logged and shown in an
 * error dialog that names the stage that failed.
 */
using System;
using Rendaro.Standalone.Views;
using Mvvm;
using NLog;
using Utils.CtorSubstitution;
using Utils.DialogManagement;

namespace Rendaro.Standalone.ViewModels
{
    class SettingsViewModel : ViewModelBase
    {
        readonly IDialogManager _dialogManager;
        readonly Logger _logger;

        [In]
        public AudioSettingsViewModel AudioSettings { get; private set; }

        [In]
        public MidiSettingsViewModel MidiSettings { get; private set; }

        [In]
        public LibrarySettingsViewModel LibrarySettings { get; private set; }

        /// <summary>
        /// The owner sets this callback. It is readable only inside the class.
        /// </summary>
        public Action CloseRequest { private get; set; }

        public void ApplySettings()
        {
            // The tag records the current stage, so the error message names the part that threw.
            var tag = string.Empty;
            try
            {
                tag = "audio";
                // Audio is applied before MIDI, so an audio failure leaves the MIDI settings
                // unapplied.
                AudioSettings.ApplySettings();
                tag = "midi";
                MidiSettings.ApplySettings();
                // The close request is reached only when both stages succeed, so the settings stay
                // open after an error.
                CloseRequest();
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Could not apply " + tag + " settings.", ex);
                _dialogManager.CreateMessageDialog("Could not apply " + tag + " settings: " + ex.Message, DialogMode.Error).Show();
            }
        }
    }
}
