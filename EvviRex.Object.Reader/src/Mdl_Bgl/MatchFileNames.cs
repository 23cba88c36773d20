/*
 * Renames object models after their source files using an XML index: each ModelData entry's name
 * is converted to a GUID and mapped to its sourceFile's lowercase base name, and each model whose
 * Guid is found takes that name.
 */
using System.Xml;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class MatchFileNames
{
  private Dictionary<Guid, string> guidDict = null!;

  public void MatchNames(string xmlFile, IList<ObjectModel> objects)
  {
    FillGUIDDict(xmlFile);
    MatchObjectNames(objects);
  }

  private void FillGUIDDict(string xmlFile)
  {
    guidDict = new Dictionary<Guid, string>();
    var doc = new XmlDocument();
    doc.Load(xmlFile);
    var nodes = doc.DocumentElement?.SelectNodes("ModelData");
    if (nodes == null) return;
    foreach (XmlNode node in nodes)
    {
      var name = node.Attributes!.GetNamedItem("name");
      if (name == null) continue;
      var sourceFile = node.Attributes!.GetNamedItem("sourceFile");
      // Dictionary.Add throws on a repeated GUID; "Body.MDL" is stored as "body".
      guidDict.Add(new Guid(GuidConverter.FS2004toFSX(name.Value)),
                   Path.GetFileNameWithoutExtension(sourceFile!.Value).ToLower());
    }
  }

  private void MatchObjectNames(IList<ObjectModel> objects)
  {
    foreach (ObjectModel om in objects)
    {
      if (guidDict.ContainsKey(om.Guid))
      {
        om.Name = guidDict[om.Guid];
      }
    }
  }
}
