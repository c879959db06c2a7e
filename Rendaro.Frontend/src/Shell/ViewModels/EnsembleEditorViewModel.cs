/*
 * Edits one document's patch code and UI code, showing one of the two at a time. Setting
 * SourceCode or UiCode writes straight through to the DocumentModel, and the constructor starts in
 * source mode.
 */
using System.IO;
using System.Windows;
using Rendaro.Frontend;
using Rendaro.Frontend.Messages;
using Rendaro.Persistence;
using Mvvm;
using Utils.Messaging;

namespace Rendaro.Shell.ViewModels
{
	class EnsembleEditorViewModel : ViewModelBase
	{
		private string _sourceCode;
		private string _uiCode;

		public EnsembleEditorViewModel(DocumentModel document)
		{
			Document = document;
			_sourceCode = Document.PatchCode;
			_uiCode = Document.UiCode;
			ShowSourceCode();
		}

		public event MessageEventHandler SendMessage;
		public DocumentModel Document { get; private set; }

		public string CodeHeader
		{
			get { return Path.GetFileNameWithoutExtension(Document.FileName); }
		}

		public string SourceCode
		{
			get { return _sourceCode; }
			set
			{
				_sourceCode = value;
				Document.PatchCode = value;
				OnPropertyChanged("SourceCode");
			}
		}

		public Visibility SourceCodeVisibility { get; private set; }

		public bool IsInSourceMode
		{
			get { return SourceCodeVisibility == Visibility.Visible; }
		}

		/// <summary>
		/// Source and UI modes exclude each other. Each Show method sets one visibility to Visible
		/// and the other to Collapsed.
		/// </summary>
		public void ShowSourceCode()
		{
			SourceCodeVisibility = Visibility.Visible;
			UiCodeVisibility = Visibility.Collapsed;
			OnModeChanged();
		}


		public string UiCode
		{
			get { return _uiCode; }
			set
			{
				_uiCode = value;
				Document.UiCode = value;
				OnPropertyChanged("UiCode");
			}
		}

		public Visibility UiCodeVisibility { get; private set; }

		public bool IsInUiMode
		{
			get { return UiCodeVisibility == Visibility.Visible; }
		}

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
		/// The Is*Mode flags are derived from the visibilities, so all four notifications are
		/// raised together.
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
