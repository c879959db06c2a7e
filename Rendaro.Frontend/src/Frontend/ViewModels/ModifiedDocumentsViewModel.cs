/*
 * Mirrors the document manager's dirty set as an observable list, rebuilt in full whenever
 * DirtyDocumentsChanged fires. Each entry receives a callback that closes the popup. The entry
 * count is published separately.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mvvm;

namespace Rendaro.Frontend.ViewModels
{
	public class ModifiedDocumentsViewModel : ViewModelBase
	{
		readonly IDocumentManager _documentManager;
		readonly Func<DocumentModel, Action, ModifiedDocumentViewModel> _documentViewModelFactory;
		readonly ObservableCollection<ModifiedDocumentViewModel> _modifiedDocuments = new ObservableCollection<ModifiedDocumentViewModel>();
		bool _isPopupOpen;

		private void Ctor()
		{
			_documentManager.DirtyDocumentsChanged += UpdateDocuments;
		}

		/// <summary>
		/// Stays 0 until the first dirty-set change, since only UpdateDocuments assigns it.
		/// </summary>
		public int NumberOfModifiedDocuments { get; private set; }
		public IEnumerable<ModifiedDocumentViewModel> ModifiedDocuments { get { return _modifiedDocuments; } }
		public bool IsPopupOpen {
			get
			{
				return _isPopupOpen;
			}
			set
			{ 
				_isPopupOpen = value;
				OnPropertyChanged("IsPopupOpen");
			}
		}

		public void ShowDocuments()
		{
			IsPopupOpen = true;
		}

		private void UpdateDocuments()
		{
			// A full clear and rebuild creates new entry view models each time, so no per-entry
			// state survives a change.
			_modifiedDocuments.Clear();
			foreach (var document in _documentManager.DirtyDocuments)
				_modifiedDocuments.Add(_documentViewModelFactory(document, () => IsPopupOpen = false));
			NumberOfModifiedDocuments = _modifiedDocuments.Count;
			OnPropertyChanged("NumberOfModifiedDocuments");
		}
	}
}
