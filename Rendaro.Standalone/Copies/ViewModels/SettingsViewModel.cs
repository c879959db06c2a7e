/*
 * Groups the audio, MIDI and library settings view models and applies the audio and then the MIDI
 * settings before asking the view to close. If either step throws, the error is logged and shown
 * in an error dialog naming the settings that failed, and the close request is skipped.
 */
using System;
using Mvvm;
using NLog;
using Utils.CtorSubstitution;
using Utils.DialogManagement;

namespace Rendaro.Standalone.ViewModels
{
    internal class SettingsViewModel : ViewModelBase
    {
        private readonly IDialogManager _dialogManager;

        private readonly Logger _logger;

        [In]
        public AudioSettingsViewModel AudioSettings { get; private set; }

        [In]
        public MidiSettingsViewModel MidiSettings { get; private set; }

        [In]
        public LibrarySettingsViewModel LibrarySettings { get; private set; }

        public Action CloseRequest { private get; set; }

        public void ApplySettings()
        {
            var applyingSetting = string.Empty;
            try
            {
                // The label is set before each step so the catch block names the step that threw;
                // if the audio step fails, the MIDI step does not run.
                applyingSetting = "audio";
                AudioSettings.ApplySettings();
                applyingSetting = "midi";
                MidiSettings.ApplySettings();

                CloseRequest();
            }
            catch (Exception exception)
            {
                _logger.ErrorException("Could not apply " + applyingSetting + " settings.", exception);

                _dialogManager.CreateMessageDialog("Could not apply " + applyingSetting + " settings: " + exception.Message,
                                                   DialogMode.Error)
                                                                   .Show();
            }
        }
    }
}
