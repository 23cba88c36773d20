using System.Collections.Generic;

namespace EvviRex.Utils.FS;

/// <summary>
/// It has methods to read values from an aircraft config file.
/// </summary>
public class AircraftCfg : CfgParser
{
    private bool stationNamesAppended;
    /// <summary>
    /// Parses the file only if it exists. Otherwise the instance has no groups, and every getter
    /// returns an empty list or null.
    /// </summary>
    public AircraftCfg(string filename)
        : base(filename)
    { }

    /// <summary>
    /// Parses the given lines instead of reading a file. The filename is kept only for GetPath.
    /// </summary>
    public AircraftCfg(string filename, string[] content)
        : base(filename, content)
    { }

    /// <summary>
    /// Gets the camera definition.
    /// </summary>
    /// <returns>A list of cameras as CfgGroup.</returns>
    public List<CfgGroup> GetCameraDefinitions()
    {
        // Matches every group whose name contains this text, so numbered groups such as
        // cameradefinition.0 and cameradefinition.1 all come back in file order.
        return FindGroups("cameradefinition.");
    }

    /// <summary>
    /// Gets the exits.
    /// </summary>
    /// <returns>A list of exits as CfgLine.</returns>
    public List<CfgLine> GetExits()
    {
        // The item name is matched as a substring, so exit.0, exit.1 and so on all match inside
        // the exits group.
        return GetItemListFromGroup("exits", "exit.");
    }

    /// <summary>
    /// Gets the lights.
    /// </summary>
    /// <returns>A list of lights as CfgLine.</returns>
    public List<CfgLine> GetLights()
    {
        return GetItemListFromGroup("lights", "light.");
    }

    /// <summary>
    /// Gets the contact points.
    /// </summary>
    /// <returns>A list of contact points as CfgLine.</returns>
    public List<CfgLine> GetContactPoints()
    {
        return GetItemListFromGroup("contact_points", "point.");
    }

    /// <summary>
    /// Gets the fuel tanks.
    /// </summary>
    /// <returns>A list of fuel tanks as CfgLine.</returns>
    public List<CfgLine> GetFuelTanks()
    {
        List<CfgLine> collector = new();

        // The result is ordered by kind: all center lines, then left, right and external. Each
        // kind is a substring match, so "center" also catches center2 and similar names.
        collector.AddRange(GetItemListFromGroup("fuel", "center"));
        collector.AddRange(GetItemListFromGroup("fuel", "left"));
        collector.AddRange(GetItemListFromGroup("fuel", "right"));
        collector.AddRange(GetItemListFromGroup("fuel", "external"));

        return collector;
    }

    /// <summary>
    /// Gets the position of the main rotor (center of rotation). 
    /// </summary>
    /// <returns>A CfgLine item if mainrotor is defined in the cfg file, otherwise null.</returns>
    public CfgLine? GetMainRotor()
    {
        // Exact name match. Returns null when either the group or the line is missing.
        return GetItemFromGroup("mainrotor", "position");
    }

    /// <summary>
    /// Gets the position of the secondary rotor (center of rotation). 
    /// </summary>
    /// <returns>A CfgLine item if secondaryrotor is defined in the cfg file, otherwise null.</returns>
    public CfgLine? GetSecondaryRotor()
    {
        return GetItemFromGroup("secondaryrotor", "position");
    }

    /// <summary>
    /// Gets the station loads.
    /// </summary>
    /// <returns>A list of station loads as CfgLine.</returns>
    public List<CfgLine> GetStationLoads()
    {
        // add station name from group station_name
        List<CfgLine> loadList = GetItemListFromGroup("weight_and_balance", "station_load");
        // Names are paired with loads by their position in the file, not by any index in their
        // names. A load with no matching name keeps its content unchanged. For example, load
        // content "x" with name "pilot" becomes "x, pilot".
        List<CfgLine> nameList = GetItemListFromGroup("weight_and_balance", "station_name");
        if (stationNamesAppended)
        {
            return loadList;
        }
        for (int i = 0; i < loadList.Count; i++)
        {
            if (nameList.Count > i)
            {
                var line = loadList[i];
                // This changes the line object held by the group itself, so the appended name is
                // visible through later lookups too.
                line.Content = $"{line.Content}, {nameList[i].Content}";
            }
        }
        stationNamesAppended = true;
        return loadList;
    }

    /// <summary>
    /// Gets the engines.
    /// </summary>
    /// <returns>A list of engines as CfgLine.</returns>
    public List<CfgLine> GetEngines()
    {
        return GetItemListFromGroup("generalenginedata", "engine.");
    }

    /// <summary>
    /// Gets the smoke systems.
    /// </summary>
    /// <returns>A list of smoke systems as CfgLine.</returns>
    public List<CfgLine> GetSmokeSystems()
    {
        return GetItemListFromGroup("smokesystem", "smoke.");
    }

    /// <summary>
    /// Gets the models.
    /// </summary>
    /// <returns>A list of model names as string.</returns>
    public List<string> GetModels()
    {
        // Returns distinct model values across all fltsim groups, in order of first occurrence.
        List<string> collector = GetItemFromGroupsAsString("fltsim.", "model");
        if (collector.Count == 0)
        {
            // An empty string stands for the default model. GetLiveries("") then selects the
            // fltsim groups that have no model line.
            collector.Add(string.Empty); // no model is default
        }

        return collector;
    }

    /// <summary>
    /// Gets the liveries for a model.
    /// </summary>
    /// <param name="model">The model name.</param>
    /// <returns>A list of liveries as string.</returns>
    public List<string> GetLiveries(string model)
    {
       // Model names compare exactly. Parsing lower-cases all text, so the model argument must be
       // lower case to match.
       return GetItemFromGroupsFilterAsString("fltsim.", "model", model, "texture");
    }

    /// <summary>
    /// Gets the reference datum of the center of gravity of the aircraft.
    /// </summary>
    /// <returns>A CfgLine item if reference_datum_position is defined in the cfg file, otherwise null.</returns>
    public CfgLine? GetReferenceDatum()
    {
        return GetItemFromGroup("weight_and_balance", "reference_datum_position");
    }

    /// <summary>
    /// Gets the empty weight center of gravity of the aircraft.
    /// </summary>
    /// <returns>A CfgLine item if empty_weight_cg_position is defined in the cfg file, otherwise null.</returns>
    public CfgLine? GetEmptyWeightCG()
    {
        return GetItemFromGroup("weight_and_balance", "empty_weight_cg_position");
    }

    /// <summary>
    /// Gets the deflection limits, defined in the cfg file.
    /// </summary>
    /// <returns>A dictionary of limits per control.</returns>
    public Dictionary<string, double> GetDeflectionLimits()
    {
        // Takes every line in airplane_geometry whose name contains _limit, e.g.
        // elevator_up_limit.
        List<CfgLine> lines = GetItemListFromGroup("airplane_geometry", "_limit");
        Dictionary<string, double> collector = new();

        foreach (var line in lines)
        {
            // When a name appears more than once, the first occurrence wins.
            if (!collector.ContainsKey(line.Name))
            {
                collector.Add(line.Name, Converter.ToDouble(line.Content, 0.0, true));
            }
        }

        return collector;
    }
}
