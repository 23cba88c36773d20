/*
 * Writes an HTML report for the objects of a Scenery, one table per object, and can ask event
 * subscribers to render a preview image of each. GenerateReport opens the writer and creates an
 * image folder beside the report. It then writes the header, one table per object through
 * WriteObjectReport, and the footer, and closes the file. WriteObjectReport calls the row writers
 * in a fixed order. The row writers share the open htmlFile writer and add texture and effect
 * names to two running lists, which WriteScenerySummary sorts and prints when more than one object
 * is reported. The Show flags and image settings are read while the report is written, so they
 * must be set before GenerateReport is called.
 */
using System.Collections.Generic;
using System.IO;

using EvviRex.TextureObject;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.ObjectEditor
{
    public class GenerateObjectReport : TransmitGenerateImage
    {
        /// <summary>
        /// Open only while GenerateReport runs; every Write method writes to it, so none of them
        /// may be called outside that call.
        /// </summary>
        private StreamWriter htmlFile;
        /// <summary>
        /// Distinct texture names from all reported objects, kept in first-seen order until
        /// WriteScenerySummary sorts them; recreated by each GenerateReport call.
        /// </summary>
        private List<string> totalTextureList;
        /// <summary>
        /// Distinct effect names gathered from AttachedEffect attach points, kept and reset the
        /// same way as totalTextureList.
        /// </summary>
        private List<string> totalFXList;

        /// <summary>
        /// Raised once per reported object when ShowImage is set; handlers receive the object,
        /// ImageWidth, ImageHeight, an output path without extension, ImageFormat and 0.0.
        /// </summary>
        public event GenerateImage GenerateImage;

        /// <summary>
        /// Absolute folder used for the path passed to image handlers, while imageFolderRelative
        /// names the same folder relative to the report for img src attributes; PrepareImageFolder
        /// sets both.
        /// </summary>
        private string imageFolder;
        private string imageFolderRelative;

        /// <summary>
        /// When true every object in the scenery is reported and a summary may follow; when false
        /// only the active object is reported.
        /// </summary>
        public bool EntireScenery { get; set; }

        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }

        public TextureFormatWrite ImageFormat { get; set; }

        public bool ShowImage { get; set; }
        public bool ShowLOD { get; set; }
        public bool ShowTextures { get; set; }
        public bool ShowAttachedObjects { get; set; }

        public GenerateObjectReport()
        {
            // Defaults give a 512 by 512 image and a whole-scenery report; the Show flags start
            // false, so by default only the name, GUID and bounding box rows are written.
            ImageWidth = 512;
            ImageHeight = 512;
            EntireScenery = true;
            // Registration lasts until the finalizer below runs, which happens only when the
            // garbage collector finalizes this object, not at a fixed point in the program.
            EventDistributor.Instance.RegisterComponent(this);

        }

        ~GenerateObjectReport()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void RaiseGenerateImage(ObjectModel obj, string imgFile)
        {
            // With no subscribers nothing is rendered, while the img tag for the object is still
            // written.
            if (GenerateImage != null)
            {
                GenerateImage(obj, ImageWidth, ImageHeight, imgFile, ImageFormat, 0.0);
            }
        }

        private void WriteHeader(string titlename)
        {
            htmlFile.WriteLine("<html>");
            htmlFile.WriteLine("<head>");
            htmlFile.WriteLine("<title>Object report for {0}</title>", titlename);
            htmlFile.WriteLine("</head>");
            htmlFile.WriteLine("<body>");
            htmlFile.WriteLine("<h1>Object report for {0}</h1>", titlename);
            htmlFile.WriteLine("<hr>");
        }

        private void PrepareImageFolder(string filename)
        {
            // For a report at C:\out\lib.html this gives lib_images as the relative folder and
            // C:\out\lib_images as the absolute one.
            this.imageFolderRelative = Path.GetFileNameWithoutExtension(filename) + "_images";
            this.imageFolder = string.Format("{0}\\{1}", Path.GetDirectoryName(filename), imageFolderRelative);

            // An existing folder is reused as it is, and any files already in it are left in
            // place.
            if (!Directory.Exists(this.imageFolder))
            {
                Directory.CreateDirectory(this.imageFolder);
            }
        }

        private void WriteGUID(System.Guid guid)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td valign=\"top\">GUID</td>");
            FSSetting setting = new FSSetting();
            // The GUID style follows PreferredFSVersion: with FS9 the row shows
            // GUIDConverter.FSXtoFS2004's output, with any other version the GUID wrapped in
            // braces.
            if (setting.PreferredFSVersion == FSVersion.FS9)
            {
                htmlFile.WriteLine("<td valign=\"top\">{0}</td>", EvviRex.FSUtils.GUIDConverter.FSXtoFS2004(guid.ToString()));
            }
            else
            {
                // The doubled braces are literal, so the cell reads {guid} around the default
                // hyphenated Guid.ToString text.
                htmlFile.WriteLine("<td valign=\"top\">{{{0}}}</td>", guid.ToString());
            }
            htmlFile.WriteLine("</tr>");
        }

        private void WriteBoundingBox(BoundingBox bbox)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td valign=\"top\">Bounding box</td>");
            htmlFile.WriteLine("<td valign=\"top\">");
            // Each axis prints as min < X < max with three decimals in the current culture; for
            // example, min -1.5 and max 2 give -1.500 < X < 2.000.
            htmlFile.WriteLine("{0} < X < {1}<br>", bbox.min.x.ToString("0.000"), bbox.max.x.ToString("0.000"));
            htmlFile.WriteLine("{0} < Y < {1}<br>", bbox.min.y.ToString("0.000"), bbox.max.y.ToString("0.000"));
            htmlFile.WriteLine("{0} < Z < {1}<br>", bbox.min.z.ToString("0.000"), bbox.max.z.ToString("0.000"));
            htmlFile.WriteLine("</td>");
            htmlFile.WriteLine("</tr>");
        }

        private void WriteTextures(List<string> textureList)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td valign=\"top\">Textures</td>");
            htmlFile.WriteLine("<td valign=\"top\">");
            // Every texture of the object is listed, while the running total keeps each name once;
            // List.Contains compares exactly, so names differing only in case count as two.
            foreach (string texFile in textureList)
            {
                htmlFile.WriteLine("{0}<br>", texFile);
                if (!totalTextureList.Contains(texFile))
                {
                    totalTextureList.Add(texFile);
                }
            }

            htmlFile.WriteLine("</td>");
            htmlFile.WriteLine("</tr>");
        }

        private void WriteAttachpoints(ObjectModel obj)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td valign=\"top\">Attachpoints</td>");
            htmlFile.WriteLine("<td valign=\"top\">");

            foreach (var attPoint in obj.AttachedObjectList)
            {
                // The position is the translation of the total transformation the root node gives
                // for this attach point; every branch except the platform one prints it.
                Vector3d translation = obj.RootNode.GetTotalTransformation(attPoint).GetTranslation();
                // The type checks run in order and the first match wins; an attach point matching
                // none of them prints only its name and position.
                if (attPoint is AttachedEffect)
                {
                    AttachedEffect attEffect = attPoint as AttachedEffect;
                    htmlFile.WriteLine("{0} [{1}] {{{2},{3},{4}}}<br>", attEffect.AttachPointName, attEffect.EffectName,
                        translation.x.ToString("0.000"), translation.y.ToString("0.000"), translation.z.ToString("0.000"));
                    // Only effect names feed the summary; library objects, lights and platforms
                    // are not collected.
                    if (!totalFXList.Contains(attEffect.EffectName))
                    {
                        totalFXList.Add(attEffect.EffectName);
                    }
                }
                else if (attPoint is AttachedLibraryObject)
                {
                    AttachedLibraryObject attLibObject = attPoint as AttachedLibraryObject;
                    htmlFile.WriteLine("{0} [{1}] {{{2},{3},{4}}}<br>", attLibObject.AttachPointName, attLibObject.GUID.ToString(),
                        translation.x.ToString("0.000"), translation.y.ToString("0.000"), translation.z.ToString("0.000"));
                }
                else if (attPoint is AttachedLight)
                {
                    AttachedLight attLight = attPoint as AttachedLight;
                    // Colour channels are scaled to 0–255 and truncated, so r = 0.5 prints as R127
                    // and r = 1.0 as R255.
                    htmlFile.WriteLine("{0} [R{1} G{2} B{3}] {{{4},{5},{6}}}<br>", attLight.AttachPointName,
                        (int)(attLight.Color.r * 255.0), (int)(attLight.Color.g * 255.0), (int)(attLight.Color.b * 255.0),
                        translation.x.ToString("0.000"), translation.y.ToString("0.000"), translation.z.ToString("0.000"));
                }
                else if (attPoint is AttachedPlatform)
                {
                    AttachedPlatform attPlatform = attPoint as AttachedPlatform;
                    // A platform prints its own bounding box in place of the attach point
                    // position.
                    BoundingBox bbox = attPlatform.GetBoundingBox(false, true);
                    htmlFile.WriteLine("{0} [min/max X:{1}/{2} Y:{3}/{4} Z:{5}/{6}]<br>", attPlatform.AttachPointName, 
                        bbox.min.x.ToString("0.000"), bbox.max.x.ToString("0.000"),
                        bbox.min.y.ToString("0.000"), bbox.max.y.ToString("0.000"),
                        bbox.min.z.ToString("0.000"), bbox.max.z.ToString("0.000"));
                }
                else
                {
                    htmlFile.WriteLine("{0} {{{1},{2},{3}}}<br>", attPoint.AttachPointName,
                        translation.x.ToString("0.000"), translation.y.ToString("0.000"), translation.z.ToString("0.000"));
                }
            }

            htmlFile.WriteLine("</td>");
            htmlFile.WriteLine("</tr>");
        }

        private void WriteNameAndImage(ObjectModel obj)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td width=\"20%\" valign=\"top\">Name</td>");
            htmlFile.WriteLine("<td width=\"40%\" valign=\"top\">{0}</td>", obj.Name);

            if (this.ShowImage)
            {
                // rowspan 6 lets the image cell sit beside the name row and up to five rows that
                // WriteObjectReport writes after it; the src is the relative folder, then
                // Name_GUID, a dot and ImageFormat's enum name.
                htmlFile.WriteLine("<td width=\"40%\" rowspan=\"6\" valign=\"top\"><img src=\"{0}\"></td>", 
                    string.Format("{0}\\{1}_{2}.{3}", this.imageFolderRelative, obj.Name, obj.GUID, this.ImageFormat));
            }
            htmlFile.WriteLine("</tr>");

            if (this.ShowImage)
            {
                // Handlers get an absolute path without extension, such as
                // C:\out\lib_images\Tower_ followed by the GUID for an object named Tower.
                string imgFile = string.Format("{0}\\{1}_{2}", this.imageFolder, obj.Name, obj.GUID);
                RaiseGenerateImage(obj, imgFile);
            }
        }

        private void WriteLevelsOfDetail(ObjectStatistics stats)
        {
            htmlFile.WriteLine("<tr>");
            htmlFile.WriteLine("<td valign=\"top\">Levels of detail</td>");
            htmlFile.WriteLine("<td valign=\"top\">");

            foreach (StatisticsLOD lod in stats.LOD)
            {
                // One line per entry in stats.LOD, giving its value, triangle count and draw-call
                // count.
                htmlFile.WriteLine("LOD {0} containing {1} triangles and {2} drawcalls<br>", lod.Value, lod.Triangles, lod.DrawCalls);
            }

            htmlFile.WriteLine("</td>");
            htmlFile.WriteLine("</tr>");
        }

        /// <summary>
        /// Row order is name, GUID and bounding box, then the optional LOD, texture and attach
        /// point rows; the image request is raised inside the first call.
        /// </summary>
        private void WriteObjectReport(ObjectModel obj)
        {
            htmlFile.WriteLine("<table border=\"0\" cellpadding=\"5\" cellspacing=\"5\" width=\"100%\">");
            WriteNameAndImage(obj);

            WriteGUID(obj.GUID);

            WriteBoundingBox(obj.GetBoundingBox(false));

            if (this.ShowLOD)
            {
                WriteLevelsOfDetail(obj.GetStatistics(false));
            }

            if (this.ShowTextures)
            {
                WriteTextures(obj.TextureList);
            }

            if (this.ShowAttachedObjects)
            {
                WriteAttachpoints(obj);
            }            

            htmlFile.WriteLine("</table>");
            htmlFile.WriteLine("<hr>");
        }

        private void WriteScenerySummary()
        {
            // Both lists are sorted in place with the default string comparison before they are
            // printed.
            totalTextureList.Sort();
            totalFXList.Sort();
            htmlFile.WriteLine("<h2>Total library overview</h2>");
            htmlFile.WriteLine("<p><b>Textures</b>:<br>");
            foreach (string tex in totalTextureList)
            {
                htmlFile.WriteLine("{0}<br>", tex);
            }

            htmlFile.WriteLine("<p><b>Effect files</b>:<br>");
            foreach (string fx in totalFXList)
            {
                htmlFile.WriteLine("{0}<br>", fx);
            }
            htmlFile.WriteLine("<hr>");

        }

        private void WriteFooter()
        {
            htmlFile.WriteLine("<p><font size=\"-1\">Created by <a href=\"https://www.convertertools.example/modelconverterx\">ModelConverterX</a></font>");
            htmlFile.WriteLine("</body>");
            htmlFile.WriteLine("</html>");
        }


        /// <summary>
        /// An existing file at filename is overwritten because append is false; the totals are
        /// recreated first, so a reused instance carries no names over from an earlier report.
        /// </summary>
        public void GenerateReport(Scenery scen, string filename, string titlename)
        {
            totalTextureList = new List<string>();
            totalFXList = new List<string>();
            htmlFile = new StreamWriter(filename, false);

            // Must run before any object is written, because WriteNameAndImage reads both folder
            // fields.
            this.PrepareImageFolder(filename);


            WriteHeader(titlename);

            if (this.EntireScenery)
            {
                foreach (var obj in scen.ObjectModelList)
                {
                    WriteObjectReport(obj);
                }

                // The summary appears only for two or more objects; with a single object it would
                // repeat that object's rows.
                if (scen.ObjectModelList.Count > 1)
                {
                    WriteScenerySummary();
                }
            }
            else
            {
                // Only the active object is reported here, and no summary is written.
                WriteObjectReport(scen.ActiveObjectModel);
            }

            WriteFooter();
            // Close flushes and releases the file; the closed writer stays in the field until the
            // next GenerateReport call replaces it.
            htmlFile.Close();
        }
    }
}
