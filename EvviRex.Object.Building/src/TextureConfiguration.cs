/*
 * Holds building textures in named groups and picks one either by group and index or at random.
 * Groups whose name starts with "__" are left out of the ungrouped pick and the total count, but
 * can still be asked for by name. Loading and saving go through TextureConfigurationXmlSerializer.
 */
using System.Collections.Generic;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

public class TextureConfiguration
{
    public Dictionary<string, List<BuildingTexture>> Textures { get; set; } = new();

    /// <summary>
    /// The group is created on first use.
    /// </summary>
    public void AddTexture(BuildingTexture buildingTexture, string category)
    {
        if (!HasGroup(category))
        {
            Textures.Add(category, new List<BuildingTexture>());
        }

        Textures[category].Add(buildingTexture);
    }

    /// <summary>
    /// The target group gets the texture even when the source group is missing or did not hold it.
    /// </summary>
    public void MoveTexture(BuildingTexture buildingTexture, string fromGroup, string toGroup)
    {
        if (HasGroup(fromGroup))
        {
            Textures[fromGroup].Remove(buildingTexture);
        }

        AddTexture(buildingTexture, toGroup);
    }

    public static bool IsValid(string filename)
    {
        return TextureConfigurationXmlSerializer.IsValid(filename);
    }

    public static TextureConfiguration Load(string filename)
    {
        TextureConfigurationXmlSerializer serializer = new TextureConfigurationXmlSerializer();
        return serializer.Load(filename);
    }

    public void Save(string filename)
    {
        TextureConfigurationXmlSerializer serializer = new TextureConfigurationXmlSerializer();
        serializer.Save(this, filename);
    }

    /// <summary>
    /// Indexes across all non-"__" groups as if they were concatenated in dictionary order. With
    /// groups A (3 textures) and B (2), index 4 skips A, giving offset 3, and returns B[1]. An
    /// index past the total returns null.
    /// </summary>
    private BuildingTexture GetTexture(int requestedIndex = -1)
    {
        int index = requestedIndex != -1 ? requestedIndex : GetRandomIndex();
        int offset = 0;
        foreach (var group in Textures)
        {
            if (!group.Key.StartsWith("__") && group.Value.Count + offset > index)
            {
                return group.Value[index - offset];
            }
            
            if (!group.Key.StartsWith("__"))
            {
                offset += group.Value.Count;
            }
        }

        return null;
    }

    public BuildingTexture GetTexture(string group, int requestedIndex = -1)
    {
        // A null or empty group name means a pick across all regular groups.
        if (string.IsNullOrEmpty(group))
        {
            return GetTexture(requestedIndex);
        }
        
        if (!HasGroup(group))
        {
            return null;
        }

        // A random pick from an empty group returns null, while an explicit index goes straight to
        // the list indexer.
        if (requestedIndex == -1 && TextureCount(group) == 0)
        {
            return null;
        }

        int index = requestedIndex != -1 ? requestedIndex : GetRandomIndex(group);
        return Textures[group][index];
    }

    public int GetRandomIndex(string group = "")
    {
        return RandomHelper.Instance.Next(0, string.IsNullOrEmpty(group) ? TotalTextureCount() : TextureCount(group));
    }

    public bool HasGroup(string group)
    {
        return Textures.ContainsKey(group);
    }

    private int TextureCount(string group)
    {
        return Textures[group].Count;
    }

    private int TotalTextureCount()
    {
        int totalTextureCount = 0;
        foreach (var group in Textures)
        {
            if (!group.Key.StartsWith("__"))
            {
                totalTextureCount += group.Value.Count;
            }
        }

        return totalTextureCount;
    }
}
