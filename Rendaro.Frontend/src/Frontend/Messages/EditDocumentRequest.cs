/*
 * Message carrying the file path of a document to open for editing.
 */
namespace Rendaro.Frontend.Messages
{
    public class EditDocumentRequest
    {
        public EditDocumentRequest(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
