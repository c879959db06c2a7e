/*
 * Tracks which document models hold unsaved edits and writes them back through the ensemble
 * serializer. Edited models register themselves via MarkDirty, and Save, SaveAll and Discard take
 * them off the dirty list again. Lookups prefer an unsaved in-memory model over the stored
 * ensemble. Every change to the dirty list raises DirtyDocumentsChanged, so listeners can refresh.
 */
namespace Rendaro.Frontend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class DocumentManager : IDocumentManager
    {
        private readonly IEnsembleQueryService _ensembleQueryService;
        private readonly Func<DocumentModelParams, DocumentModel> _modelFactory;
        private readonly EnsembleSerializer _ensembleSerializer;
        private readonly List<DocumentModel> _dirtyDocuments = new List<DocumentModel>();

        public IEnumerable<DocumentModel> DirtyDocuments
        {
            get
            {
                // Returns a copy, so callers may keep enumerating while saving or discarding
                // removes entries from the underlying list.
                return _dirtyDocuments.ToList();
            }
        }

        /// <summary>
        /// Both events start with an empty handler, so they can be raised even when nobody has
        /// subscribed.
        /// </summary>
        public event Action DirtyDocumentsChanged = () => { };
        public event Action<string> DocumentDiscarded = s => { };

        /// <summary>
        /// Returns the dirty model for the path if there is one, so unsaved edits are not lost.
        /// Otherwise it builds a new model from the stored ensemble on each call. Returns null when
        /// neither exists. The path comparison here ignores case.
        /// </summary>
        public DocumentModel TryGetDocumentFor(string path)
        {
            var unsavedDocument = _dirtyDocuments.FirstOrDefault(it => it.FileName.Equals(path, StringComparison.InvariantCultureIgnoreCase));
            if (unsavedDocument != null)
            {
                return unsavedDocument;
            }

            var ensemble = _ensembleQueryService.TryGetByFileName(path);
            if (ensemble != null)
            {
                return _modelFactory(new DocumentModelParams(path, ensemble.PatchCode, ensemble.UiCode));
            }

            return null;
        }

        public void SaveAll()
        {
            // Iterates a copy because DoSaveDocument removes each entry from _dirtyDocuments.
            foreach (var dirtyDocument in DirtyDocuments.ToList())
            {
                DoSaveDocument(dirtyDocument);
            }

            // Raised once after the whole batch, even when nothing was dirty.
            this.DirtyDocumentsChanged();
        }

        public void Save(DocumentModel document)
        {
            DoSaveDocument(document);
            this.DirtyDocumentsChanged();
        }

        public void Discard(DocumentModel document)
        {
            // The events fire even if the document was not in the dirty list.
            _dirtyDocuments.Remove(document);
            this.DirtyDocumentsChanged();
            DocumentDiscarded(document.FileName);
        }

        public void MarkDirty(DocumentModel model)
        {
            // Adding the same instance twice is a no-op. A different instance with the same file
            // name (compared case-sensitively) throws instead, so each file keeps a single dirty
            // model.
            if (!_dirtyDocuments.Contains(model))
            {
                if (_dirtyDocuments.Any(it => it.FileName == model.FileName))
                {
                    throw new Exception("Inconsisten document models.");
                }

                _dirtyDocuments.Add(model);
                this.DirtyDocumentsChanged();
            }
        }

        private void DoSaveDocument(DocumentModel dirtyDocument)
        {
            _ensembleSerializer.Save(new Ensemble(dirtyDocument.FileName, dirtyDocument.PatchCode, dirtyDocument.UiCode));
            // A document is removed only after Save returns. If serialization throws, it stays
            // dirty.
            _dirtyDocuments.Remove(dirtyDocument);
        }
    }
}
