/*
 * Message carrying the file name of an ensemble to locate.
 */
namespace Rendaro.Frontend.Messages
{
    public class LocateEnsembleRequest
    {
        public LocateEnsembleRequest(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
