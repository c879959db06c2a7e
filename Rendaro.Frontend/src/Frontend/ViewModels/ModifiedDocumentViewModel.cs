/*
 * Represents one entry in the list of unsaved documents, shown by file name without extension.
 * Opening sends an edit request for the file and then runs the selection callback. Closing asks
 * whether to save and then either saves or discards.
 */
using System;
using System.IO;
using Rendaro.Frontend.Messages;
using Mvvm;
using Utils.DialogManagement;
using Utils.Messaging;

namespace Rendaro.Frontend.ViewModels
{
	public class ModifiedDocumentViewModel : ViewModelBase
	{
		readonly IDocumentManager _documentManager;
		readonly IDialogManager _dialogManager;
		readonly DocumentModel _documentModel;
		/// <summary>
		/// Supplied by ModifiedDocumentsViewModel, where it closes the popup.
		/// </summary>
		readonly Action _selectedHandler;

		public ModifiedDocumentViewModel(DocumentModel documentModel, Action selectedHandler)
		{
			_documentModel = documentModel;
			_selectedHandler = selectedHandler;
			Name = Path.GetFileNameWithoutExtension(documentModel.FileName);
		}

		public event MessageEventHandler SendMessage;

		public string Name { get; private set; }

		public void ShowDocument()
		{
			SendMessage(new EditDocumentRequest(_documentModel.FileName));
			_selectedHandler();
		}

		public void CloseDocument()
		{
			var dialog = _dialogManager.CreateMessageDialog("Save the changes ?", "Close Patch", DialogMode.YesNoCancel);
			// Cancel gets no handler, so choosing it leaves the document dirty and the popup open.
			dialog.Yes = () => { _documentManager.Save(_documentModel); _selectedHandler(); };
			dialog.No = () => { _documentManager.Discard(_documentModel); _selectedHandler(); };
			dialog.Show();
		}
	}
}
