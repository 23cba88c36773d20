/*
 * Lays out an MSFS scenery package project on disk and can then compile it. The project has a
 * project XML, a package definitions XML, a ContentInfo thumbnail, and source folders holding glTF
 * models and scene XML. WriteFormat (reached through the base Write after its checks) and
 * WriteProject both count models and excludes in the scenery, then call EnsureSubFoldersExist
 * first, because it fills the folder fields that the later writing steps combine paths with. The
 * package format sets MsfsVersion, which picks the glTF variant and the package tool path. The
 * tool's standard output is streamed into log events while compiling.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvviRex.Object.Writer;

/// <summary>
/// Scenery package writer. Will create all subfolders, write the project file, writer definitioins and optionally compile the package
/// </summary>
public class SceneryPackageWriter : SceneryWriter, ITransmitGenerateImage
{
    /// <summary>
    /// Assigned by EnsureSubFoldersExist when hasModelLib is true; WriteFormat reads it under the
    /// same condition within the same call.
    /// </summary>
    private string _modelLibFolder = null;

    /// <summary>
    /// Assigned by EnsureSubFoldersExist when hasScene is true; read for the scene XML path under
    /// that same condition.
    /// </summary>
    private string _sceneFolder = null;

    /// <summary>
    /// Set on every EnsureSubFoldersExist call; WriteDefinitionsFile combines the definitions file
    /// path with it, so that call must come first.
    /// </summary>
    private string _packageDefinitionsFolder = null;

    /// <summary>
    /// Set on every EnsureSubFoldersExist call; both thumbnail paths are built from it.
    /// </summary>
    private string _contentInfoFolder = null;

    /// <inheritdoc/>
    public event GenerateImage GenerateImage;

    /// <summary>
    /// Name of the package
    /// </summary>
    public string PackageName { get; set; }

    /// <summary>
    /// MSFS Version
    /// </summary>
    public FsVersion MsfsVersion { get; set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    public SceneryPackageWriter()
      : base(["", ""], ["MSFS 2020 scenery package", "MSFS 2024 scenery package"], [ShortFormat.MSFS_2020_PACKAGE, ShortFormat.MSFS_2024_PACKAGE], [
                                          MultipleRepresentationSupport.None,
                                          MultipleRepresentationSupport.None])
    {
        // The base constructor registers this writer with the EventDistributor.
    }

    /// <summary>
    /// Process text output
    /// </summary>
    /// <param name="sendingProcess">Sending process, not used</param>
    /// <param name="outLine">New output line</param>
    private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
        // Data is null when the output stream closes, and empty lines are dropped as well, so
        // neither reaches the log.
        if (!string.IsNullOrEmpty(outLine.Data))
        {
            // Every tool line is logged at Information level under the sender "FSPackageTool"
            // rather than the class name, whatever its content.
            RaiseLogEvent(outLine.Data, EventLogLevel.Information, "FSPackageTool");
        }
    }

    /// <summary>
    /// Write a project file including subfolder structure. Can be called from other modules.
    /// </summary>
    /// <param name="filename">name of the project file</param>
    /// <param name="scenery">Scenery with all models and exclusions</param>
    /// <param name="hasExcludes">If true a scene folder is created even without exclusions in the scenery</param>
    public void WriteProject(string filename, Scenery scenery, bool hasExcludes)
    {
        // Folder and name come from the file path; for example "C:\pkg\My Scenery.xml" gives
        // folder "C:\pkg" and name "My Scenery". Spaces are kept here, while WriteFormat turns
        // them into hyphens.
        string projectfolder = Path.GetDirectoryName(filename);
        string packageName = Path.GetFileNameWithoutExtension(filename);
        // A PackageName set by the caller wins. It is taken from the file name only when empty,
        // and then stays on the instance for later calls.
        if (string.IsNullOrEmpty(PackageName))
        {
            PackageName = packageName;
        }

        int numberModels = scenery.ObjectModelList.Count;
        // Every scenery item beyond the object models counts as an exclude; for example, 7 items
        // with 5 models gives 2 excludes.
        int numberExcludes = scenery.NumberOfItems() - numberModels;
        bool hasModelLib = numberModels > 0;
        // The caller's flag forces a scene folder and scene asset group even when the count of
        // excludes is 0.
        bool hasScene = numberExcludes > 0 | hasExcludes;

        // Must run before the writes below, since it sets the folder fields they use.
        EnsureSubFoldersExist(projectfolder, hasModelLib, hasScene);

        // The returned project path is not used here, because this path never compiles.
        WriteProjectFile(projectfolder);
        WriteDefinitionsFile(hasModelLib, hasScene);
        WriteThumbnail(scenery);
    }

    /// <summary>
    /// Set the MSFS version based on the package format
    /// </summary>
    /// <param name="format">Package format</param>
    private void SetVersion(ShortFormat format)
    {
        // Every format other than MSFS_2020_PACKAGE maps to MSFS2024.
        if (format == ShortFormat.MSFS_2020_PACKAGE)
        {
            MsfsVersion = FsVersion.MSFS2020;
        }
        else
        {
            MsfsVersion = FsVersion.MSFS2024;
        }
    }

    /// <inheritdoc/>
    protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
    {
        // So far 2020 and 2024 projects have exactly the same content
        SetVersion(format);

        string projectfolder = Path.GetDirectoryName(filename);
        string packageName = Path.GetFileNameWithoutExtension(filename);

        // The hyphenated name names the scene XML file, for example "My Scenery" gives
        // "My-Scenery_scene.xml". It also becomes PackageName when none is set.
        packageName = packageName.Replace(" ", "-");

        if (string.IsNullOrEmpty(PackageName))
        {
            PackageName = packageName;
        }

        // Same counting as WriteProject, but without a caller flag: the scene folder and scene XML
        // appear only when there is at least one exclude.
        int numberModels = scenery.ObjectModelList.Count;
        int numberExcludes = scenery.NumberOfItems() - numberModels;
        bool hasModelLib = numberModels > 0;
        bool hasScene = numberExcludes > 0;

        // Write the project file and sub folders with all resources
        EnsureSubFoldersExist(projectfolder, hasModelLib, hasScene);

        // The project and definitions files are created only if missing, so an existing package
        // keeps its files even if PackageName or settings changed.
        string projectFile = WriteProjectFile(projectfolder);
        WriteDefinitionsFile(hasModelLib, hasScene);
        WriteThumbnail(scenery);

        // The excludes go into the scene source folder as XML through XmlWriter in the XML_MSFS
        // format.
        if (hasScene)
        {
            string sceneDataFile = Path.Combine(_sceneFolder, packageName + "_scene.xml");
            XmlWriter xmlWriter = new XmlWriter();
            xmlWriter.Write(sceneDataFile, scenery, ShortFormat.XML_MSFS);
        }

        if (hasModelLib)
        {
            GlTfWriter gltfWriter = new GlTfWriter();
            // Model names become folder and file names below, so they are made unique first;
            // otherwise two models with one name would write to the same .gltf.
            scenery.EnsureModelNamesAreUnique();

            // Remember texture directory and texture origin
            string savedTextureDir = ObjectWriterSettings.Default.WriteTextureFolder;
            // The glTF writer takes its texture output from the shared
            // ObjectWriterSettings.Default, so both values are saved here and put back after the
            // loop.
            TextureOrigin savedTextureOrigin = ObjectWriterSettings.Default.WriteTextureOrigin;

            // Set texture output folder and output origin
            ObjectWriterSettings.Default.WriteTextureFolder = Path.Combine(_modelLibFolder, "texture");
            // Textures of all models go into a single "texture" folder under the model library,
            // written with origin Top.
            ObjectWriterSettings.Default.WriteTextureOrigin = TextureOrigin.Top;

            foreach (ObjectModel model in scenery.ObjectModelList)
            {
                // The glTF writer receives the clone, not the model object held by the scenery.
                ObjectModel clonedModel = model.Clone();

                string objectName = model.Name;
                // Each model gets its own folder named after it; for example, model "Hangar" is
                // written to modellib\Hangar\Hangar.gltf.
                string objectFolder = Path.Combine(_modelLibFolder, objectName);
                if (!Directory.Exists(objectFolder))
                {
                    Directory.CreateDirectory(objectFolder);
                }

                string objectFile = Path.Combine(objectFolder, objectName + ".gltf");

                // The package format picks the matching glTF flavour. There is no default branch,
                // so any other format writes no model files.
                switch (format)
                {
                    case ShortFormat.MSFS_2020_PACKAGE:
                        gltfWriter.Write(objectFile, clonedModel, ShortFormat.MSFS_2020_GLTF);
                        break;
                    case ShortFormat.MSFS_2024_PACKAGE:
                        gltfWriter.Write(objectFile, clonedModel, ShortFormat.MSFS_2024_GLTF);
                        break;
                }
            }

            // Reset the output texture directory and origin
            ObjectWriterSettings.Default.WriteTextureFolder = savedTextureDir;
            ObjectWriterSettings.Default.WriteTextureOrigin = savedTextureOrigin;
        }

        // Compilation starts only after every package file has been written, and only if the
        // setting is on.
        if (ObjectWriterSettings.Default.CompilePackage)
        {
            CompilePackage(projectFile, projectfolder);
        }
    }

    /// <summary>
    /// Is FSPackageTool present?
    /// </summary>
    /// <returns></returns>
    private bool CheckFsPackageToolPresent()
    {
        // Only the tool for the current MsfsVersion is checked. When it is missing, an Error is
        // logged and CompilePackage returns without starting a process.
        if (MsfsVersion == FsVersion.MSFS2020 && !File.Exists(ObjectWriterSettings.Default.Msfs2020FSPackageToolPath))
        {
            RaiseLogEvent("MSFS 2020 FSPackageTool not found, please set the path in the options.", EventLogLevel.Error);
            return false;
        }
        else if (MsfsVersion == FsVersion.MSFS2024 && !File.Exists(ObjectWriterSettings.Default.Msfs2024FSPackageToolPath))
        {
            RaiseLogEvent("MSFS 2024 FSPackageTool not found, please set the path in the options.", EventLogLevel.Error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Return path to FSPackageTool
    /// </summary>
    /// <returns>Path to FSPackageTool</returns>
    private string GetFsPackageToolPath()
    {
        // Any version other than MSFS2020 gets the 2024 tool path, matching the mapping in
        // SetVersion.
        if (MsfsVersion == FsVersion.MSFS2020)
        {
            return ObjectWriterSettings.Default.Msfs2020FSPackageToolPath;
        }
        else
        {
            return ObjectWriterSettings.Default.Msfs2024FSPackageToolPath;
        }
    }

    /// <summary>
    /// Compile a project file.
    /// </summary>
    /// <param name="projectFile">Project file to be compiled</param>
    /// <param name="workingFolder">Working folder</param>
    public void CompilePackage(string projectFile, string workingFolder)
    {
        // This start message is logged even when the tool check below fails.
        RaiseLogEvent("Starting package compilation", EventLogLevel.Information);
        if (!CheckFsPackageToolPresent())
        {
            return;
        }

        using (Process process = new Process())
        {
            // Set a working directory, use our new temp home folder
            process.StartInfo.WorkingDirectory = workingFolder;

            // Set options
            process.StartInfo.UseShellExecute = false;
            // Redirecting standard output requires UseShellExecute to be false, which is set on
            // the line before.
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.FileName = GetFsPackageToolPath();
            if (ObjectWriterSettings.Default.OutputToSeparateConsole)
            {
                // Arguments starts empty, and each flag ends with a space so the quoted path stays
                // separate, for example -nopause "C:\pkg\X_Project.xml".
                process.StartInfo.Arguments += "-outputtoseparateconsole ";
            }

            if (ObjectWriterSettings.Default.NoPause)
            {
                process.StartInfo.Arguments += "-nopause ";
            }

            // The quotes keep a project path that contains spaces as one argument.
            process.StartInfo.Arguments += "\"" + projectFile + "\"";

            process.StartInfo.CreateNoWindow = true;

            // Capture ouptut
            process.OutputDataReceived += new DataReceivedEventHandler(ProcessOutputHandler);

            // The output handler is attached before Start, so lines arriving right after launch
            // are not lost once BeginOutputReadLine begins asynchronous reading.
            process.Start();

            process.BeginOutputReadLine();
            // Blocks the calling thread until the tool exits. The done message that follows is
            // logged whatever the tool's exit code.
            process.WaitForExit();
        }

        RaiseLogEvent("Done compiling package", EventLogLevel.Information);
    }

    /// <summary>
    /// Write a project file defined by attributes
    /// </summary>
    /// <param name="outputFolder">Project file name</param>
    private string WriteProjectFile(string outputFolder)
    {
        // For example, PackageName "My-Scenery" gives "My-Scenery_Project.xml" in the output
        // folder.
        string projectFile = Path.Combine(outputFolder, PackageName + "_Project.xml");

        // An existing project file is left untouched and its path is still returned for
        // compilation.
        if (!File.Exists(projectFile))
        {
            StreamWriter sw = new StreamWriter(projectFile);
            sw.WriteLine("<Project Version=\"2\" Name=\"" + PackageName + "\" FolderName=\"Packages\">");
            sw.WriteLine("  <OutputDirectory>.</OutputDirectory>");
            sw.WriteLine("  <TemporaryOutputDirectory>_PackageInt</TemporaryOutputDirectory>");
            sw.WriteLine("  <Packages>");
            // This relative path must match the name and folder that WriteDefinitionsFile uses
            // under PackageDefinitions.
            sw.WriteLine("    <Package>PackageDefinitions\\" + PackageName + ".xml</Package>");
            sw.WriteLine("  </Packages>");
            sw.WriteLine("</Project>");
            sw.Close();
        }

        return projectFile;
    }

    /// <summary>
    /// Get thumbnail width based on settings
    /// </summary>
    /// <returns>Thumbanil width</returns>
    /// <exception cref="NotSupportedException"></exception>
    private static int GetThumbnailWidth()
    {
        // Must stay paired with GetThumbnailHeight; a size not listed here throws
        // NotSupportedException.
        switch (ObjectWriterSettings.Default.MsfsThumbnailSize)
        {
            case MsfsThumbnailSize.size_360x240:
                return 360;
            case MsfsThumbnailSize.size_412x170:
                return 412;
            default:
                throw new NotSupportedException("Not supported thumnbail size");
        }
    }

    /// <summary>
    /// Get thumbnail height based on settings
    /// </summary>
    /// <returns>Thumbnail cheight</returns>
    /// <exception cref="NotSupportedException"></exception>
    private static int GetThumbnailHeight()
    {
        // Mirrors GetThumbnailWidth case by case, so size_360x240 yields 360 by 240 and
        // size_412x170 yields 412 by 170.
        switch (ObjectWriterSettings.Default.MsfsThumbnailSize)
        {
            case MsfsThumbnailSize.size_360x240:
                return 240;
            case MsfsThumbnailSize.size_412x170:
                return 170;
            default:
                throw new NotSupportedException("Not supported thumnbail size");
        }
    }

    /// <summary>
    /// Write a thumbnail for the project. Uses the "represented" model, if present, else a placeholder thumbnail
    /// </summary>
    /// <param name="scenery">All objects</param>
    private void WriteThumbnail(Scenery scenery)
    {
        // An image is rendered only when there is an active model and a subscriber to
        // GenerateImage. The subscriber receives the configured size and a ContentInfo path
        // without extension, and JPG as the format.
        if (scenery.ActiveObjectModel is not null && GenerateImage is not null)
        {
            GenerateImage(scenery.ActiveObjectModel, GetThumbnailWidth(), GetThumbnailHeight(), Path.Combine(_contentInfoFolder, "thumbnail"), TextureFormatWrite.JPG, 0.0);
        }
        else
        {
            // Reached when no model is active or nobody handles GenerateImage.
            WriteDummyThumbnail();
        }
    }

    /// <summary>
    /// If no model is present, write a placeholder thumbnail
    /// </summary>
    private void WriteDummyThumbnail()
    {
        // Any failure here, including the NotSupportedException from an unlisted thumbnail size,
        // is swallowed, and the package is written without a thumbnail.
        try
        {
            int width = GetThumbnailWidth();
            int height = GetThumbnailHeight();

            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.White);
                    using (Font font = new Font("Arial", 48))
                    {
                        using (Brush brush = new SolidBrush(System.Drawing.Color.Black))
                        {
                            var text = "To be created";
                            var textSize = g.MeasureString(text, font);
                            // Centres the text; for example, a width of 360 and a text width of
                            // 300 place it at x = 30. Text wider than the bitmap gets a negative
                            // offset and is clipped.
                            PointF textPosition = new PointF((bitmap.Width - textSize.Width) / 2, (bitmap.Height - textSize.Height) / 2);
                            g.DrawString(text, font, brush, textPosition);
                        }
                    }

                    string thumbnailFile = Path.Combine(_contentInfoFolder, "thumbnail.jpg");
                    // The fixed name thumbnail.jpg replaces any earlier thumbnail in ContentInfo.
                    bitmap.Save(thumbnailFile, ImageFormat.Jpeg);
                }
            }
        }
        catch
        {
            // No handling needed, missin thumbnail .jpg is no show stopper
        }
    }

    /// <summary>
    /// Write a package definitions file based on attributes
    /// </summary>
    private void WriteDefinitionsFile(bool hasModelLib, bool hasScene)
    {
        // The name must match the Package entry written into the project file.
        string definitionsFile = Path.Combine(_packageDefinitionsFolder, PackageName + ".xml");

        if (!File.Exists(definitionsFile))
        {
            string authorName = ObjectWriterSettings.Default.AuthorName;
            if (string.IsNullOrEmpty(authorName))
            {
                // Without a configured author, the creator is the operating system's user name.
                authorName = Environment.UserName;
            }

            StreamWriter sw = new StreamWriter(definitionsFile);
            // The package version is fixed at 0.1.0, and the order hint comes from the settings.
            sw.WriteLine("<AssetPackage Name=\"" + PackageName + "\" Version=\"0.1.0\">");
            sw.WriteLine($"  <PackageOrderHint>{ObjectWriterSettings.Default.PackageOrderHint}</PackageOrderHint>");
            sw.WriteLine("  <ItemSettings>");
            sw.WriteLine("    <ContentType>SCENERY</ContentType>");
            sw.WriteLine("    <Title>" + PackageName + "</Title>");
            sw.WriteLine("    <Manufacturer>" + ObjectWriterSettings.Default.AuthorCompany + "</Manufacturer>");
            sw.WriteLine("    <Creator>" + authorName + "</Creator>");
            sw.WriteLine("  </ItemSettings>");
            sw.WriteLine("  <Flags>");
            sw.WriteLine("    <VisibleInStore>false</VisibleInStore>");
            sw.WriteLine("    <CanBeReferenced>false</CanBeReferenced>");
            sw.WriteLine("  </Flags>");
            sw.WriteLine("  <AssetGroups>");
            sw.WriteLine("    <AssetGroup Name=\"ContentInfo\">");
            sw.WriteLine("      <Type Version=\"0\">Copy</Type>"); // Version appears to be required
            sw.WriteLine("      <Flags>");
            sw.WriteLine("        <FSXCompatibility>false</FSXCompatibility>");
            sw.WriteLine("      </Flags>");
            // This asset directory is the same folder as _contentInfoFolder, so the thumbnail
            // written there is copied into the package.
            sw.WriteLine("      <AssetDir>PackageDefinitions\\" + PackageName + "\\ContentInfo\\</AssetDir>");
            sw.WriteLine("      <OutputDir>ContentInfo\\" + PackageName + "\\</OutputDir>");
            sw.WriteLine("    </AssetGroup>");

            // The model and scene groups appear only when the matching source folders were
            // created; both output to scenery\PackageName.
            if (hasModelLib)
            {
                sw.WriteLine("    <AssetGroup Name=\"mymodellib\">");
                sw.WriteLine("      <Type>ArtProj</Type>");
                sw.WriteLine("      <Flags>");
                sw.WriteLine("        <FSXCompatibility>false</FSXCompatibility>");
                sw.WriteLine("      </Flags>");
                sw.WriteLine("      <AssetDir>PackageSources\\modelLib\\</AssetDir>");
                sw.WriteLine("      <OutputDir>scenery\\" + PackageName + "\\</OutputDir>");
                sw.WriteLine("    </AssetGroup>");
            }

            if (hasScene)
            {
                sw.WriteLine("    <AssetGroup Name=\"myscene\">");
                sw.WriteLine("      <Type>BGL</Type>");
                sw.WriteLine("      <Flags>");
                sw.WriteLine("        <FSXCompatibility>false</FSXCompatibility>");
                sw.WriteLine("      </Flags>");
                sw.WriteLine("      <AssetDir>PackageSources\\scene\\</AssetDir>");
                sw.WriteLine("      <OutputDir>scenery\\" + PackageName + "\\</OutputDir>");
                sw.WriteLine("    </AssetGroup>");
            }

            sw.WriteLine("  </AssetGroups>");
            sw.WriteLine("</AssetPackage>");
            sw.Close();
        }
    }

    /// <summary>
    /// Ensure that the subfolders for all components are present
    /// </summary>
    /// <param name="outputFolder">Output folder for the project file</param>
    private void EnsureSubFoldersExist(string outputFolder, bool hasModelLib, bool hasScene)
    {
        // PackageName must already be set, since it names a folder below; both callers set it
        // before calling this.
        _packageDefinitionsFolder = Path.Combine(outputFolder, "PackageDefinitions");
        CreateDirectoryIfNotExists(_packageDefinitionsFolder);

        string packageNameFolder = Path.Combine(_packageDefinitionsFolder, PackageName);
        CreateDirectoryIfNotExists(packageNameFolder);

        _contentInfoFolder = Path.Combine(packageNameFolder, "ContentInfo");
        CreateDirectoryIfNotExists(_contentInfoFolder);

        string packageSources = Path.Combine(outputFolder, "PackageSources");
        CreateDirectoryIfNotExists(packageSources);

        // The model library and scene folders are created only when needed, so each field keeps
        // its previous value when its flag is false.
        if (hasModelLib)
        {
            _modelLibFolder = Path.Combine(packageSources, "modellib");
            CreateDirectoryIfNotExists(_modelLibFolder);
        }

        if (hasScene)
        {
            _sceneFolder = Path.Combine(packageSources, "scene");
            CreateDirectoryIfNotExists(_sceneFolder);
        }
    }

    private static void CreateDirectoryIfNotExists(string folder)
    {
        // A null folder is ignored, and an existing folder is left as it is.
        if (folder is not null && !Directory.Exists(folder))
        {
            // Create folder if it doesn't exist
            Directory.CreateDirectory(folder);
        }
    }
}
