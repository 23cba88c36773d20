/*
 * Supplies the completion lists shown by the script editor. CodeCompletionFilter reads the caret's
 * line to decide whether the user is typing a filter attribute name or a value, then offers
 * built-in names, names from its attribute map, or values for the name before the operator.
 * CodeCompletionSteps builds one snippet per usable ProcStep type found by reflection, while the
 * vegetation, extrusion, library-object and projection providers turn a dictionary into snippets
 * once, in their constructors. Every provider holds its own ImageList, and each
 * GenerateCompletionData builds a fresh array on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionFilter : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        private Dictionary<string, List<string>> attributes;
        private List<DefaultCompletionData> attributeCompletion;

        /// <summary>
        /// The map is kept by reference: its keys are copied into attributeCompletion once here,
        /// while value lists are looked up in the map on every call, so a key added later gets
        /// value suggestions but is not offered as a name.
        /// </summary>
        public CodeCompletionFilter(Dictionary<string,List<string>> attributesDict)
        {
            attributes = attributesDict;

            FillImageList();
            FillAttributes();
        }

        private void FillAttributes()
        {
            attributeCompletion = new List<DefaultCompletionData>();

            if (attributes != null)
            {
                foreach (KeyValuePair<string, List<string>> keyValue in attributes)
                {
                    // Each key is shown and described by its own name, with image index 0, the
                    // only image in this provider's list.
                    attributeCompletion.Add(new DefaultCompletionData(keyValue.Key, keyValue.Key, 0));
                }
            }
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.field);
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            DigitalRune.Windows.TextEditor.GUI.Caret caret = textArea.Caret;
            int currentLine = caret.Line;
            int currentColumn = caret.Column;

            DigitalRune.Windows.TextEditor.Document.LineManager.LineSegment line = textArea.Document.GetLineSegment(currentLine);

            // Only the caret's line is examined; filter clauses on other lines do not affect the
            // suggestions.
            string text = textArea.Document.GetText(line);

            int segmentStart;
            int segmentEnd;

            // When the caret sits right after a ';', the clause to complete starts at the caret.
            // A caret in column 0 is treated the same way, since there is no character before it.
            if (currentColumn == 0 || text[currentColumn - 1] == ';')
            {
                segmentStart = currentColumn;
                segmentEnd = text.IndexOf(';', currentColumn);
            }
            else
            {
                // Otherwise the clause starts after the last ';' before the caret, or at 0 when
                // there is none, and ends at the next ';' searched from the character just left of
                // the caret.
                segmentStart = text.LastIndexOf(';', currentColumn - 1) + 1;
                segmentEnd = text.IndexOf(';', currentColumn - 1);
            }

            // With no ';' after the caret, the clause runs to the end of the line: "FTYPE=PO"
            // yields "FTYPE=PO". The split below leaves "FTYPE" as the name.
            if (segmentEnd == -1)
            {
                segmentEnd = text.Length;
            }

            string segment = string.Empty;

            // An empty or reversed range, such as a caret right after a final ';', leaves the
            // clause empty, which later falls through to offering names.
            if (segmentStart < segmentEnd)
            {
                segment = text.Substring(segmentStart, segmentEnd - segmentStart);
            }

            // relativeCharacter is the caret's offset inside the clause and is kept in step with
            // every trim of the segment below.
            int relativeCharacter = currentColumn - segmentStart;

            int dividerCharacter = segment.IndexOf('|');

            // Only the first '|' in the clause is considered. For the line "A|FTYPE=PO" with the
            // caret at column 10, the segment is "A|FTYPE=PO" with offset 10; the '|' at 1 lies
            // before the caret, so the segment becomes "FTYPE=PO" and the offset 8. With the caret
            // at column 1 the text before the '|', "A", is kept instead.
            if (dividerCharacter != -1)
            {
                if (dividerCharacter >= relativeCharacter)
                {
                    segment = segment.Substring(0, dividerCharacter);
                }
                else
                {
                    segment = segment.Substring(dividerCharacter + 1);
                    relativeCharacter -= (dividerCharacter + 1);
                }
            }

            // Splitting on every comparison character turns "FTYPE!=LINE" into "FTYPE", "" and
            // "LINE", so elements[0] holds the attribute name.
            string[] elements = segment.Split(new char[] { '>', '<', '!', '=' });

            // Names are offered when no operator has been typed yet, or when the caret is still
            // inside the name: in "FTYPE=PO" an offset of 3 gives 5 > 3 and so names, while offset
            // 8 falls through to the values for FTYPE.
            if (elements.Length == 1 || elements[0].Length > relativeCharacter)
            {
                lst.Add(new DefaultCompletionData("FTYPE", "Type of feature (POINT/LINE/POLYGON", 0));
                lst.Add(new DefaultCompletionData("FROMFILE", "Name of the file the feature comes from", 0));
                lst.Add(new DefaultCompletionData("FROMPATH", "Full path of the file the feature comes from", 0));
                lst.Add(new DefaultCompletionData("FLAYER", "Layer from which the feature has been read (not all formats support layers)", 0));
                lst.Add(new DefaultCompletionData("FWIDTH", "Width of the bounding box of the feature", 0));
                lst.Add(new DefaultCompletionData("FLENGTH", "Length of the bounding box of the feature", 0));
                lst.Add(new DefaultCompletionData("FAREA", "Area of the bounding box of the feature", 0));
                lst.Add(new DefaultCompletionData("FAREARAT", "Ratio between the area of the feature and the area of the bounding box", 0));
                lst.Add(new DefaultCompletionData("FMINSIDE", "Length of the shortest edge of the feature", 0));
                lst.Add(new DefaultCompletionData("FNUMVERT", "Number of vertices of the feature", 0));
                lst.Add(new DefaultCompletionData("FNUMPERPANG", "Number of 90 degree angles in the feature", 0));
                lst.Add(new DefaultCompletionData("FNUMNOTPAR", "Number of edges that do not have another edge that is parallel", 0));
                lst.Add(new DefaultCompletionData("FCONVEX", "1 if polygon is convex, 0 if polygon is concave", 0));
                lst.Add(new DefaultCompletionData("FRATIO", "Ratio between the width and the length of the feature", 0));

                // Names from the attribute map follow the built-in ones, in the map's enumeration
                // order.
                foreach (DefaultCompletionData dcd in attributeCompletion)
                {
                    lst.Add(dcd);
                }
            }
            else
            {
                string fname = elements[0];

                if (fname == "FTYPE")
                {
                    lst.Add(new DefaultCompletionData("POLYGON", "polygon feature", 0));
                    lst.Add(new DefaultCompletionData("LINE", "line feature", 0));
                    lst.Add(new DefaultCompletionData("POINT", "point feature", 0));
                    lst.Add(new DefaultCompletionData("RASTER", "raster feature", 0));
                }
                else if (attributes != null && attributes.ContainsKey(fname))
                {
                    foreach (string v in attributes[fname])
                    {
                        lst.Add(new DefaultCompletionData(v, v, 0));
                    } 
                }
            }

            return lst.ToArray();
        }
    }

    /// <summary>
    /// The step list is built once in the constructor, so a change to the experimental setting
    /// shows only in a provider created afterwards.
    /// </summary>
    class CodeCompletionSteps : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        private List<Snippet> snippets;

        public CodeCompletionSteps()
        {
            FillImageList();
            FillSnippetList();
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.method);
        }

        private void FillSnippetList()
        {
            snippets = new List<Snippet>();

            scenProcSetting setting = new scenProcSetting();

            // Each type in the ProcStep assembly that derives from ProcStep is considered;
            // GetConstructors returns only public constructors, so types without one, such as
            // abstract bases whose constructors are not public, are skipped.
            System.Reflection.Assembly asm = typeof(ProcStep).Assembly;
            Type excelObjectType = typeof(ProcStep);

            foreach (Type t in asm.GetTypes())
            {
                if (excelObjectType.IsAssignableFrom(t) && t != excelObjectType)
                {
                    System.Reflection.ConstructorInfo[] ctors = t.GetConstructors();

                    if (ctors.Length > 0)
                    {
                        object[] parameters = new object[0];
                        // The first public constructor is called with no arguments, so for each
                        // listed step type it must take no parameters, or Invoke throws.
                        ProcStep s = (ProcStep)ctors[0].Invoke(parameters);

                        // Deprecated steps are never offered, and experimental ones only when the
                        // UseExperimentalSteps setting is on.
                        if (s.Status != ProcStepStatus.Deprecated)
                        {
                            if (s.Status != ProcStepStatus.Experimental || (s.Status == ProcStepStatus.Experimental && setting.UseExperimentalSteps))
                            {
                                string snippet = s.SampleLine();

                                // The first '|' of the sample line is doubled:
                                // "HEADINGFROMNEARESTLINE|filterObjects|filterLines|attributeName"
                                // becomes
                                // "HEADINGFROMNEARESTLINE||filterObjects|filterLines|attributeName",
                                // and a sample without '|' is kept as is.
                                int splitPos = snippet.IndexOf("|");

                                if (splitPos != -1)
                                {
                                    snippet = snippet.Insert(splitPos, "|");
                                }

                                snippets.Add(new Snippet(s.Name, snippet, s.Purpose));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            // The caret and the typed character are not consulted; all collected snippets are
            // returned in discovery order on each call.
            foreach (Snippet snip in snippets)
            {
                lst.Add(new SnippetCompletionData(snip, 0));
            }

            return lst.ToArray();
        }
    }

    class CodeCompletionVegetation : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        private List<Snippet> agnTerrainClasses;

        public CodeCompletionVegetation(Dictionary<string,string> agnTerrainClasses)
        {
            FillImageList();

            FillAGNTextureClasses(agnTerrainClasses);
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.tree);
        }

        /// <summary>
        /// Each dictionary entry becomes one snippet with the value in the first and third Snippet
        /// arguments and the key in the second, the slot that receives the sample line in
        /// CodeCompletionSteps.
        /// </summary>
        private void FillAGNTextureClasses(Dictionary<string,string> terrainClasses)
        {
            agnTerrainClasses = new List<Snippet>();

            foreach (KeyValuePair<string, string> kv in terrainClasses)
            {
                agnTerrainClasses.Add(new Snippet(kv.Value, kv.Key, kv.Value));
            }
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            // Like the step provider, this ignores the caret and returns every terrain-class
            // snippet in the dictionary's enumeration order.
            List<ICompletionData> lst = new List<ICompletionData>();

            foreach (Snippet snip in agnTerrainClasses)
            {
                lst.Add(new SnippetCompletionData(snip, 0));
            }

            return lst.ToArray();
        }
    }

    class CodeCompletionExtrusion : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        private List<Snippet> agnExtrusion;

        public CodeCompletionExtrusion(Dictionary<string, string> agnExtrude)
        {
            FillImageList();

            FillAGNExtrusion(agnExtrude);
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.extrude);
        }

        /// <summary>
        /// Built the same way as the terrain-class snippets, with the value shown and described and
        /// the key in the second slot.
        /// </summary>
        private void FillAGNExtrusion(Dictionary<string, string> extrude)
        {
            agnExtrusion = new List<Snippet>();

            foreach (KeyValuePair<string, string> kv in extrude)
            {
                agnExtrusion.Add(new Snippet(kv.Value, kv.Key, kv.Value));
            }
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            foreach (Snippet snip in agnExtrusion)
            {
                lst.Add(new SnippetCompletionData(snip, 0));
            }

            return lst.ToArray();
        }
    }

    class CodeCompletionLibObject : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        private List<Snippet> agnLibObjects;

        public CodeCompletionLibObject(Dictionary<string,string> agnLibObjects)
        {
            FillImageList();

            // The constructor parameter hides the field of the same name, so the dictionary is
            // passed here and the field is assigned inside FillAGNLibObjects.
            FillAGNLibObjects(agnLibObjects);
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(EvviRex.scenProc.Properties.Resources._object);
        }

        private void FillAGNLibObjects(Dictionary<string,string> libObjects)
        {
            agnLibObjects = new List<Snippet>();

            foreach (KeyValuePair<string,string> kv in libObjects)
            {
                agnLibObjects.Add(new Snippet(kv.Value, kv.Key, kv.Value));
            }
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            foreach (Snippet snip in agnLibObjects)
            {
                lst.Add(new SnippetCompletionData(snip, 0));
            }

            return lst.ToArray();
        }
    }

    class CodeCompletionProjection : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        private List<Snippet> projections;

        public CodeCompletionProjection(Dictionary<string,string> projectionDict)
        {
            FillImageList();

            FillProjections(projectionDict);
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.projection);
        }

        /// <summary>
        /// Each projection entry becomes a snippet laid out like the other dictionary providers;
        /// the dictionary is enumerated directly, so it must not be null.
        /// </summary>
        private void FillProjections(Dictionary<string,string> projectionDict)
        {
            projections = new List<Snippet>();

            foreach (KeyValuePair<string,string> kv in projectionDict)
            {
                projections.Add(new Snippet(kv.Value, kv.Key, kv.Value));
            }
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            foreach (Snippet snip in projections)
            {
                lst.Add(new SnippetCompletionData(snip, 0));
            }

            return lst.ToArray();
        }
    }

    class CodeCompletionFSVersion : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        public CodeCompletionFSVersion()
        {
            FillImageList();
        }

        public override System.Windows.Forms.ImageList ImageList
        {
            get { return imageList; }
        }

        /// <summary>
        /// The order of adding fixes the image indices 0, 1 and 2 that the entries below refer to.
        /// </summary>
        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(EvviRex.scenProc.Properties.Resources.fsx_logo); // index 0
            imageList.Images.Add(EvviRex.scenProc.Properties.Resources.fs2004_logo); // index 1
            imageList.Images.Add(EvviRex.scenProc.Properties.Resources.p3d_logo); // index 2
        }

        /// <summary>
        /// This method is called when the user presses CTRL+SPACE. The method has to return the
        /// completion data that should be displayed in the completion window.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> lst = new List<ICompletionData>();

            // The entries are listed in a different order from the images, so each passes its own
            // image index: the second entry uses 2 and the third uses 1.
            lst.Add(new DefaultCompletionData("FSX", "Flight Simulator X", 0)); 
            lst.Add(new DefaultCompletionData("P3D v2", "Prepar3D v2", 2)); 
            lst.Add(new DefaultCompletionData("FS2004", "Flight Simulator FS2004", 1));

            return lst.ToArray();
        }
    }
}
