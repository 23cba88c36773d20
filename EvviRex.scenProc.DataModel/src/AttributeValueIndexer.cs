/*
 * Turns layer names and file paths into small integer indices held in two lists that live for the
 * whole process, and turns indices back into strings. The single instance is created on first
 * access of Instance. Entries are never removed, so an index handed out stays valid.
 */
namespace EvviRex.scenProc.DataModel;

public class AttributeValueIndexer
{
    private static AttributeValueIndexer instance;
    private readonly List<string> fileList;
    private readonly List<string> layerList;

    private AttributeValueIndexer()
    {
        fileList = new List<string>();
        layerList = new List<string>();
    }

    public static AttributeValueIndexer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AttributeValueIndexer();
            }
            return instance;
        }
    }

    /// <summary>
    /// Returns the position of an existing name, or appends the name and returns Count - 1. For
    /// example, the first layer ever registered gets 0 and the next new one gets 1.
    /// </summary>
    public int GetLayerIndex(string layer)
    {
        if (layerList.Contains(layer))
        {
            return layerList.IndexOf(layer);
        }
        layerList.Add(layer);
        return layerList.Count - 1;
    }

    public string GetLayerValue(int index)
    {
        return layerList[index];
    }

    public int GetFileIndex(string file)
    {
        if (fileList.Contains(file))
        {
            return fileList.IndexOf(file);
        }
        fileList.Add(file);
        return fileList.Count - 1;
    }

    public string GetFileValue(int index)
    {
        return fileList[index];
    }
}
