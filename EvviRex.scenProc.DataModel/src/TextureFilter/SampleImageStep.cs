using EvviRex.Utils;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Base of steps that use sample images. Only the file names are stored; the files live in the
    /// BackProjectSamples subfolder of the chain's temp folder, which the chain archives on save.
    /// </summary>
    public abstract class SampleImageStep : Step
    {
        private string _textureFolder = "textureFilter";

        public List<string> SampleImages { get; set; }

        protected SampleImageStep(int numInput, int numOutput) : base(numInput, numOutput)
        {
            SampleImages = new List<string>();
        }

        public void SetTextureFolder(string folderName)
        {
            _textureFolder = folderName;
        }

        private string GetSamplePath(string name)
        {
            return Path.Combine(TempFolder.TempFolderPath(_textureFolder), "BackProjectSamples", name);
        }

        /// <summary>
        /// Copies the image into the sample folder, overwriting a sample of the same name.
        /// </summary>
        public void AddSampleImage(string path)
        {
            string name = Path.GetFileName(path);
            SampleImages.Add(name);
            File.Copy(path, GetSamplePath(name), true);
        }

        public void RemoveSampleImage(int index)
        {
            File.Delete(GetSamplePath(SampleImages[index]));
            SampleImages.RemoveAt(index);
        }

        public void RemoveAllSampleImages()
        {
            for (int i = SampleImages.Count - 1; i >= 0; i--)
            {
                RemoveSampleImage(i);
            }
        }

        public IList<string> GetSampleImages()
        {
            return SampleImages.Select(GetSamplePath).ToList().AsReadOnly();
        }
    }
}
