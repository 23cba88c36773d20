/*
 * Imports a DXF file into the single "all" grid cell. The file is read as pairs of lines: a group
 * code followed by a value. Pairs are grouped into DxfFeature objects, a new one starting at each
 * code-0 entry except VERTEX. ProcessDxfFeatures then makes two passes over that list. The first
 * pass stores block definitions, moved so that each block's base point is the origin. The second
 * pass places a copy of a block at every insert and adds the geometry found outside any block.
 * Each added feature is optimised, reprojected and tagged with the source file name, and it is
 * dropped if optimisation leaves it with no vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MapTools;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    /// <summary>
    /// The processing step that imports a .DXF file
    /// </summary>
    public class ImportDXF : GenericImporter
    {
        bool acceptAllLayers;
        /// <summary>
        /// The entity that following group codes are added to. It is null after an unknown entity
        /// type, which drops that entity's codes.
        /// </summary>
        DxfFeature currentFeature;
        List<DxfFeature> features;
        List<string> acceptedLayersList;
        /// <summary>
        /// Maps a block name to the block's features in block-local coordinates, filled during the
        /// first pass.
        /// </summary>
        Dictionary<string, List<BaseFeature>> blockDict;
        string fromFile;
        bool polylineAsPolygon;

        /// <summary>
        /// Gets the name of the processing step 
        /// </summary>
        /// <returns>The name of the step</returns>
        public override string Name()
        {
            return "IMPORTDXF";
        }

        /// <summary>
        /// Gets a sample line to be used when defining the step
        /// </summary>
        public override string SampleLine()
        {
            return "IMPORTDXF|filename|proj|layers|polylineAsPolygon";
        }

        /// <summary>
        /// Gets a more detailed description of the processing step
        /// </summary>
        public override string DescriptionText()
        {
            return "Import the given DXF file. Only the layers specified will" + Environment.NewLine +
                "be imported. Multiple layers are separated by ;, * can be" + Environment.NewLine +
                "used for all layers. The projection used by the features" + Environment.NewLine +
                "is specified as a Proj4 string. The last parameter is optional" + Environment.NewLine +
                "when a value is specified for it, polylines will be imported as" + Environment.NewLine +
                "polygons, else they will be imported as lines";
        }

        /// <summary>
        /// Gets the processing step status
        /// </summary>
        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Experimental;
        }

        /// <summary>
        /// If the step is deprecated, this method gets the name of the
        /// step that replaces it
        /// </summary>
        public override string DepricatedReplacedBy()
        {
            return "IMPORTOGR";
        }

        /// <summary>
        /// Cleanups/Removes all temporary data
        /// </summary>
        public override void Clean()
        {
            currentFeature = null;
            features = null;
            acceptedLayersList = null;
            acceptAllLayers = false;
        }

        /// <summary>
        /// Gets the minimum amount of attributes the step requires
        /// </summary>
        public override int MinimumAttributes()
        {
            return 3;
        }

        /// <summary>
        /// Gets the maximum amount of attributes the step can accept
        /// </summary>
        public override int MaximumAttributes()
        {
            return 4;
        }

        /// <summary>
        /// Gets if this step requires the grid to be split throught the process
        /// </summary>
        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }

        /// <summary>
        /// Gets the type of the given attribute
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filename;
                case 1: return AttributeType.Projection;
                case 2: return AttributeType.String;
                case 3: return AttributeType.Any;
            }

            return AttributeType.None;
        }

        /// <summary>
        /// Process the step
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filename = StripQuotes(arguments[0]);
            fromFile = Path.GetFileName(filename);
            string proj = arguments[1];
            string acceptedLayers = arguments[2];
            // Any fourth argument, even "false", turns on importing polylines as polygons.
            if (arguments.Length > 3)
            {
                polylineAsPolygon = true;
            }
            ParseAcceptedLayers(acceptedLayers);

            //No splitting, if splitting is done, dxf file should be split before
            //using the statement
            InitProjections(proj);

            RaiseEventLogMessage(string.Format("Parsing DXF file {0}", filename), 
                EventLogLevel.Message);
            ParseDxfFile(filename);

            RaiseEventLogMessage("Processing DXF features...", EventLogLevel.Message);
            // Creates and appends the "all" cell if the list does not have one yet.
            GridCell firstCell = GridCell.FindLocation(cells, "all");
            ProcessDxfFeatures(firstCell);

            CheckValidProjection(firstCell);
        }

        /// <summary>
        /// "*" accepts every layer. Otherwise the ';'-separated names are later compared exactly,
        /// including case, through List.Contains.
        /// </summary>
        private void ParseAcceptedLayers(string acceptedLayers)
        {
            acceptedLayersList = new List<string>();

            if (acceptedLayers == "*")
            {
                acceptAllLayers = true;
                return;
            }

            acceptAllLayers = false;
            string[] layers = acceptedLayers.Split(new char[] { ';' });
            foreach (string layer in layers)
            {
                acceptedLayersList.Add(layer);
            }
        }



        private void ProcessDxfFeatures(GridCell cell)
        {
            blockDict = new Dictionary<string, List<BaseFeature>>();
            List<BaseFeature> currentBlock = null;
            bool inBlock = false;
            EvviRex.ObjectModel3D.Vector3d blockPosition = null;
            int progressCount = 0;
            int i=0;
            foreach (DxfFeature feat in features)
            {
                i++;
                // A progress message is sent only after more than 100000 features since the last
                // one. The first message comes at feature 100001.
                if (progressCount + 100000 < i)
                {
                    RaiseProgressMessage((double)i / (double)features.Count,
                        "Importing DXF");
                    progressCount = i;
                }

                if (feat is DxfBlock)
                {
                    DxfBlock block = feat as DxfBlock;
                    inBlock = true;
                    // CreateBlock uses Dictionary.Add, so a second block with the same name throws
                    // ArgumentException.
                    currentBlock = CreateBlock(block.GetBlockName());
                    blockPosition = block.GetBasePoint();
                }

                if (feat is DxfEndBlk)
                {
                    inBlock = false;
                }

                // The layer filter applies to each entity inside a block, not to the block as a
                // whole.
                if (acceptAllLayers || acceptedLayersList.Contains(feat.GetLayer()))
                {
                    if (inBlock)
                    {
                        List<BaseFeature> feats = feat.GetGeometries(polylineAsPolygon);
                        foreach (BaseFeature feat2 in feats)
                        {
                            // Shifts the block content so its base point sits at the origin. With
                            // base point (10,5), a vertex at (12,7) becomes (2,2).
                            currentBlock.Add(feat2.Copy(-1.0 * blockPosition));
                        }
                    }
                }
            }

            i = 0;
            foreach (DxfFeature feat in features)
            {
                i++;
                if (progressCount + 100000 < i)
                {
                    RaiseProgressMessage((double)i / (double)features.Count,
                        "Importing DXF");
                    progressCount = i;
                }

                if (feat is DxfBlock)
                {
                    inBlock = true;
                }
                if (feat is DxfEndBlk)
                {
                    inBlock = false;
                }
                // Inserts are placed whatever their own layer is and whether or not they sit
                // inside a block definition. The blocks they refer to were already collected in
                // the first pass.
                if (feat is DxfInsert)
                {
                    DxfInsert insert = feat as DxfInsert;
                    string blockName = insert.GetBlockName();
                    Vector3d offset = insert.GetOffset();
                    double rotAngle = insert.GetRotationAngle();
                    Vector3d scale = insert.GetScale();
                    // An insert that names an unknown block is logged as a warning and contributes
                    // nothing.
                    if (blockDict.ContainsKey(blockName))
                    {
                        foreach (BaseFeature feat2 in blockDict[blockName])
                        {
                            // Each insert takes its own copy of the block features, which is then
                            // optimized and reprojected.
                            BaseFeature placed = feat2.Copy(offset, rotAngle, scale);
                            placed.Optimize();
                            if (placed.NumberOfVertices() > 0)
                            {
                                ReProjectFeature(placed);
                                placed.SetFileAttribute(fromFile);
                                cell.Features.Add(placed);
                            }
                        }
                    }
                    else
                    {
                        RaiseEventLogMessage(string.Format("Could not find block with name {0}", 
                            blockName), EventLogLevel.Warning);
                    }
                }
                else if (acceptAllLayers || acceptedLayersList.Contains(feat.GetLayer()))
                {
                    List<BaseFeature> feats = feat.GetGeometries(polylineAsPolygon);
                    // Entities inside block definitions were already captured in the first pass,
                    // so they are not added here directly.
                    if (!inBlock)
                    {
                        foreach (BaseFeature feat2 in feats)
                        {
                            feat2.Optimize();
                            if (feat2.NumberOfVertices() > 0)
                            {
                                ReProjectFeature(feat2);
                                feat2.SetFileAttribute(fromFile);
                                cell.Features.Add(feat2);
                            }
                        }
                    }
                }
            }
            // i counts every parsed DXF entity, while the first number counts the geometries in
            // the cell.
            RaiseEventLogMessage(string.Format("Created {0} geometries out of {1} features",
                cell.Features.Count, i),
                                EventLogLevel.Message);
        }

        private List<BaseFeature> CreateBlock(string blockName)
        {
            List<BaseFeature> list = new List<BaseFeature>();
            blockDict.Add(blockName, list);
            return list;
        }

        private void ParseDxfFile(string filename)
        {
            features = new List<DxfFeature>();
            using (StreamReader sr = new StreamReader(filename))
            {
                long lastOctet = 0;
                while (!sr.EndOfStream)
                {
                    // Progress uses the underlying stream's byte position. StreamReader reads
                    // ahead in buffers, so that position can run ahead of the lines actually
                    // consumed.
                    if (lastOctet + 100000 < sr.BaseStream.Position)
                    {
                        RaiseProgressMessage((double)sr.BaseStream.Position / 
                            (double)sr.BaseStream.Length,
                            "Reading DXF file");
                        lastOctet = sr.BaseStream.Position;
                    }
                    DxfCommand dxf = new DxfCommand();
                    // Each step reads a pair of lines. A code line that is not a number makes
                    // Convert.ToInt32 throw FormatException. A file that ends after a code line
                    // makes ReadLine return null, and Trim then throws.
                    dxf.Id = Convert.ToInt32(sr.ReadLine());
                    dxf.Value = sr.ReadLine().Trim();

                    AddDxfCommand(dxf);

                }
                sr.Close();
            }
        }

        private void AddDxfCommand(DxfCommand dxf)
        {
            // VERTEX records do not start a new entity. They stay attached to the current one, so
            // a polyline keeps its vertices.
            if (dxf.Id == 0 && dxf.Value != "VERTEX")
            {
                currentFeature = DxfFeature.CreateDxfFeature(dxf.Value);
                if (currentFeature != null)
                {
                    features.Add(currentFeature);
                }
            }

            // The code-0 record itself is also handed to the new feature.
            if (currentFeature != null)
                currentFeature.AddCommand(dxf);

        }

    }
}
