/*
 * Holds the patch and UI source text of one file being edited. Changing either text reports the
 * model to the document manager as dirty. DocumentModelParams carries the initial file name and
 * texts into the constructor.
 */
namespace Rendaro.Frontend
{
    public class DocumentModel
    {
        private readonly DocumentManager _documentManager;
        private string _patchCode;
        private string _uiCode;

        public DocumentModel(DocumentModelParams documentModelParams)
        {
            // The constructor fills the backing fields directly rather than calling the setters,
            // so a freshly loaded model is not marked dirty.
            this._patchCode = documentModelParams.PatchCode;
            this._uiCode = documentModelParams.UiCode;
            this.FileName = documentModelParams.FileName;
        }

        public string FileName { get; private set; }

        public string PatchCode
        {
            get
            {
                return _patchCode;
            }
            set
            {
                _patchCode = value;
                // The manager is notified after the field is updated, so a save triggered from
                // there sees the new text.
                _documentManager.MarkDirty(this);
            }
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
                _documentManager.MarkDirty(this);
            }
        }

        public override string ToString()
        {
            // Lists and other displays of this model show just its file name.
            return this.FileName;
        }
    }

    public class DocumentModelParams
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create parameter sets.
        /// </summary>
        internal DocumentModelParams(
            string fileName,
            string patchCode,
            string uiCode)
        {
            this.FileName = fileName;
            this.PatchCode = patchCode;
            this.UiCode = uiCode;
        }

        public string FileName { get; private set; }

        public string PatchCode { get; private set; }

        public string UiCode { get; private set; }
    }
}
