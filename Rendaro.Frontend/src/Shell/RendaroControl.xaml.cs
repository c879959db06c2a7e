/*
 * Hosts the main content area and a dialog layer, and switches views in answer to messages. A
 * running ensemble shows the live view, a stopped one returns to the code editor, and
 * ShowViewRequest picks a view by view-model type or takes a ready-made view. Every switch goes
 * through ShowContent, which runs on the dispatcher thread, and SetContent, which holds new
 * content back while a dialog is shown. Ctrl+S saves all documents and F5 asks for a run.
 */
using Rendaro.Frontend;
using Rendaro.Frontend.Messages;
using Rendaro.Messages;
using Rendaro.Shell.ViewModels;
using Rendaro.Shell.Views;
using NLog;
using Mvvm;
using Utils.DialogManagement;
using Utils.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Rendaro.Shell
{
	public partial class RendaroControl : UserControl, IDialogHost
	{
		private readonly IDocumentManager _documentManager;
		private readonly ViewFactory _viewFactory;
		private readonly RuntimeScope _runtimeScope;
		private readonly Func<Control, string, LiveViewModel> _liveViewModelFactory;

		internal RendaroControl(
			ViewFactory viewFactory, 
			Logger logger,
			RuntimeScope runtimeScope,
			Func<Control, string, LiveViewModel> liveViewModelFactory
			)
		{
			logger.Info("RendaroControl CTOR");
			Loaded += (s, e) => logger.Info("RendaroControl Loaded.");
			_viewFactory = viewFactory;
			_runtimeScope = runtimeScope;
			_liveViewModelFactory = liveViewModelFactory;
			Dispatcher.UnhandledException +=
				(s, e) => logger.FatalException("Dispatcher generic exception occurred", e.Exception);
			
			InitializeComponent();
			ShowView(typeof(CodeEditorViewModel));
		}

		public event MessageEventHandler SendMessage;

		public void HandleMessage(EnsembleRunningMessage message)
		{
			ShowView(typeof(LiveView));
		}

		public void HandleMessage(EnsembleStoppedMessage message)
		{
			ShowView(typeof(CodeEditorViewModel));
		}

		public void HandleMessage(ShowViewRequest message)
		{
			if (message.ViewModelType != null)
				ShowView(message.ViewModelType);
			else
				ShowContent(() => message.View);
		}

		private void ShowView(Type viewModelType)
		{
			// Handle LiveView specially!
			if (viewModelType == typeof(LiveView))
			{
				var patchControl = _runtimeScope.Current.PatchManager.RootPatchControl;
				// Any earlier LiveView that hosts the root patch control is disposed before a new
				// LiveView is built around the same control.
				var oldLiveView = patchControl.Parent as LiveView;
				if (oldLiveView != null)
					oldLiveView.Dispose();

				var view =
					(LiveView) _viewFactory.GetViewForModel(
						_liveViewModelFactory(patchControl, _runtimeScope.Current.PatchManager.RootPatch.GetType().Name));
				ShowContent(() => view);
				return;
			}
			ShowContent(() => _viewFactory.GetViewForModel(viewModelType));
		}

		private void ShowContent(Func<object> getView)
		{
			// getView is called inside the dispatcher call, so view creation also runs on the UI
			// thread.
			if (!Dispatcher.CheckAccess())
				Dispatcher.Invoke(new Action(() => SetContent(getView())));
			else
				SetContent(getView());
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.S && (Keyboard.PrimaryDevice.IsKeyDown(Key.LeftCtrl) || Keyboard.PrimaryDevice.IsKeyDown(Key.RightCtrl)))
			{
				_documentManager.SaveAll();
				e.Handled = true;
			}
			if (e.Key == Key.F5)
			{
				// F5 only sends a RunEnsembleRequest message and does not start the run here.
				SendMessage(new RunEnsembleRequest());
			}
			base.OnKeyDown(e);
		}

		#region Dialog Manegement

		/// <summary>
		/// Main content kept aside while a dialog replaces it.
		/// </summary>
		private object _dialogSavedOriginalContent;

		public object DialogPlaceholderContent
		{
			get { return dialogLayer.Content; }
			set
			{
				dialogLayer.Content = value;
				if (value == null)
				{
					contentLayer.Content = _dialogSavedOriginalContent;
				}
				else if (OriginalContent != null)
				{
					_dialogSavedOriginalContent = OriginalContent;
					contentLayer.Content = null;
				}
			}
		}

		public FrameworkElement OriginalContent
		{
			get { return contentLayer.Content as FrameworkElement; }
		}

		private void SetContent(object content)
		{
			if (dialogLayer.Content != null)
			{
				// While a dialog is open, new content is stored here and appears once the dialog
				// is cleared.
				_dialogSavedOriginalContent = content;
			}
			else
			{
				contentLayer.Content = content;
			}
		}

		#endregion
	}
}
