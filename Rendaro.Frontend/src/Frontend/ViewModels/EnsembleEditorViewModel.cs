/*
 * Wraps one document for editing in two panes, patch code and UI code, with exactly one pane
 * visible at a time. Each code setter writes through to the document as well as the local copy.
 * The view model starts in source mode.
 */
using System.IO;
using System.Windows;
using Rendaro.Frontend.Messages;
using Mvvm;
using Utils.Messaging;

namespace Rendaro.Frontend.ViewModels
{
	class EnsembleEditorViewModel : ViewModelBase
	{
		/// <summary>
		/// Copied from the document at construction; after that only the setters change them,
		/// always together with the document.
		/// </summary>
		string _sourceCode;
		string _uiCode;

		public EnsembleEditorViewModel(DocumentModel document)
		{
			Document = document;
			_sourceCode = Document.PatchCode;
			_uiCode = Document.UiCode;
			// Called here so both visibility properties hold defined values before the first
			// binding reads them.
			ShowSourceCode();
		}

		public event MessageEventHandler SendMessage;

		public DocumentModel Document { get; private set; }
		public string CodeHeader { get { return Path.GetFileNameWithoutExtension(Document.FileName); } }
		public string SourceCode
		{
			get
			{
				return _sourceCode;
			}
			set
			{
				_sourceCode = value;
				// Writes straight through to the document, so edits reach it immediately and not
				// on save.
				Document.PatchCode = value;
				OnPropertyChanged("SourceCode");
			}
		}
		public Visibility SourceCodeVisibility { get; private set; }
		public bool IsInSourceMode { get { return SourceCodeVisibility == Visibility.Visible; } }

		public void ShowSourceCode()
		{
			SourceCodeVisibility = Visibility.Visible;
			UiCodeVisibility = Visibility.Collapsed;
			OnModeChanged();
		}

		public string UiCode
		{
			get
			{
				return _uiCode;
			}
			set
			{
				_uiCode = value;
				Document.UiCode = value;
				OnPropertyChanged("UiCode");
			}
		}
		public Visibility UiCodeVisibility { get; private set; }
		public bool IsInUiMode { get { return UiCodeVisibility == Visibility.Visible; } }
		public void ShowUiCode()
		{
			SourceCodeVisibility = Visibility.Collapsed;
			UiCodeVisibility = Visibility.Visible;
			OnModeChanged();
		}

		public void LocateInPatchBrowser()
		{
			SendMessage(new LocateEnsembleRequest(Document.FileName));
		}

		/// <summary>
		/// The Is* flags are computed from the visibilities, so their names must be raised as well,
		/// or mode-dependent bindings would go stale.
		/// </summary>
		private void OnModeChanged()
		{
			OnPropertyChanged("SourceCodeVisibility");
			OnPropertyChanged("UiCodeVisibility");
			OnPropertyChanged("IsInSourceMode");
			OnPropertyChanged("IsInUiMode");
		}
	}
}
