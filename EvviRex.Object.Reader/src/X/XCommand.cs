/*
 * One node of the command tree built by `XParser`: a keyword, an optional name, its argument
 * tokens and its nested commands.
 */
using System.Collections.Generic;

namespace EvviRex.Object.Reader.X;

public class XCommand
{
    private readonly List<string> arguments;

    private readonly List<XCommand> children;

    public XCommand()
    {
        arguments = new List<string>();
        children = new List<XCommand>();
    }

    public string Command { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Returns the live list, which the parser fills in place.
    /// </summary>
    public List<string> Arguments
    {
        get { return arguments; }
    }

    public List<XCommand> Children
    {
        get { return children; }
    }
}
