/*
 * Backs the code-editing screen. It tracks the patch selected in the ensemble browser, exposes
 * Can* properties that gate running, stopping, saving and going live, and opens documents in a
 * cached editor host. Reactions arrive as messages from the browser and the runner, and each one
 * ends by raising change notifications for the Can* properties, which are computed on every read.
 * Sessions are saved as JSON text from the persistence manager and restored by passing a chosen
 * file's text back to it.
 */
using Rendaro.Frontend;
using Rendaro.Frontend.EnsembleBrowserNew.ViewModels;
using Rendaro.OnlineDebugging.ViewModels;
using Rendaro.Frontend.Views;
using Rendaro;
using Rendaro.Frontend.Messages;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Messages;
using Rendaro.Persistence;
using Rendaro.Shell.Views;
using Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils.DialogManagement;
using Utils.Messaging;
using Microsoft.Win32;
using System.Windows;

namespace Rendaro.Shell.ViewModels
{
	class CodeEditorViewModel : ViewModelBase
	{
		private readonly IDocumentManager _documentManager;
		private readonly Func<DocumentModel, EnsembleEditorViewModel> _ensembleEditorFactory;
		private readonly RuntimeScope _runtimeScope;
		private readonly IEnsembleRunner _ensembleRunner;
		private readonly PersistenceManager _persistenceManager;
		private readonly OpenFileDialog _openSessionDialog;
		private readonly SaveFileDialog _saveSessionDialog;
		private readonly IDialogManager _dialogManager;
		private readonly CachedDocumentEditorHost _cachedDocumentEditorHost;
		/// <summary>
		/// Set from BrowserSelectionChangedMessage. An empty or whitespace value means nothing can
		/// be run.
		/// </summary>
		private string _currentSelectedPatchFileName;

		#region Constructor and Destructor

		public CodeEditorViewModel(
			IDocumentManager documentManager,
			BrowserViewModel ensembleBrowser,
			DebugEditorViewModel debugEditor,
			ModifiedDocumentsViewModel modifiedDocuments,
			MenuItemRegistrar menuItemRegistrar,
			Env env
			)
		{
			_documentManager = documentManager;

			EnsembleBrowser = ensembleBrowser;
			DebugEditor = debugEditor;
			ModifiedDocuments = modifiedDocuments;
			// Any change to a browser property re-raises the Can* notifications.
			EnsembleBrowser.PropertyChanged += (s, e) => InvokePropertiesChanged();

			_documentManager.DirtyDocumentsChanged += InvokePropertiesChanged;
			_documentManager.DocumentDiscarded += DocumentDiscarded;

			// Each registered menu item factory is invoked once, here, and its element is wrapped.
			MenuItems = menuItemRegistrar.MenuItems.Select(it => new ElementHolder<UIElement>(it.Invoke())).ToList();

			_openSessionDialog = new OpenFileDialog
			{
				InitialDirectory = env.PatchPath,
				Multiselect = false,
				DefaultExt = ".session",
				Filter = "Rendaro Sessions (.session)|*.session"
			};
			_saveSessionDialog = new SaveFileDialog
			{
				InitialDirectory = env.PatchPath,
				DefaultExt = ".session",
				Filter = "Rendaro Sessions (.session)|*.session"
			};
		}

		#endregion

		#region Properties

		public event MessageEventHandler SendMessage;

		public BrowserViewModel EnsembleBrowser { get; private set; }

		public CachedDocumentEditorHost CachedDocumentView
		{
			get { return _cachedDocumentEditorHost; }
		}
		
		public DebugEditorViewModel DebugEditor { get; private set; }

		public ModifiedDocumentsViewModel ModifiedDocuments { get; private set; }

		public Visibility EnsembleEditorVisibility { get; private set; }

		public Visibility LiveEditorVisibility { get; private set; }

		public Visibility LogVisibility { get; private set; }

		public bool IsInCodeMode
		{
			get { return EnsembleEditorVisibility == Visibility.Visible; }
		}

		public bool IsInLiveMode
		{
			get { return LiveEditorVisibility == Visibility.Visible; }
		}

		public bool IsInDebugMode
		{
			get { return LogVisibility == Visibility.Visible; }
		}
		#endregion

		#region Commands

		public IEnumerable<object> MenuItems { get; private set; }

		public bool CanSaveAll
		{
			get { return _documentManager.DirtyDocuments.Any(); }
		}

		public bool CanRun
		{
			get { return !string.IsNullOrWhiteSpace(_currentSelectedPatchFileName); }
		}

		public bool CanStop
		{
			// A root patch other than Patch.Empty means an ensemble is loaded. This same check
			// also enables going live and saving a session.
			get { return _runtimeScope.Current.PatchManager.RootPatch != Patch.Empty; }
		}

		public bool CanGotoLive
		{
			get { return CanStop; }
		}

		public bool CanSaveSession
		{
			get { return CanStop; }
		}

		#endregion

		#region Reactions

		/// <summary>
		/// F5 in RendaroControl arrives here and is ignored while no patch is selected.
		/// </summary>
		public void HandleMessage(RunEnsembleRequest message)
		{
			if (CanRun)
				Run();
		}

		public void HandleMessage(EditDocumentRequest message)
		{
			ShowDocument(message.FileName);
		}

		/// <summary>
		/// A new selection changes CanRun, so notifications are raised right away.
		/// </summary>
		public void HandleMessage(Frontend.EnsembleBrowserNew.BrowserSelectionChangedMessage message)
		{
			_currentSelectedPatchFileName = message.PatchFileName;
			InvokePropertiesChanged();
		}

		public void HandleMessage(EnsembleStoppedMessage message)
		{
			InvokePropertiesChanged();
		}

		public void HandleMessage(EnsembleRunningMessage message)
		{
			InvokePropertiesChanged();
		}

		#endregion

		#region Actions

		public void SaveAll()
		{
			_documentManager.SaveAll();
		}

		public void Run()
		{
			_documentManager.SaveAll();
			_ensembleRunner.Run(_currentSelectedPatchFileName, null);
		}

		public void Stop()
		{
			_ensembleRunner.Stop();
		}

		public void GotoLive()
		{
			SendMessage(new ShowViewRequest(typeof(LiveView)));
		}

		public void GotoLog()
		{
			SendMessage(new ShowViewRequest(typeof(LogViewModel)));
		}

		public void OpenSession()
		{
			// ShowDialog returns bool?, and only an explicit false, the cancel case, returns
			// early.
			if (_openSessionDialog.ShowDialog() == false)
				return;
			
			// The whole session file is read as text and handed over for restoring and running.
			_persistenceManager.RestoreAndRunEnsemble(File.ReadAllText(_openSessionDialog.FileName));
		}

		public void SaveSession()
		{
			// Repeats the CanStop check and shows the user a message instead of writing a file
			// when no patch is running.
			if (_runtimeScope.Current.PatchManager.RootPatch == Patch.Empty)
			{
				_dialogManager.CreateMessageDialog(
					"Saving of sessions if only possible for a running patch.",
					"Cannot save session",
					DialogMode.Ok).Show();
				return;
			}

			if (_saveSessionDialog.ShowDialog() == false)
				return;

			if (string.IsNullOrWhiteSpace(_saveSessionDialog.FileName))
				return;

			// WriteAllText overwrites any existing file with the current state.
			var state = _persistenceManager.PersistCurrentStateToJson();
			File.WriteAllText(_saveSessionDialog.FileName, state);
		}

		#endregion

		#region Private Methods

		private void ShowDocument(string fileName)
		{
			// A null document means the manager could not supply one, and a message dialog is
			// shown instead.
			var document = _documentManager.TryGetDocumentFor(fileName);
			if (document != null)
			{
				ShowDocument(document);
				InvokePropertiesChanged();
			}
			else
			{
				_dialogManager.CreateMessageDialog("Could not open patch.",DialogMode.Ok).Show();
			}
		}

		private void DocumentDiscarded(string fileName)
		{
			// If the discarded file is the one open in the editor, it is reopened by name, which
			// builds a fresh editor from the document the manager now returns.
			if (CachedDocumentView.EnsembleEditorViewModel != null && CachedDocumentView.EnsembleEditorViewModel.Document.FileName == fileName)
			{
				ShowDocument(CachedDocumentView.EnsembleEditorViewModel.Document.FileName);
			}
			InvokePropertiesChanged();
		}

		private void ShowDocument(DocumentModel ensemble)
		{
			// A null document clears the editor host.
			var viewModel = ensemble == null ? null : _ensembleEditorFactory.Invoke(ensemble);
			_cachedDocumentEditorHost.EnsembleEditorViewModel = viewModel;

			OnPropertyChanged("CanGotoCode");
		}

		/// <summary>
		/// Bound controls only see new Can* values when these notifications are raised.
		/// </summary>
		private void InvokePropertiesChanged()
		{
			OnPropertyChanged("CanSaveAll");
			OnPropertyChanged("CanRun");
			OnPropertyChanged("CanStop");
			OnPropertyChanged("CanSaveSession");
			OnPropertyChanged("CanGotoLive");
			OnPropertyChanged("CanNew");
			OnPropertyChanged("CanSave");
			OnPropertyChanged("CanSaveAs");
		}

		#endregion
	}
}
