/*
 * Saves and loads ensembles as small XML documents with an Ensemble root that holds PatchCode and
 * UiCode elements. The file name is not stored in the XML; it is taken from the path passed in.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Rendaro;
using Utils;

namespace Rendaro
{
    public class EnsembleSerializer : IEnsembleQueryService
    {
        public void Save(Ensemble ensemble)
        {
            var ensembleDoc = new XDocument();
            ensembleDoc.Add(new XElement("Ensemble",
                                         new XElement("PatchCode", ensemble.PatchCode),
                                         new XElement("UiCode", ensemble.UiCode)));
            ensembleDoc.Save(ensemble.FileName);
        }

        public Ensemble TryGetByFileName(string fileName)
        {
            // Only a missing file yields null. A file that exists but is not valid XML still
            // throws.
            if (File.Exists(fileName) == false)
                return null;
            return GetByFileName(fileName);
        }

        public Ensemble GetByFileName(string fileName)
        {
            // DTDs are prohibited and no resolver is set, so a file with a document type
            // declaration fails to load.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XElement root;
            using (var reader = XmlReader.Create(fileName, readerSettings))
                root = XDocument.Load(reader).Root;
            var patchCode = root.GetElementValue("PatchCode");
            var uiCode = root.GetElementValue("UiCode");
            return new Ensemble(fileName, patchCode, uiCode);
        }

    }
}
