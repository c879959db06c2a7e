using System;
using System.Windows;
using Mvvm;
using Rendaro.Recording;
using Rendaro.Standalone.Messages;
using Utils.Messaging;

namespace Rendaro.Standalone.ViewModels
{
    /// <summary>
    /// The transport, recording and settings buttons shown in the shell's menu.
    /// </summary>
    class HostControlsViewModel
    {
        readonly AudioRecorder _audioRecorder;
        readonly ViewFactory _viewFactory;
        readonly Func<SettingsViewModel> _settingsFactory;

        public event MessageEventHandler SendMessage;

        /// <summary>
        /// The settings open in a window of their own, closed by applying them or by the user.
        /// </summary>
        public void ShowSettings()
        {
            var settings = _settingsFactory();
            var window = new Window
            {
                Title = "Settings",
                Content = _viewFactory.GetViewForModel(settings),
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current.MainWindow
            };
            settings.CloseRequest = window.Close;
            // Not modal: the questions and errors the settings show in the main window must stay
            // answerable.
            window.Show();
        }

        public void Play()
        {
            SendMessage(new TransportPlayRequestMessage());
        }

        public void Pause()
        {
            SendMessage(new TransportPauseRequestMessage());
        }

        public void GotoStart()
        {
            SendMessage(new TransportGotoStartRequestMessage());
        }

        public void Record()
        {
            if (_audioRecorder.IsWriting)
                _audioRecorder.Stop();
            else
                _audioRecorder.ReStart();
        }
    }
}
