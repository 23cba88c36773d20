/*
 * Writes an HTML report of a scenery's models. GenerateReport opens the target file, creates an
 * image folder beside it and writes a header. It then writes one table per model, or only the
 * active model's when EntireScenery is false, then an optional library summary and a footer, and
 * closes the file. Each table lists name, GUID and bounding box, plus levels of detail, textures
 * and attachpoints when the matching Show flags are set. Texture and effect names are collected
 * across models into shared lists for the summary, and with ShowImage each model raises
 * GenerateImage so a subscriber writes the linked picture.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Object.Processor
{
    public class GenerateObjectReport : ITransmitGenerateImage
    {
        /// <summary>
        /// Open only during GenerateReport; every Write method assumes it is set.
        /// </summary>
        private StreamWriter? _htmlFile;
        /// <summary>
        /// Distinct texture names across all reported models, in first-seen order until the summary
        /// sorts them.
        /// </summary>
        private List<string>? _totalTextureList;
        /// <summary>
        /// Distinct effect names from attached effects, collected the same way as textures.
        /// </summary>
        private List<string>? _totalFxList;
        private string? _imageFolder;
        /// <summary>
        /// Folder name relative to the report, used in img links, while _imageFolder is the full
        /// path used when writing images.
        /// </summary>
        private string? _imageFolderRelative;

        public bool EntireScenery { get; set; }

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public TextureFormatWrite ImageFormat { get; set; }

        public bool ShowImage { get; set; }

        public bool ShowLod { get; set; }

        public bool ShowTextures { get; set; }

        public bool ShowAttachedObjects { get; set; }

        public event GenerateImage? GenerateImage;

        /// <summary>
        /// Defaults are 512 by 512 images and the whole scenery; the instance registers with
        /// EventDistributor here and unregisters in the finalizer.
        /// </summary>
        public GenerateObjectReport()
        {
            ImageWidth = 512;
            ImageHeight = 512;
            EntireScenery = true;
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~GenerateObjectReport()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void RaiseGenerateImage(ObjectModel obj, string imgFile)
        {
            // The rotate step passed is 0.
            GenerateImage?.Invoke(obj, ImageWidth, ImageHeight, imgFile, ImageFormat, 0);
        }

        private void WriteHeader(string titleName)
        {
            _htmlFile!.WriteLine("<html>");
            _htmlFile!.WriteLine("<head>");
            _htmlFile!.WriteLine("<title>Object report for {0}</title>", titleName);
            _htmlFile!.WriteLine("</head>");
            _htmlFile!.WriteLine("<body>");
            _htmlFile!.WriteLine("<h1>Object report for {0}</h1>", titleName);
            _htmlFile!.WriteLine("<hr>");
        }

        private void PrepareImageFolder(string filename)
        {
            // For a report at C:\out\lib.html this gives lib_images as the relative name and
            // C:\out\lib_images as the full folder.
            _imageFolderRelative = Path.GetFileNameWithoutExtension(filename) + "_images";
            _imageFolder = Path.Combine(Path.GetDirectoryName(filename), _imageFolderRelative);

            if (!Directory.Exists(_imageFolder))
            {
                Directory.CreateDirectory(_imageFolder);
            }
        }

        private void WriteGuid(System.Guid guid)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td valign=\"top\">GUID</td>");
            // The GUID format follows the global preferred version setting, not a property of this
            // report.
            if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004)
            {
                _htmlFile!.WriteLine("<td valign=\"top\">{0}</td>", GuidConverter.FSXtoFS2004(guid.ToString()));
            }
            else
            {
                // In a composite format doubled braces are literal, so the cell reads {guid}.
                _htmlFile!.WriteLine("<td valign=\"top\">{{{0}}}</td>", guid.ToString());
            }
            _htmlFile!.WriteLine("</tr>");
        }

        private void WriteBoundingBox(BoundingBox bbox)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td valign=\"top\">Bounding box</td>");
            _htmlFile!.WriteLine("<td valign=\"top\">");
            // Each bound prints with three decimals, so a minimum of -1.5 appears as -1.500.
            _htmlFile!.WriteLine("{0:0.000} < X < {1:0.000}<br>", bbox.Min.X, bbox.Max.X);
            _htmlFile!.WriteLine("{0:0.000} < Y < {1:0.000}<br>", bbox.Min.Y, bbox.Max.Y);
            _htmlFile!.WriteLine("{0:0.000} < Z < {1:0.000}<br>", bbox.Min.Z, bbox.Max.Z);
            _htmlFile!.WriteLine("</td>");
            _htmlFile!.WriteLine("</tr>");
        }

        private void WriteTextures(List<string> textureList)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td valign=\"top\">Textures</td>");
            _htmlFile!.WriteLine("<td valign=\"top\">");
            foreach (var tex in textureList)
            {
                _htmlFile!.WriteLine("{0}<br>", tex);
                // Contains keeps the total list free of duplicates, while each object still lists
                // every texture it has.
                if (!_totalTextureList!.Contains(tex))
                {
                    _totalTextureList.Add(tex);
                }
            }
            _htmlFile!.WriteLine("</td>");
            _htmlFile!.WriteLine("</tr>");
        }

        private void WriteAttachpoints(ObjectModel obj)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td valign=\"top\">Attachpoints</td>");
            _htmlFile!.WriteLine("<td valign=\"top\">");
            foreach (AttachedObject att in obj.AttachedObjectList)
            {
                // The printed position is the translation of the root node's total transformation
                // for this attachpoint.
                Vector3D pnt = obj.RootNode.GetTotalTransformation(att).GetTranslation();
                if (att is AttachedEffect effect)
                {
                    _htmlFile!.WriteLine("{0} [{1}] {{{2:0.000},{3:0.000},{4:0.000}}}<br>", effect.Name, effect.EffectName, pnt.X, pnt.Y, pnt.Z);
                    if (!_totalFxList!.Contains(effect.EffectName))
                    {
                        _totalFxList!.Add(effect.EffectName);
                    }
                }
                else
                if (att is AttachedLibraryObject objAtt)
                {
                    _htmlFile!.WriteLine("{0} [{1}] {{{2:0.000},{3:0.000},{4:0.000}}}<br>", objAtt.Name, objAtt.Guid.ToString(), pnt.X, pnt.Y, pnt.Z);
                }
                else
                if (att is AttachedLight lightAtt)
                {
                    // Each colour channel is multiplied by 255 and truncated by the int cast, so a
                    // channel of 0.5 prints as 127.
                    _htmlFile!.WriteLine("{0} [R{1} G{2} B{3}] {{{4:0.000},{5:0.000},{6:0.000}}}<br>", lightAtt.Name, (int)(lightAtt.Color.r * 255), (int)(lightAtt.Color.g * 255), (int)(lightAtt.Color.b * 255), pnt.X, pnt.Y, pnt.Z);
                }
                else
                if (att is AttachedPlatform platformAtt)
                {
                    // Platforms show their bounding box in place of a single position.
                    BoundingBox bbox = platformAtt.GetBoundingBox();
                    _htmlFile!.WriteLine("{0} [min/max X:{1:0.000}/{2:0.000} Y:{3:0.000}/{4:0.000} Z:{5:0.000}/{6:0.000}]<br>",
                        platformAtt.Name, bbox.Min.X, bbox.Max.X, bbox.Min.Y, bbox.Max.Y, bbox.Min.Z, bbox.Max.Z);
                }
                else
                    _htmlFile!.WriteLine("{0} {{{1:0.000},{2:0.000},{3:0.000}}}<br>", att.Name, pnt.X, pnt.Y, pnt.Z);
            }
            _htmlFile!.WriteLine("</td>");
            _htmlFile!.WriteLine("</tr>");
        }

        private void WriteNameAndImage(ObjectModel obj)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td width=\"20%\" valign=\"top\">Name</td>");
            _htmlFile!.WriteLine("<td width=\"40%\" valign=\"top\">{0}</td>", obj.Name);
            if (ShowImage)
            {
                // rowspan 6 matches the rows written when every section is shown: name, GUID,
                // bounding box, levels of detail, textures and attachpoints. The link joins the
                // relative folder with a backslash and appends the name of ImageFormat as
                // extension.
                _htmlFile!.WriteLine("<td width=\"40%\" rowspan=\"6\" valign=\"top\"><img src=\"{0}\"></td>", $"{_imageFolderRelative}\\{obj.GetCleanedObjectName()}_{obj.Guid}.{ImageFormat}");
            }
            _htmlFile!.WriteLine("</tr>");

            if (ShowImage)
            {
                string objName = obj.GetCleanedObjectName();
                // The path has no extension. The handler receives ImageFormat and saves the image
                // in that format.
                // Joined with the platform's separator; the link above keeps the one a browser reads.
                string imgFile = Path.Combine(_imageFolder, $"{objName}_{obj.Guid}");
                RaiseGenerateImage(obj, imgFile);
            }
        }

        private void WriteLevelsOfDetail(ObjectStatistics stats)
        {
            _htmlFile!.WriteLine("<tr>");
            _htmlFile!.WriteLine("<td valign=\"top\">Levels of detail</td>");
            _htmlFile!.WriteLine("<td valign=\"top\">");
            foreach (var lod in stats.StatisticsLodList)
            {
                // One line per entry of StatisticsLodList, in that list's order.
                _htmlFile!.WriteLine("LOD {0} containing {1} triangles and {2} drawcalls<br>", lod.Lod, lod.Triangles, lod.DrawCalls);
            }
            _htmlFile!.WriteLine("</td>");
            _htmlFile!.WriteLine("</tr>");
        }

        private void WriteObjectReport(ObjectModel obj)
        {
            _htmlFile!.WriteLine("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\">");
            // Name and image come first because the image cell spans the rows written after it.
            WriteNameAndImage(obj);
            WriteGuid(obj.Guid);
            WriteBoundingBox(obj.GetBoundingBox(0.0));
            if (ShowLod)
            {
                WriteLevelsOfDetail(obj.GetStatistics());
            }
            if (ShowTextures)
            {
                WriteTextures(obj.TextureList);
            }
            if (ShowAttachedObjects)
            {
                WriteAttachpoints(obj);
            }
            _htmlFile!.WriteLine("</table>");
            _htmlFile!.WriteLine("<hr>");
        }

        private void WriteScenerySummary()
        {
            // Sorting is in place, so the shared lists stay sorted until the next GenerateReport
            // rebuilds them.
            _totalTextureList!.Sort();
            _totalFxList!.Sort();
            _htmlFile!.WriteLine("<h2>Total library overview</h2>");
            _htmlFile!.WriteLine("<p><b>Textures</b>:<br>");
            foreach (var tex in _totalTextureList!)
            {
                _htmlFile!.WriteLine("{0}<br>", tex);
            }
            _htmlFile!.WriteLine("<p><b>Effect files</b>:<br>");
            foreach (var tex in _totalFxList!)
            {
                _htmlFile!.WriteLine("{0}<br>", tex);
            }
            _htmlFile!.WriteLine("<hr>");
        }

        private void WriteFooter()
        {
            // Writes an attribution paragraph and closes the body and html elements opened by
            // WriteHeader.
            _htmlFile!.WriteLine("<p><font size=\"-1\">Created by <a href=\"https://www.modeltools.example/modelconverterx\">ModelConverterX</a></font>");
            _htmlFile!.WriteLine("</body>");
            _htmlFile!.WriteLine("</html>");
        }

        public void GenerateReport(Scenery scenery, string filename, string titleName)
        {
            // The lists are recreated per report so totals never carry over, and they must exist
            // before WriteTextures and WriteAttachpoints run.
            _totalTextureList = new List<string>();
            _totalFxList = new List<string>();

            // false opens the file for overwrite, replacing any earlier report of the same name.
            _htmlFile = new StreamWriter(filename, false);
            // The image folder must be ready before any object is written, since WriteNameAndImage
            // builds image paths from it.
            PrepareImageFolder(filename);
            WriteHeader(titleName);
            if (EntireScenery)
            {
                foreach (var obj in scenery.ObjectModelList)
                {
                    WriteObjectReport(obj);
                }

                // A summary is written only for two or more models; with one model it would repeat
                // that model's own table.
                if (scenery.ObjectModelList.Count > 1)
                {
                    WriteScenerySummary();
                }
            }
            else
            {
                // Only the active model is reported and no summary is written, even when the
                // scenery holds many models.
                WriteObjectReport(scenery.ActiveObjectModel);
            }
            WriteFooter();
            // Closing flushes the buffered writer; without it the end of the report may never
            // reach the file.
            _htmlFile!.Close();
        }
    }
}
