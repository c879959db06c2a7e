/*
 * Declares how to track unsaved documents, look one up by path, save or discard them, and signal
 * changes.
 */
using System;
using System.Collections.Generic;

namespace Rendaro.Frontend
{
	public interface IDocumentManager
	{
		event Action DirtyDocumentsChanged;
		event Action<string> DocumentDiscarded;
		IEnumerable<DocumentModel> DirtyDocuments { get; }
		DocumentModel TryGetDocumentFor(string path);
		void SaveAll();
		void Save(DocumentModel document);
		void Discard(DocumentModel document);
	}
}
