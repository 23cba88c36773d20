/*
 * Builds an output path for a model's image and raises GenerateImage so a subscriber renders it
 * with the configured size, format and OffsetAngle. The path is OutputFolder, an optional
 * subfolder named after the model's file, and a name chosen by ImageName. It runs as a batch step
 * through Perform, or on the scenery last received through OnSceneryChanged via
 * GenerateImageActiveObject and GenerateImagesScenery. Instances register with EventDistributor
 * when constructed and unregister in the finalizer.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Processor
{
    public class GenerateObjectImage : BatchOperator, IReceiveSceneryChanged, ITransmitGenerateImage
    {
        /// <summary>
        /// Last scenery received from OnSceneryChanged or the constructor; the two public Generate
        /// methods dereference it without a null check.
        /// </summary>
        private Scenery? currentScenery;

        [Description("The width of the image to create")]
        public int Width { get; set; }

        [Description("The height of the image to create")]
        public int Height { get; set; }

        [Description("The format to save the image in")]
        public TextureFormatWrite Format { get; set; }

        [Description("Determines what is used to name the image.")]
        public ImageNameClass ImageName { get; set; }

        [Description("When set to true the image is put in a subfolder with the filename of the scenery.")]
        public bool FilenameSubFolder { get; set; }

        [Description("Folder to export the images to")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string OutputFolder { get; set; }

        [Description("If value other than zero, multiple images will be generated each rotated by the angle provided here.")]
        public double OffsetAngle { set; get; }

        public event GenerateImage? GenerateImage;

        private void RaiseGenerateImage(ObjectModel obj, string filepath, double rotateStep)
        {
            GenerateImage?.Invoke(obj, Width, Height, filepath, Format, rotateStep);
        }

        public GenerateObjectImage() : base("Generate object image", false)
        {
            Width = 256;
            Height = 256;
            ImageName = ImageNameClass.FSXGUID;
            Format = TextureFormatWrite.JPG;
            EventDistributor.Instance.RegisterComponent(this);
        }

        public GenerateObjectImage(Scenery scen) : this()
        {
            currentScenery = scen;
        }

        ~GenerateObjectImage()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public void OnSceneryChanged(SceneryChangeLevel level, object? scenery)
        {
            // An argument that is not a Scenery sets the field to null.
            currentScenery = scenery as Scenery;
        }

        private void GenerateImageFile(ObjectModel obj, bool scenery, Scenery? indexScenery = null)
        {
            string filepath = OutputFolder + Path.DirectorySeparatorChar;
            if (FilenameSubFolder)
            {
                // GetFileName keeps the extension, so a model at models/house.mdl goes into a
                // subfolder named house.mdl.
                filepath += Path.GetFileName(obj.FilePath) + Path.DirectorySeparatorChar;
            }

            if (ImageName == ImageNameClass.FSXGUID)
            {
                // The tripled braces emit literal braces around the GUID text, giving a name of
                // the form {guid}.
                filepath += $"{{{obj.Guid}}}";
            }
            else if (ImageName == ImageNameClass.FS2004GUID)
            {
                filepath += EvviRex.Utils.FS.GuidConverter.FSXtoFS2004(obj.Guid);
            }
            else if (ImageName == ImageNameClass.ObjectName)
            {
                filepath += obj.Name;
            }
            else if (ImageName == ImageNameClass.FSXGUID_ObjectName)
            {
                filepath += $"{{{obj.Guid}}}_{obj.Name}";
            }
            else if (ImageName == ImageNameClass.FSXGUID_thumb)
            {
                filepath += $"{{{obj.Guid}}}.thumb";
            }
            else
            {
                // Enum values not matched above fall through to this branch, which names the image
                // after the model file without its extension.
                filepath += Path.GetFileNameWithoutExtension(obj.FilePath);
                // A model missing from the list gets IndexOf -1, which formats as "-001" and gives
                // the suffix "_-001".
                if (scenery)
                {
                    // Uses the scenery passed to Perform, otherwise currentScenery. The index is
                    // zero-padded to three digits, so the model at index 7 gets the suffix "_007".
                    filepath += "_" + (indexScenery ?? currentScenery)!.ObjectModelList.IndexOf(obj).ToString("000");
                }
            }

            // The path carries no extension; Format travels with the event separately.
            RaiseGenerateImage(obj, filepath, OffsetAngle);
        }

        public override void Perform(ObjectModel objectModel, Scenery? scenery)
        {
            // With a null scenery the lifted comparison is false, so no scenery or a single model
            // gets no index suffix, while a scenery with two or more models does.
            GenerateImageFile(objectModel, scenery?.ObjectModelList.Count > 1, scenery);
        }

        public void GenerateImageActiveObject()
        {
            // Passing false means the active model's name never gets an index suffix.
            GenerateImageFile(currentScenery!.ActiveObjectModel, false);
        }

        public void GenerateImagesScenery()
        {
            // The suffix decision is made once for the whole loop; each index then comes from
            // currentScenery because no scenery is passed.
            bool scenery = currentScenery!.ObjectModelList.Count > 1;
            foreach (var obj in currentScenery.ObjectModelList)
            {
                GenerateImageFile(obj, scenery);
            }
        }
    }
}
