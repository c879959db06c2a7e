/*
 * Holds one ensemble: the path it is saved under and its patch code and UI code text, all set only
 * by the constructor.
 */
namespace Rendaro
{
    public class Ensemble
    {
        public Ensemble(string fileName, string patchCode, string uiCode)
        {
            FileName = fileName;
            PatchCode = patchCode;
            UiCode = uiCode;
        }


        public string FileName { get; private set; }
        public string PatchCode { get; private set; }
        public string UiCode { get; private set; }
        
  
    }
}
