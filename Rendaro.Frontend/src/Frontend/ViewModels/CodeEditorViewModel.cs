/*
 * Acts as the view model for the code editing screen. It tracks the patch selected in the browser,
 * opens documents into one cached editor host, and runs, stops, saves or restores the ensemble as
 * session files. Incoming messages for run or edit requests, selection changes and running or
 * stopped state update this state, then call InvokePropertiesChanged. The same call runs whenever
 * a browser property or the dirty-document set changes, so bound commands re-query their
 * availability. A document opens through three steps: lookup by the document manager, the editor
 * factory, then the cached host.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Rendaro.Frontend.EnsembleBrowserNew.ViewModels;
using Rendaro.Frontend.Messages;
using Rendaro.OnlineDebugging.ViewModels;
using Rendaro.Frontend.Views;
using Rendaro.HostObjects;
using Rendaro.Messages;
using Rendaro.Persistence;
using Microsoft.Win32;
using Mvvm;
using Utils.DialogManagement;
using Utils.Messaging;

namespace Rendaro.Frontend.ViewModels
{
	class CodeEditorViewModel : ViewModelBase
	{
		readonly IDocumentManager _documentManager;
		readonly Func<DocumentModel, EnsembleEditorViewModel> _ensembleEditorFactory;
		readonly RuntimeScope _runtimeScope;
		readonly IEnsembleRunner _ensembleRunner;
		readonly PersistenceManager _persistenceManager;
		readonly OpenFileDialog _openSessionDialog;
		readonly SaveFileDialog _saveSessionDialog;
		readonly IDialogManager _dialogManager;
		readonly CachedDocumentEditorHost _cachedDocumentEditorHost;
		/// <summary>
		/// Set only by BrowserSelectionChangedMessage; CanRun and Run both depend on it, so nothing
		/// can run until a selection message has arrived.
		/// </summary>
		string _currentSelectedPatchFileName;

		public CodeEditorViewModel(
			IDocumentManager documentManager,
			BrowserViewModel ensembleBrowser, 
			DebugEditorViewModel debugEditor,
			ModifiedDocumentsViewModel modifiedDocuments,
			MenuItemRegistrar menuItemRegistrar,
			Env env)
		{
			_documentManager = documentManager;
			this.EnsembleBrowser = ensembleBrowser;
			this.DebugEditor = debugEditor;
			this.ModifiedDocuments = modifiedDocuments;
			// Any browser property change re-raises every command flag, not just the related ones.
			this.EnsembleBrowser.PropertyChanged += (s, e) => InvokePropertiesChanged();
			_documentManager.DirtyDocumentsChanged += InvokePropertiesChanged;
			// Each registrar entry is a factory that is invoked once here, so the menu elements
			// are created per view model instance.
			MenuItems = menuItemRegistrar.MenuItems.Select(it => new ElementWrapper<UIElement>(it())).ToList();
			
			_openSessionDialog = new OpenFileDialog { InitialDirectory = env.PatchPath, Multiselect = false, DefaultExt = ".session", Filter = "Rendaro Sessions (.session)|*.session" };
			_saveSessionDialog = new SaveFileDialog { InitialDirectory = env.PatchPath, DefaultExt = ".session", Filter = "Rendaro Sessions (.session)|*.session" };
		}

		private void Ctor()
		{
			// Subscribed after substitution has made the editor host, so its cache forgets a
			// discarded view before the document is shown again.
			_documentManager.DocumentDiscarded += DocumentDiscarded;
		}

		public event MessageEventHandler SendMessage;

		public void HandleMessage(RunEnsembleRequest message)
		{
			// A run request with no selected patch is dropped silently rather than reported.
			if (CanRun)
				Run();
		}

		public void HandleMessage(EditDocumentRequest message)
		{
			ShowDocument(message.FileName);
		}
		public void HandleMessage(EnsembleBrowserNew.BrowserSelectionChangedMessage message)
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

		public BrowserViewModel EnsembleBrowser { get; private set; }
		public CachedDocumentEditorHost CachedDocumentView { get { return _cachedDocumentEditorHost; } }
		public DebugEditorViewModel DebugEditor { get; private set; }
		public ModifiedDocumentsViewModel ModifiedDocuments { get; private set; }
		public Visibility EnsembleEditorVisibility { get; private set; }
		public Visibility LiveEditorVisibility { get; private set; }
		public Visibility LogVisibility { get; private set; }
		public bool IsInCodeMode { get { return EnsembleEditorVisibility == Visibility.Visible; } }
		public bool IsInLiveMode { get { return LiveEditorVisibility == Visibility.Visible; } }
		public bool IsInDebugMode { get { return LogVisibility == Visibility.Visible; } }
		public IEnumerable<object> MenuItems { get; private set; }

		public bool CanSaveAll { get { return _documentManager.DirtyDocuments.Any(); } }
		public bool CanRun { get { return !string.IsNullOrWhiteSpace(_currentSelectedPatchFileName); } }
		/// <summary>
		/// An ensemble counts as running when the current root patch is anything other than
		/// Patch.Empty; CanGotoLive and CanSaveSession reuse this test.
		/// </summary>
		public bool CanStop { get { return _runtimeScope.Current.PatchManager.RootPatch != Patch.Empty; } }
		public bool CanGotoLive { get { return CanStop; } }
		public bool CanSaveSession { get { return CanStop; } }
		public string RendaroReleaseInfo { get { return "RENDARO (C) Alex Carter, Build " + GetType().Assembly.GetName().Version + ", " + File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location); } }

		public void SaveAll()
		{
			_documentManager.SaveAll();
		}
		public void Run()
		{
			// Every dirty document is saved first, so pending edits are persisted before the
			// runner is given the file name.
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
			// Only an explicit false result from the dialog stops here. The chosen file's entire
			// text is then passed as the session to restore and run.
			if (_openSessionDialog.ShowDialog() == false)
				return;

			_persistenceManager.RestoreAndRunEnsemble(File.ReadAllText(_openSessionDialog.FileName));
		}
		public void SaveSession()
		{
			// Repeats the CanSaveSession test, so a call that bypasses the binding still gets a
			// message instead of persisting an empty state.
			if (_runtimeScope.Current.PatchManager.RootPatch == Patch.Empty)
			{
				_dialogManager.CreateMessageDialog("Saving of sessions if only possible for a running patch.", "Cannot save session", DialogMode.Ok).Show();
				return;
			}

			if (_saveSessionDialog.ShowDialog() == false)
				return;

			// Guards against the dialog returning success with a blank name before anything is
			// serialized.
			if (string.IsNullOrWhiteSpace(_saveSessionDialog.FileName))
				return;

			string json = _persistenceManager.PersistCurrentStateToJson();
			// WriteAllText replaces any existing file at that path.
			File.WriteAllText(_saveSessionDialog.FileName, json);
		}

		private void ShowDocument(string fileName)
		{
			// A null lookup result is the only failure signal; it becomes a generic dialog instead
			// of an exception.
			var document = _documentManager.TryGetDocumentFor(fileName);
			if (document != null)
			{
				ShowDocument(document);
				InvokePropertiesChanged();
			}
			else
			{
				_dialogManager.CreateMessageDialog("Could not open patch.", DialogMode.Ok).Show();
			}
		}
		/// <summary>
		/// If the discarded file is the one being edited, the file is looked up again and a fresh
		/// editor replaces the stale one. When the lookup now fails, the "Could not open patch."
		/// dialog appears.
		/// </summary>
		private void DocumentDiscarded(string fileName)
		{
			if (_cachedDocumentEditorHost.EnsembleEditorViewModel != null && _cachedDocumentEditorHost.EnsembleEditorViewModel.Document.FileName == fileName)
				ShowDocument(_cachedDocumentEditorHost.EnsembleEditorViewModel.Document.FileName);

			InvokePropertiesChanged();
		}

		private void ShowDocument(DocumentModel ensemble)
		{
			// A null document yields a null editor, which clears the host.
			var editor = ensemble == null ? null : _ensembleEditorFactory(ensemble);
			_cachedDocumentEditorHost.EnsembleEditorViewModel = editor;
			OnPropertyChanged("CanGotoCode");
		}
		/// <summary>
		/// Raises every command-availability name together, because their getters read shared state
		/// such as the selection, the dirty set and the root patch.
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
	}
}
