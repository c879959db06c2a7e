/*
 * Serves the live performance screen. It exposes the patch's control, the three most recent log
 * lines, and audio CPU load, UI CPU load and voice counts. Ctor subscribes to new log messages,
 * builds the menu, and starts a 500 ms timer that re-raises both CPU loads. The voice count is
 * pushed by its own change event. Dispose unsubscribes from the logger, stops the timer and
 * releases the patch control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Rendaro.AudioMidi;
using Rendaro.Logging;
using Rendaro.Util;
using Rendaro.Messages;
using Mvvm;
using Utils;
using Utils.Messaging;

namespace Rendaro.Frontend.ViewModels
{
	class LiveViewModel : ViewModelBase, IDisposable
	{
		readonly RuntimeInfo _runtimeInfo;
		readonly MenuItemRegistrar _menuItemRegistrar;
		readonly IUserLogger _logger;
		readonly IEnsembleRunner _ensembleRunner;
		readonly UiDispatcher _dispatcher;
		/// <summary>
		/// A rolling window in which 1 is the oldest line and 3 the newest; OnLogMessage shifts
		/// them.
		/// </summary>
		string _logMessage1;
		string _logMessage2;
		string _logMessage3;
		DispatcherTimer _timer;

		public LiveViewModel(Control patchControl, string patchName)
		{
			this.PatchControl = patchControl;
			this.PatchName = patchName;
		}
		private void Ctor()
		{
			_logger.NewLogMessage += OnLogMessage;
			MenuItems = _menuItemRegistrar.MenuItems.Select(it => new ElementWrapper<UIElement>(it())).ToList();
			// The CPU loads have no change event here, so they are polled; the timer starts
			// immediately because IsEnabled is true.
			_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500), IsEnabled = true };
			_timer.Tick += (s, e) =>
			{
				OnPropertyChanged("AudioCpuLoad");
				OnPropertyChanged("UiCpuLoad");
			};
			_runtimeInfo.VoicesCountChanged += () => OnPropertyChanged("VoicesCount");
		}

		public event MessageEventHandler SendMessage;

		public Control PatchControl { get; private set; }
		public string PatchName { get; private set; }
		public IEnumerable<object> MenuItems { get; private set; }

		public string LogMessage1
		{
			get
			{
				return _logMessage1;
			}
			set
			{
				_logMessage1 = GetFirstLine(value);
				OnPropertyChanged("LogMessage1");
			}
		}
		public string LogMessage2
		{
			get
			{
				return _logMessage2;
			}
			set
			{
				_logMessage2 = GetFirstLine(value);
				OnPropertyChanged("LogMessage2");
			}
		}
		public string LogMessage3
		{
			get
			{
				return _logMessage3;
			}
			set
			{
				_logMessage3 = GetFirstLine(value);
				OnPropertyChanged("LogMessage3");
			}
		}
		/// <summary>
		/// "P1" formats a fraction as a percentage with one decimal: 0.1234 becomes about "12.3 %",
		/// with spacing set by the current culture.
		/// </summary>
		public string AudioCpuLoad { get { return _runtimeInfo.AudioCpuLoad.ToString("P1"); } }
		public string UiCpuLoad { get { return _runtimeInfo.UiCpuLoad.ToString("P1"); } }
		public string VoicesCount { get { return _runtimeInfo.VoicesCount.ToString(); } }

		/// <summary>
		/// The shift and the resulting property changes run through the UI dispatcher. Each message
		/// pushes the oldest line out: after A, B, C, D the lines read B, C, D.
		/// </summary>
		private void OnLogMessage(string message)
		{
			_dispatcher.BeginInvokeIfInitialized(() =>
			{
				// Reads the backing fields, which already passed through GetFirstLine, so each
				// shift reprocesses the text without changing it.
				LogMessage1 = _logMessage2;
				LogMessage2 = _logMessage3;
				LogMessage3 = message;
			});
		}

		public void GotoCode()
		{
			SendMessage(new ShowViewRequest(typeof(CodeEditorViewModel)));
		}
		public void Stop()
		{
			_ensembleRunner.Stop();
		}
		/// <summary>
		/// Does not truncate. It replaces each CRLF pair with "  -  ", so "a\r\nb" becomes "a  -
		/// b". A bare "\n" is kept, and null or whitespace input is returned unchanged.
		/// </summary>
		private static string GetFirstLine(string value)
		{
			return string.IsNullOrWhiteSpace(value) ? value : value.Replace("\r\n", "  -  ");
		}
		public void Dispose()
		{
			_logger.NewLogMessage -= OnLogMessage;
			_timer.Stop();
			PatchControl = null;
			OnPropertyChanged("PatchControl");
		}
	}
}
