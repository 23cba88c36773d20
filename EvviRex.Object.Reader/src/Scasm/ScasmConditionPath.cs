/*
 * Holds one control-flow path as an ordered list of command indices, linked to the path it
 * branched from and to the return address pending at that branch. ScasmConditionAnalyser appends
 * indices while walking and later reads them by position to expand sub-paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Object.Reader.Scasm;

public class ScasmConditionPath
{
    public ScasmConditionPath Parent { get; }

    public int ParentReturn { get; }

    public bool Completed { get; set; }

    /// <summary>
    /// FirstCommand, LastCommand, LowestCommand and HighestCommand throw on an empty path.
    /// </summary>
    public int FirstCommand => Path[0];

    public int LastCommand => Path[^1];

    public int LowestCommand => Path.Min();

    public int HighestCommand => Path.Max();

    public int Length => Path.Count;

    private List<int> Path { get; }
	    public ScasmConditionPath(ScasmConditionPath parent, int parentReturn)
	    {
	        Parent = parent;
	        ParentReturn = parentReturn;
	        Path = new List<int>();
	    }

	    public bool ParentContainsCommand(int index)
	    {
	        return Parent?.ContainsCommand(index) ?? false;
	    }

	    public bool ContainsCommand(int index)
	    {
	        return Path.Contains(index);
	    }

	    public void AddCommand(int index)
	    {
	        Path.Add(index);
	    }

	    /// <summary>
	    /// Returns the position of the first occurrence of a command index, or -1. GetCommand does
	    /// the reverse, taking a position and returning the index stored there.
	    /// </summary>
	    public int GetIndexOfCommand(int command)
	    {
	        return Path.IndexOf(command);
	    }

	    public int GetCommand(int index)
	    {
	        return Path[index];
	    }
}
