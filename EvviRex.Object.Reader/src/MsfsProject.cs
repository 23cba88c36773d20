using System.Xml;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.Mdl_Bgl;
using XmlReader = EvviRex.Object.Reader.Mdl_Bgl.XmlReader;

namespace EvviRex.Object.Reader;

/// <summary>
/// reads an MSFS for store/own model designer project reader
/// </summary>
public class MsfsProject : ObjectReader
{
    /// <summary>
    /// the scenery to be returned
    /// </summary>
    private Scenery? _scenery;

    /// <summary>
    /// base folder of the project
    /// </summary>
    private string? _baseFolder;

    /// <summary>
    /// reader for the BGL xml files
    /// </summary>
    private readonly XmlReader _xmlReader;

    /// <summary>
    /// reader for the MDL xml files
    /// </summary>
    private readonly ModelXmlReader _modelXmlReader;
    
    /// <summary>
    /// reader for the CFG files
    /// </summary>
    private readonly CfgReader _cfgReader;

    internal MsfsProject(XmlReader xmlReader, ModelXmlReader modelXmlReader, CfgReader cfgReader) : base(
        false,
        ["xml"],
        ["MSFS project XML"],
        [ShortFormat.XML_PROJECT],
        [],
        false,
        TextureLayoutStyle.MSFS, false, false)
    {
        _xmlReader = xmlReader;
        _modelXmlReader = modelXmlReader;
        _cfgReader = cfgReader;
    }

    #region Format specific methods
    /// <inheritdoc />
    public override bool CanRead(string filename)
    {
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            using FileStream fs = new(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            xmlDoc.Load(fs);
            return xmlDoc.DocumentElement?.Name == "Project";
        }
        catch
        {
            return false;
        }
            
    }
        
    /// <inheritdoc />
    internal override void CleanUp()
    {
        _scenery = null;
        _xmlReader.CleanUp();
        _modelXmlReader.CleanUp();
        _cfgReader.CleanUp();
    }

    /// <inheritdoc />
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    {
        _baseFolder = Path.GetDirectoryName(filename);
        _scenery = new Scenery();
        ProcessProjectXml(filename);
        RaiseLogEvent($"Read {_scenery.ObjectModelList.Count} object models, {_scenery.PlacementList.Count} object placements, {_scenery.EffectList.Count} effect placements", EventLogLevel.Information);
        return _scenery;
    }
    #endregion

    /// <summary>
    /// reads the project XML and adds the found elements into the object model
    /// </summary>
    /// <param name="filename">the main project to read</param>
    private void ProcessProjectXml(string filename)
    {
        using FileStream fs = new(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        XmlDocument document = new XmlDocument();
        document.Load(fs);
        XmlNodeList packageNodes = document.DocumentElement!.SelectNodes("Packages/*|Packages[not(*)]")!;
        foreach (XmlNode packageNode in packageNodes)
        {
            ProcessPackageXml(packageNode.InnerText);
        }
        fs.Close();
    }

    /// <summary>
    /// processes a package XML file
    /// </summary>
    /// <param name="packagePath">the package XML file</param>
    private void ProcessPackageXml(string packagePath)
    {
        using FileStream fs = new(Path.Combine(_baseFolder!, packagePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        XmlDocument document = new XmlDocument();
        document.Load(fs);
        XmlNode assetGroups = document.DocumentElement!.SelectSingleNode("AssetGroups")!;
        foreach (XmlNode assetGroup in assetGroups.ChildNodes)
            ProcessAssetGroup(assetGroup);
        fs.Close();
    }

    /// <summary>
    /// processes a single asset group
    /// </summary>
    /// <param name="group">the asset group to process</param>
    private void ProcessAssetGroup(XmlNode group)
    {
        string type = group.SelectSingleNode("Type")!.InnerText;
        switch (type)
        {
            case "ModelLib":
                ProcessModellib(group.SelectSingleNode("AssetDir")!.InnerText);
                break;
            case "BGL":
                ProcessBgl(group.SelectSingleNode("AssetDir")!.InnerText);
                break;
            case "SimObject":
                ProcessSimObject(group.SelectSingleNode("AssetDir")!.InnerText);
                break;
            case "Copy":
                break;
            case "MarketplaceData":
                break;
            default:
                RaiseLogEvent("Unsupported asset group type " + type, EventLogLevel.Warning);
                break;
        }
    }

    /// <summary>
    /// processes a single model lib folder
    /// </summary>
    /// <param name="modellibPath">folder to process</param>
    private void ProcessModellib(string modellibPath)
    {
        string[] directories = Directory.GetDirectories(Path.Combine(_baseFolder!, modellibPath), "*", SearchOption.TopDirectoryOnly);
        foreach (string directory in directories)
            ProcessModelLibFolder(directory);
    }

    /// <summary>
    /// processes all Xml files in a single folder
    /// </summary>
    /// <param name="folder">the folder to process</param>
    private void ProcessModelLibFolder(string folder)
    {
        string[] xmlFiles = Directory.GetFiles(folder, "*.xml", SearchOption.TopDirectoryOnly);
        foreach (string xmlFile in xmlFiles)
        {
            if (_modelXmlReader.CanRead(xmlFile))
            {
                Scenery fragment = _modelXmlReader.Read(xmlFile, null);
                _scenery!.InsertScenery(fragment);
            }
                
        }
    }

    /// <summary>
    /// processes a bgl folder to extract object models and object model placements
    /// </summary>
    /// <param name="bglPath">the bgl folder</param>
    private void ProcessBgl(string bglPath)
    {
        string[] xmlFiles = Directory.GetFiles(Path.Combine(_baseFolder!, bglPath), "*.xml", SearchOption.TopDirectoryOnly);
        foreach (string xmlFile in xmlFiles)
        {
            if (_xmlReader.CanRead(xmlFile))
            {
                Scenery fragment = _xmlReader.Read(xmlFile, null);
                _scenery!.InsertScenery(fragment);
            }
        }
    }

    /// <summary>
    /// processes a sim object folder to extract model placements
    /// </summary>
    /// <param name="simObjectPath">the sim object path</param>
    private void ProcessSimObject(string simObjectPath)
    {
        string aircraftPath = Path.Combine(_baseFolder!, simObjectPath);
        string aircraftCfg = Path.Combine(aircraftPath, "aircraft.cfg");
        if (!File.Exists(aircraftCfg))
            aircraftCfg = Path.Combine(aircraftPath, "sim.cfg");
        if (!File.Exists(aircraftCfg))
            return;
        Scenery fragment = ((ObjectReader)_cfgReader).Read(aircraftCfg, null);
        _scenery!.InsertScenery(fragment);
    }

}
