/*
 * Requests images of objects by raising GenerateImage with the size, format, file path and
 * rotation step; it does no rendering itself, and nothing happens without a subscriber. It
 * registers with EventDistributor when constructed, unregisters in its finalizer, and takes
 * scenery changes to keep currentScenery. The path is OutputFolder, a backslash and a name chosen
 * by ImageName. For the file-name option, a three-digit object index is added when the scenery
 * holds several objects. Perform runs as a batch step, while GenerateImageActiveObject and
 * GenerateImagesScenery work on currentScenery.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace EvviRex.ObjectEditor
{
    [System.Serializable]
    public class GenerateObjectImage : BatchOperator, ReceiveSceneryChanged, TransmitGenerateImage
    {
        public enum ImageNameClass
        {
            FSXGUID,
            FS2004GUID,
            ObjectName,
            Filename,
            FSXGUID_ObjectName,
            FSXGUID_thumb,
        }

        /// <summary>
        /// The attribute applies to the event's backing field, so subscribers are left out of
        /// serialization.
        /// </summary>
        [field: System.NonSerialized]
        public event GenerateImage GenerateImage;

        private void RaiseGenerateImage(ObjectModel obj, string filepath, double rotateStep)
        {
            if (GenerateImage != null)
            {
                GenerateImage(obj, Width, Height, filepath, Format, rotateStep);
            }
        }

        [Description("The width of the image to create")]
        public int Width { get; set; }

        [Description("The height of the image to create")]
        public int Height { get; set; }

        [Description("The format to save the image in")]
        public TextureFormatWrite Format { get; set; }

        [Description("Determines what is used to name the image.")]
        public ImageNameClass ImageName { get; set; }

        [Description("Folder to export the images to")]
        [Browsable(true)]
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string OutputFolder { get; set; }

        /// <summary>
        /// Passed unchanged as the rotation step of the event.
        /// </summary>
        [Description("If value other than zero, multiple images will be generated each rotated by the angle provided here.")]
        public double OffsetAngle { get; set; }

        public GenerateObjectImage()
        {
            Width = 256;
            Height = 256;
            ImageName = ImageNameClass.FSXGUID;
            Format = TextureFormatWrite.TGAUncompressed;
            Register();
        }

        /// <summary>
        /// Not serialized, so on a restored instance these stay null until they are set again.
        /// </summary>
        [System.NonSerialized]
        private Scenery currentScenery;

        /// <summary>
        /// Set only while Perform runs, so naming uses the scenery being processed rather than the
        /// tracked one.
        /// </summary>
        [System.NonSerialized]
        private Scenery indexScenery;

        /// <summary>
        /// Gives a scenery to work with before any OnSceneryChanged call.
        /// </summary>
        public GenerateObjectImage(Scenery scen) : this()
        {
            currentScenery = scen;
        }

        ~GenerateObjectImage()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public override string ToString()
        {
            return "Generate object image";
        }

        public void Register()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        public void OnSceneryChanged(SceneryChangeLevel level, Scenery scen)
        {
            currentScenery = scen;
        }

        private void GenerateImageFile(ObjectModel obj, bool scenery)
        {
            string filepath = OutputFolder + "\\";
            if (ImageName == ImageNameClass.FSXGUID)
            {
                // Doubled braces are literal, so a GUID text G becomes {G}.
                filepath += string.Format("{{{0}}}", obj.GUID);
            }
            else if (ImageName == ImageNameClass.FS2004GUID)
            {
                filepath += FSUtils.GUIDConverter.FSXtoFS2004(obj.GUID);
            }
            else if (ImageName == ImageNameClass.ObjectName)
            {
                filepath += obj.Name;
            }
            else if (ImageName == ImageNameClass.FSXGUID_ObjectName)
            {
                filepath += string.Format("{{{0}}}_{1}", obj.GUID, obj.Name);
            }
            else if (ImageName == ImageNameClass.FSXGUID_thumb)
            {
                filepath += string.Format("{{{0}}}.thumb", obj.GUID);
            }
            else
            {
                // Covers Filename and any other value not matched above.
                filepath += System.IO.Path.GetFileNameWithoutExtension(obj.FilePath);
                // The index is the object's position in the list, padded to three digits, so the
                // third object gives _002.
                if (scenery)
                {
                    // Uses the scen passed to Perform when called from there, otherwise
                    // currentScenery, which comes from the constructor or OnSceneryChanged.
                    filepath += "_" + (indexScenery ?? currentScenery).ObjectModelList.IndexOf(obj).ToString("000");
                }
            }

            RaiseGenerateImage(obj, filepath, OffsetAngle);
        }

        // invocation methods

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            indexScenery = scen;
            try
            {
                // A scenery with a single object gets no index suffix.
                if (scen.ObjectModelList.Count > 1)
                {
                    GenerateImageFile(obj, true);
                }
                else
                {
                    GenerateImageFile(obj, false);
                }
            }
            finally
            {
                // Cleared even if a handler throws, so later calls go back to currentScenery.
                indexScenery = null;
            }
        }

        public void GenerateImageActiveObject()
        {
            GenerateImageFile(currentScenery.ActiveObjectModel, false);
        }

        public void GenerateImagesScenery()
        {
            // Decided once for the whole list, using the same rule as Perform.
            bool multipleObjects = currentScenery.ObjectModelList.Count > 1;
            foreach (ObjectModel obj in currentScenery.ObjectModelList)
            {
                GenerateImageFile(obj, multipleObjects);
            }
        }
    }
}
