/*
 * Replaces the objects placed in each cell with one merged object. For every cell that has
 * placements, a SceneBuilder gets the optional library BGL files and the cell's scenery, then
 * generates a combined scenery. The option flags from argument 1 are forced onto that result's
 * first placement. The cell's scenery is then cleared and refilled with the result. Cells run in
 * parallel, and each builds its own builder and object reader.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.scenProc.DataModel;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Object;

namespace EvviRex.scenProc.Steps
{
    public class MergeScene : ProcStep
    {
        public MergeScene() : base("MergeScene",
            "Merge all XML placement and objects in the cell into one single object.",
            new[] { 0, 1, 2 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(Arguments.StepArgumentType.String, "libraries", "Optional, list of library objects to load objects from.");
            AddArgumentDefinition(Arguments.StepArgumentType.XMLObjectOptions, "options",
                "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Both arguments are optional. With none, no library files are loaded and every option
            // flag stays false.
            string[] libraries = new string[] { };
            if (arguments.Length > 0)
            {
                // Empty entries are dropped, so "a.bgl;;b.bgl;" yields exactly two files.
                libraries = arguments[0].Split(new[] { ';' },
                                                System.StringSplitOptions.RemoveEmptyEntries);
            }

            /* Process options. */
            bool noAutogenSuppression = false;
            bool noShadow = false;
            bool noCrash = false;
            bool noZWrite = false;
            bool noZTest = false;
            bool noFog = false;
            if (arguments.Length > 1)
            {
                // Each flag is a plain substring test on the options text. For example, "NOSHADOW
                // NOFOG" turns on only those two flags.
                noAutogenSuppression = arguments[1].Contains("NOAUTOGENSUPPRESSION");
                noCrash = arguments[1].Contains("NOCRASH");
                noZWrite = arguments[1].Contains("NOZWRITE");
                noShadow = arguments[1].Contains("NOSHADOW");
                noZTest = arguments[1].Contains("NOZTEST");
                noFog = arguments[1].Contains("NOFOG");
            }

            RaiseEventLogMessage("Starting merging scene", EventLogLevel.Information);
            RaiseProgressMessage(0, "Merging scene");

            Parallel.ForEach(cells, cell =>
            {
                // Cells without placements are left untouched.
                if (cell.Scenery.PlacementList.Count > 0)
                {
                    // A fresh reader from GetAllObjectReader is created per cell, so the parallel
                    // iterations share no builder or reader.
                    var newSceneBuilder = new SceneBuilder(GetAllObjectReader());
                    foreach (string libBglFile in libraries)
                    {
                        newSceneBuilder.AddBglFile(libBglFile);
                    }

                    newSceneBuilder.AddScenery(cell.Scenery);
                    Scenery resultScenery = newSceneBuilder.GenerateScene(false, true, false);

                    /* Force options onto first object. */
                    if (resultScenery.ActiveObjectModelFirstPlacement != null)
                    {
                        // Altitude above ground and both snapping flags are always switched off.
                        // Only the remaining six flags follow the options.
                        resultScenery.ActiveObjectModelFirstPlacement.AltIsAgl = false;
                        resultScenery.ActiveObjectModelFirstPlacement.SnapToGround = false;
                        resultScenery.ActiveObjectModelFirstPlacement.SnapToNormal = false;
                        resultScenery.ActiveObjectModelFirstPlacement.NoAutogenSuppresion = noAutogenSuppression;
                        resultScenery.ActiveObjectModelFirstPlacement.NoCrash = noCrash;
                        resultScenery.ActiveObjectModelFirstPlacement.NoZWrite = noZWrite;
                        resultScenery.ActiveObjectModelFirstPlacement.NoZTest = noZTest;
                        resultScenery.ActiveObjectModelFirstPlacement.NoShadow = noShadow;
                        resultScenery.ActiveObjectModelFirstPlacement.NoFog = noFog;
                    }

                    RaiseEventLogMessage(
                        string.Format("Merged {0} objects into scene, {1} objects skipped.", newSceneBuilder.PlacedObjects(),
                            newSceneBuilder.MissingObjects()), EventLogLevel.Information);

                    // The cell is cleared first, so the merged scenery replaces the original items
                    // instead of being added next to them.
                    cell.Scenery.ClearItems();
                    cell.Scenery.InsertScenery(resultScenery);
                }
            });

            RaiseEventLogMessage("Finished merging scene", EventLogLevel.Information);
            RaiseProgressMessage(1, "Merging scene");
        }

        /// <summary>
        /// One texture cache, built from a texture reader, a DDS loader and a texture searcher, is
        /// handed to both the processor factory and the reader factory.
        /// </summary>
        private static EvviRex.Interfaces.Interfaces.IAllObjectReader GetAllObjectReader()
        {
            var textureCache = new TextureCache(new AllTextureReader(), new DdsLoader(), new TextureSearcher());
            return new ObjectReaderFactory(new ObjectProcessorFactory(textureCache), textureCache).CreateAllReader();
        }
    }
}
