using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectWriter;
using EvviRex.ObjectEditor;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
  /// <summary>
  /// The procstep to export the ground polygon to BGL file.
  /// </summary>
  public class ExportBGLGP : ProcStep
  {
    private BGLGpWriter bglWriter;

    /// <summary>
    /// Returns the name of the procstep
    /// </summary>
    /// <returns>the name of the procstep</returns>
    public override string Name()
    {
      return "EXPORTBGLGP";
    }

    /// <summary>
    /// Returns contains an example of the textline for the procstep.
    /// </summary>
    /// <returns>Contains an example of the textline for the procstep.</returns>
    public override string SampleLine()
    {
      return "EXPORTBGLGP|altitude|filename";
    }

    /// <summary>
    /// Returns a desciption of the procstep
    /// </summary>
    /// <returns>a desciption of the procstep</returns>
    public override string DescriptionText()
    {
      return "Export the created ground polygons to the given filename" +
        Environment.NewLine +
        "The altitude of the airport needs to be specified in meters";
    }

    /// <summary>
    /// Returns the current status of the procstep
    /// </summary>
    /// <returns>the current status of the procstep</returns>
    public override ProcStepStatus Status()
    {
      return ProcStepStatus.Experimental;
    }

    /// <summary>
    /// Return the procstep that this procstep is replaced by
    /// </summary>
    /// <returns></returns>
    public override string DepricatedReplacedBy()
    {
      return string.Empty;
    }

    /// <summary>
    /// Clean the data contructed for a procstep when the grid is set to a new value
    /// </summary>
    public override void Clean()
    {
      bglWriter = null;
    }

    /// <summary>
    /// Returns the minimum number of required attributes of the procstep
    /// </summary>
    /// <returns>the minimum number of required attributes of the procstep</returns>
    public override int MinimumAttributes()
    {
      return 2;
    }

    /// <summary>
    /// Returns the maximum number of attributes of the procstep
    /// </summary>
    /// <returns>the maximum number of attributes of the procstep</returns>
    public override int MaximumAttributes()
    {
      return 2;
    }

    /// <summary>
    /// Returns the Grid requirement for the split tiles to use.
    /// </summary>
    /// <returns>the Grid requirement for the split tiles to use.</returns>
    public override SplitGridRequirement GetSplitGridRequirement()
    {
      return SplitGridRequirement.None;
    }


    /// <summary>
    /// Get the desired attribute type of the indicated index. 
    /// </summary>
    /// <param name="attributeNum">The index of the attribute.</param>
    /// <returns>the desired attribute type of the indicated index. </returns>
    public override AttributeType GetAttributeType(int attributeNum)
    {
      switch (attributeNum)
      {
        case 0:
          return AttributeType.Number;
        case 1:
          return AttributeType.String;

        default:
          return AttributeType.None;
      }
    }

    /// <summary>
    /// Process the procstep
    /// </summary>
    /// <param name="cells">The gridcells that and are to be processed.</param>
    /// <param name="arguments">The initial arguments as passed in from a *.scen file.</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
      bglWriter = new BGLGpWriter();

      ObjectWriterSettings writerSettings = new ObjectWriterSettings();
      writerSettings.KeepSCA = true;

      // Argument 0 is the airport altitude in meters and argument 1 is the output path, which may
      // be quoted.
      double alti = Utils.Converter.ToDouble(arguments[0]);
      string filename = StripQuotes(arguments[1]);

      RaiseEventLogMessage(string.Format("Exporting to file {0}", filename), EventLogLevel.Information);

      Scenery finalScen = new Scenery();

      foreach (GridCell gp in cells)
      {
        ObjectModel3D.ObjectModel om = gp.GroundPolyScenery.ActiveObjectModel;
        // Uses only the first placement of the model in each cell.
        ObjectPlacement ob = gp.Scenery.GetPlacementList(om)[0];

        om.OptimizeSceneGraph();

        if (om.ModelPartList.Count > 0)
        {
          ObjectEditor.RefPointMover mover = new RefPointMover(gp.Scenery, om);

          // Lifts the model to airport altitude and recentres its reference point on the
          // placement; the last 0.01 lift keeps it just above the ground.
          om.Move(0, 0, alti);
          mover.MoveAndCenter(new Vector3d(ob.Longitude, ob.Latitude, alti),true);
          om.Move(0, 0, 0.01);

          finalScen.AddItem(om);
          finalScen.AddItem(ob);
        }
      }

      if (finalScen.ObjectModelList.Count > 0)
      {

        List<string> materials = FindMaterials(finalScen.ObjectModelList);

        // Defaults throughout: no seasonal textures, one visibility entry mapping 0 to 1000, and
        // every material at layer priority 0.
        bglWriter.SetSeasonDates(new SeasonSettings());

        Dictionary<string, bool> seasonTextures = new Dictionary<string,bool>();
        // Materials are already unique, so Add cannot throw on a duplicate key.
        foreach (string mat in materials)
          seasonTextures.Add(mat, false);

        bglWriter.SetSeasonTextureDict(seasonTextures);

        Dictionary<int,int> visibilityDict = new Dictionary<int,int>();
        visibilityDict.Add(0, 1000);
        bglWriter.SetVisibilityDict(visibilityDict);

        Dictionary<string,int> layerPriority = new Dictionary<string,int>();
        foreach (string mat in materials)
          layerPriority.Add(mat, 0);

        bglWriter.SetLayerPriority(layerPriority);

        bglWriter.Write(filename, finalScen);
      }
      else
        RaiseEventLogMessage("No objects to be written", EventLogLevel.Warning);
    }

    /// <summary>
    /// Collects distinct material display names across all models, keeping first-seen order.
    /// </summary>
    private List<string> FindMaterials(IList<ObjectModel3D.ObjectModel> objs)
    {
      List<string> materials = new List<string>();
      foreach (ObjectModel3D.ObjectModel om in objs)
      {
        foreach (Material mat in om.MaterialList)
        {
          if (!materials.Contains(mat.DisplayName))
            materials.Add(mat.DisplayName);
        }
      }
      return materials;
    }

  }
}
