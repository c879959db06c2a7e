namespace Rendaro.Audio
{
    /// <summary>
    /// A sample file as the sample picker lists it.
    /// </summary>
    public class SampleViewModel
    {
        public SampleViewModel(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(FileName); }
        }
    }
}
