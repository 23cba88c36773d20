using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Utils.FS;

/// <summary>
/// It has methods to read values from a CFG file.
/// </summary>
public class CfgParser
{
    /// <summary>
    /// It represents all the groups in a CFG file, group by group.
    /// </summary>
    private readonly List<CfgGroup> mGroups;

    /// <summary>
    /// The current group, which activly reads data in a CFG file.
    /// </summary>
    private CfgGroup? activeGroup;

    private readonly string? cfgFile;

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<CfgGroup> Groups
    {
        get { return mGroups; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CfgParser"/> class,
    /// using a specified CFG filename.
    /// </summary>
    /// <param name="filename">The CFG file to be read.</param>
    public CfgParser(string filename)
    {
        // A missing file is not an error. The parser simply stays empty.
        mGroups = new();
        cfgFile = filename;
        if (File.Exists(filename))
        {
            ParseFile(filename);
        }
    }

    public CfgParser(string filename, string[] content)
    {
        mGroups = new();
        // Lines before the first [group] are ignored because no group is active yet.
        activeGroup = null;
        cfgFile = filename;

        foreach (string line in content)
        {
            ProcessLine(line);
        }
    }

    /// <summary>
    /// Strips a line of an eventual comment.
    /// </summary>
    private static string StripComment(string line)
    {
        int indexSlashes = line.IndexOf("//");
        int indexSemiColon = line.IndexOf(";");
        
        // Lines starting with === are separators and are dropped entirely.
        if (line.StartsWith("==="))
        {
            return string.Empty;
        }
        if (indexSlashes == 0 || indexSemiColon == 0)
        {
            // a complete comment line
            return string.Empty;
        }
        // Whichever of // and ; comes first ends the content.
        if (indexSlashes > 0 || indexSemiColon > 0)
        {
            int iMin;
            //the line has comment, which must be removed
            if (indexSlashes == -1)
            {
                iMin = indexSemiColon;
            }
            else if (indexSemiColon == -1)
            {
                iMin = indexSlashes;
            }
            else
            {
                iMin = Math.Min(indexSlashes, indexSemiColon); 
            }
            line = line.Substring(0, iMin).TrimEnd(' ', '\t');
        }

        return line;
    }

    /// <summary>
    /// Processes a line in the CFG file.
    /// Removes a comment and creates a new group, 
    /// a group being of type [XX], or reads an item line in a group.
    /// </summary>
    /// <param name="line"></param>
    private void ProcessLine(string line)
    {
        // remove spaces and tabs at the beginning
        line = line.Trim(new Char[] { ' ', '\t' }).ToLower();
        // remove the comment
        line = StripComment(line);
        if (line.Length > 0)
        {
            // A bracketed line opens a new group. Every later line belongs to it until the next
            // bracket line.
            if (line.StartsWith("["))
            {
                // beginning of a new group
                activeGroup = new CfgGroup(line);
                mGroups.Add(activeGroup);
            }
            else
            {
                // add the item to the group, if we get one
                if (activeGroup != null)
                {
                    activeGroup.AddLine(line);
                }
            }
        }
    }

    /// <summary>
    /// Parses a CFG-file.
    /// </summary>
    private void ParseFile(string filename)
    {
        StreamReader cfg = new(filename);
        // Reset so lines before the first group in this file are ignored.
        activeGroup = null;
        while (!cfg.EndOfStream)
        {
            string line = cfg.ReadLine()!;
            ProcessLine(line);
        }
        cfg.Close();
    }

    /// <summary>
    /// Finds an item in a group and returns the content as a string.
    /// </summary>
    /// <param name="groupName">The group, where the item is in.</param>
    /// <param name="itemName">The item to be searched in the group.</param>
    /// <returns>The content of the item, otherwise an empty string.</returns>
    internal string? GetItemFromGroupAsString(string groupName, string itemName)
    {
        CfgGroup? group = FindGroup(groupName);
        if (group != null)
        {
            CfgLine item = group.FindLine(itemName);
            if (item != null)
            {
                return item.Content;
            }
        }

        // Returns an empty string, not null, when the group or item is missing.
        return string.Empty;
    }

    /// <summary>
    /// Finds multiple items in a group and returns the contents as a list of strings.
    /// </summary>
    /// <param name="groupName">The name of the group, where the items are.</param>
    /// <param name="itemName">The item to be searched in the group.</param>
    /// <returns>A list of items containing the content.</returns>
    internal List<CfgLine> GetItemListFromGroup(string groupName, string itemName)
    {
        CfgGroup? group = FindGroup(groupName);
        if (group != null) 
        {
            return group.FindLines(itemName);
        }

        return new();
    }

    /// <summary>
    /// Finds an item in a group and returns the content.
    /// </summary>
    internal CfgLine? GetItemFromGroup(string groupName, string itemName)
    {
        CfgGroup? group = FindGroup(groupName);
        if (group != null)
        {
            CfgLine item = group.FindLine(itemName);
            if (item != null)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds a item in a group, which contains a part of its name.
    /// </summary>
    /// <param name="groupName">The group, which contains the item.</param>
    /// <param name="itemName">Part of the name of the item.</param>
    /// <returns>A list of strings with the content of the item.</returns>
    internal List<string> GetItemFromGroupsAsString(string groupName, string itemName)
    {
        List<string> collector = new();
        List<CfgGroup> groups = FindGroups(groupName);
        foreach (var group in groups)
        {
            CfgLine? item = group.FindLine(itemName);
            if (item != null)
            {
                // Duplicate contents are removed, keeping first-seen order.
                if (!collector.Contains(item.Content))
                {
                    collector.Add(item.Content);
                }
            }
        }

        return collector;
    }

    /// <summary>
    /// Finds a item in a group, which contains a part of its name.
    /// </summary>
    /// <param name="groupName">The group, which contains the item.</param>
    /// <param name="itemName">Part of the name of the item.</param>
    /// <returns>A list of strings with the content of the item.</returns>
    internal List<string> GetItemFromGroupsFilterAsString(string groupName, string filterName, string filterValue, string itemName)
    {
        List<string> collector = new();
        List<CfgGroup> groups = FindGroups(groupName);
        foreach (CfgGroup group in groups)
        {
            CfgLine? filter = group.FindLine(filterName);
            // && binds tighter than ||. A group matches when its filter line equals the value, or,
            // for an empty value, when it has no filter line at all.
            if (filter != null && filter.Content == filterValue || filter == null && filterValue == string.Empty)
            {
                CfgLine? item = group.FindLine(itemName);

                if (item != null)
                {
                    if (!collector.Contains(item.Content))
                    {
                        collector.Add(item.Content);
                    }
                }
            }
        }

        return collector;
    }

    /// <summary>
    /// Finds a group in the CFG-file.
    /// </summary>
    /// <param name="groupName">The name of the group.</param>
    /// <returns>The group with the name otherwise default.</returns>
    private CfgGroup? FindGroup(string groupName)
    {
        // Returns the first group with the exact name. Later groups with the same name are never
        // returned.
        foreach(CfgGroup group in mGroups)
        {
            if (group.Name == groupName)
            {
                return group;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds groups in the CFG-file.
    /// </summary>
    /// <param name="groupName">A string value found in a group.</param>
    /// <returns>A list of groups.</returns>
    public List<CfgGroup> FindGroups(string groupName)
    {
        List<CfgGroup> collector = new();
        foreach (CfgGroup group in mGroups)
        {
            // Substring match, so "fltsim." finds fltsim.0, fltsim.1 and so on.
            if (group.Name.Contains(groupName))
            {
                collector.Add(group);
            }
        }

        return collector;
    }

    /// <summary>
    /// Gets the path of the current cfg file.
    /// </summary>
    /// <returns>A path to the current cfg file.</returns>
    public string GetPath()
    {
        // Directory part of the filename exactly as it was given.
        return Path.GetDirectoryName(cfgFile)!;
    }
}
