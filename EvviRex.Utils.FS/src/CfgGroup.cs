using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Utils.FS;

/// <summary>
/// It represents the basic structure of an aircraft config file.
/// A CFG-file consists of groups with lines.
/// </summary>
public class CfgGroup
{
    private readonly List<CfgLine> mLines;

    /// <summary>
    /// Gets or sets the name of the group.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CfgGroup"/> class.
    /// </summary>
    /// <param name="line">The line name of the group.</param>
    public CfgGroup(string line)
    {
        mLines = new();
        // Trims brackets, spaces and tabs at both ends: "[fltsim.0]" becomes "fltsim.0".
        string result = line.Trim(new Char[] { '[', ']', ' ', '\t' });
        Name = result;
    }

    public void AddLine(string lineString)
    {
        CfgLine cfgLine = new CfgLine(lineString);
        // Name stays null only when the split yields no parts, e.g. "=". Such lines are dropped.
        if (cfgLine.Name != null)
        {
            mLines.Add(cfgLine);
        }
    }

    /// <summary>
    /// Finds the specified item line in the group.
    /// </summary>
    /// <param name="itemName">The item name in the group.</param>
    /// <returns>CfgLine containing the line content, otherwise null.</returns>
    public CfgLine FindLine(string itemName)
    {
        // Exact, case-sensitive match that returns the first hit, or null when there is none.
        return mLines.Find(line => line.Name == itemName);
    }

    /// <summary>
    /// Finds the specified item lines in the group.
    /// </summary>
    /// <param name="itemName">The item name in the group.</param>
    /// <returns>List of lines containing the line contents.</returns>
    public List<CfgLine> FindLines(string itemName)
    {
        // Substring match, so "light." matches every numbered light line.
        return mLines.Where(line => line.Name.Contains(itemName)).ToList();
    }
}
