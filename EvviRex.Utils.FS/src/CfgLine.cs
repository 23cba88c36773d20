using System;

namespace EvviRex.Utils.FS;

/// <summary>
/// It represents a line in a CFG group.
/// </summary>
public class CfgLine
{
    /// <summary>
    /// Gets or sets the name of the line.
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// Gets or sets the content of the line.
    /// </summary>
    public string Content { get; set; } = null!;

    /// <summary>
    /// Initializes a new instance of the <see cref="CfgLine"/> class.
    /// </summary>
    /// <param name="line">The line, a name and the content, string.</param>
    public CfgLine(string line)
    {
        // Empty parts are removed, so consecutive '=' do not produce empty names or contents.
        string[] values = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
        if (values.Length > 0)
        {
            Name = values[0].Trim();
            if (values.Length == 1)
            {
                Content = string.Empty;
                return;
            }

            // Strips spaces and double quotes at both ends: title = "Cessna" gives Cessna.
            Content = values[1].Trim(new Char[] { ' ', '"' });
        }
    }
}
