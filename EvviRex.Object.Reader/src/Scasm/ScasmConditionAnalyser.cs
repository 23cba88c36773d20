/*
 * Follows control flow through a list of parsed commands and records it as condition paths. There
 * is one root path from command 0, plus a child path for each conditional command reached; a child
 * begins at that command and continues at its label target. The constructor maps labels to
 * indices, walks the root path with ProcessPath, then keeps walking incomplete paths until none
 * remain, since walking a path can create new ones. GetConditionEnd and DoCallsOverlap then query
 * the finished paths, expanding them into flat command sequences with GetSubPathsContaining and
 * CreateSubPath.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Object.Reader.Scasm;

public class ScasmConditionAnalyser
{
    private readonly List<ScasmCommand> _commands;

    /// <summary>
    /// Maps each label command name (one starting with ':') to its index in _commands. It is filled
    /// before any path is walked, because ProcessPath resolves jump and call targets through it.
    /// </summary>
    private Dictionary<string, int> _labelIndexDict;

    public List<ScasmConditionPath> Paths { get; }
	    public ScasmConditionAnalyser(List<ScasmCommand> commands)
	    {
	        _commands = commands;
	        Paths = new List<ScasmConditionPath>();
	        FillLabelIndexDict();
	        // The root path has no parent and no pending return address (-1). It ends only at
	        // enda, an unmatched return, a ':' target, an unknown label or the end of the list.
	        ScasmConditionPath rootPath = new ScasmConditionPath(null, -1);
	        rootPath.AddCommand(0);
	        Paths.Add(rootPath);
	        ProcessPath(rootPath);
	        bool anyProcessed = true;
	        while (anyProcessed)
	        {
	            anyProcessed = false;
	            // After a pass that adds a path, the loop breaks and restarts, since Paths has
	            // grown and the lazy Where enumeration over it would throw on its next step.
	            // ProcessPath marks each path it walks Completed, so the outer loop ends once a
	            // pass finds no incomplete path.
	            foreach (ScasmConditionPath incompletePath in Paths.Where((ScasmConditionPath path) => !path.Completed))
	            {
	                bool pathAdded = ProcessPath(incompletePath);
	                anyProcessed = true;
	                if (pathAdded)
	                {
	                    break;
	                }
	            }
	        }
	    }

	    private void FillLabelIndexDict()
	    {
	        _labelIndexDict = new Dictionary<string, int>();
	        for (int i = 0; i < _commands.Count; i++)
	        {
	            // A duplicate label name makes Dictionary.Add throw ArgumentException.
	            if (_commands[i].Command.StartsWith(":"))
	            {
	                _labelIndexDict.Add(_commands[i].Command, i);
	            }
	        }
	    }

	    private bool ContainsPathWithStart(int start)
	    {
	        return Paths.Any((ScasmConditionPath path) => path.FirstCommand == start);
	    }

	    /// <summary>
	    /// Returns the last command of the path that begins at start, which is where a conditional
	    /// branch stopped: at its rejoin point with the parent or at its end. Returns -1 when no
	    /// path begins there.
	    /// </summary>
	    public int GetConditionEnd(int start)
	    {
	        return GetPathStarting(start)?.LastCommand ?? (-1);
	    }

	    /// <summary>
	    /// Returns true when either start appears in a sub-path expanded from the other. Otherwise
	    /// it returns true only if some sub-path from the first shares a command index with some
	    /// sub-path from the second.
	    /// </summary>
	    public bool DoCallsOverlap(int start1, int start2, int parent1, int parent2)
	    {
	        List<List<int>> subPathsContaining = GetSubPathsContaining(start1, parent1);
	        List<List<int>> subPathsContaining2 = GetSubPathsContaining(start2, parent2);
	        if (!subPathsContaining.Any((List<int> path1) => path1.Contains(start2)) && !subPathsContaining2.Any((List<int> path2) => path2.Contains(start1)))
	        {
	            return subPathsContaining.Any((List<int> path1) => subPathsContaining2.Any((List<int> path2) => path1.Any(path2.Contains)));
	        }

	        return true;
	    }

	    private ScasmConditionPath GetPathStarting(int start)
	    {
	        return Paths.FirstOrDefault((ScasmConditionPath path) => path.FirstCommand == start);
	    }

	    /// <summary>
	    /// Starts one sub-path for every path containing element. CreateSubPath may append further
	    /// forked sub-paths to the same list.
	    /// </summary>
	    private List<List<int>> GetSubPathsContaining(int element, int parent)
	    {
	        List<List<int>> subPaths = new List<List<int>>();
	        foreach (ScasmConditionPath path in Paths)
	        {
	            if (path.ContainsCommand(element))
	            {
	                List<int> subPath = new List<int>();
	                subPaths.Add(subPath);
	                CreateSubPath(subPaths, subPath, path, element, -1, parent);
	            }
	        }

	        return subPaths;
	    }

	    /// <summary>
	    /// Walks forward from start through path. At the path's end it climbs to the parent and
	    /// continues after the point where the child rejoined, because a child path's last entry is
	    /// that rejoin index. At each command that begins another path, a copy of the walk so far
	    /// forks into that path. One backward step is allowed per walk, unless it lands at or
	    /// before parent + 1: with previousCommand 10, parent 2 and command 4 the walk goes on, but
	    /// with parent 3 it stops.
	    /// </summary>
	    private void CreateSubPath(List<List<int>> subPaths, List<int> subPath, ScasmConditionPath path, int start, int previous, int parent)
	    {
	        bool backwardStepAllowed = true;
	        int previousCommand = previous;
	        int position = path.GetIndexOfCommand(start);
	        while (true)
	        {
	            position++;
	            if (position >= path.Length)
	            {
	                if (path.Parent == null)
	                {
	                    break;
	                }

	                int lastCommand = path.LastCommand;
	                path = path.Parent;
	                position = path.GetIndexOfCommand(lastCommand);
	                // The rejoin index is not in the parent path, so there is no position to
	                // continue from.
	                if (position == -1)
	                {
	                    break;
	                }

	                position++;
	                if (position >= path.Length)
	                {
	                    break;
	                }
	            }

	            int command = path.GetCommand(position);
	            if (command < previousCommand)
	            {
	                if (!backwardStepAllowed || command <= parent + 1)
	                {
	                    break;
	                }

	                backwardStepAllowed = false;
	            }

	            subPath.Add(command);
	            // Caps each sub-path at 21 entries, so looping flow cannot extend it without end.
	            if (subPath.Count > 20)
	            {
	                break;
	            }

	            foreach (ScasmConditionPath startingPath in Paths)
	            {
	                if (startingPath.FirstCommand == command)
	                {
	                    List<int> forkedSubPath = new List<int>();
	                    subPaths.Add(forkedSubPath);
	                    forkedSubPath.AddRange(subPath);
	                    // The forked walk starts at position 0 of startingPath, so it continues
	                    // with that path's branch target. Passing previousCommand makes the
	                    // backward-step check compare that target with the command before the
	                    // conditional.
	                    CreateSubPath(subPaths, forkedSubPath, startingPath, startingPath.FirstCommand, previousCommand, parent);
	                }
	            }

	            previousCommand = command;
	        }
	    }

	    /// <summary>
	    /// Extends path from its last entry by simulating execution. Calls push the next index and
	    /// jump to their label, returns pop that index, jumps follow their label, conditionals
	    /// spawn a child path and fall through, and other commands advance by one. Each reached
	    /// index is appended before the stop test, so the final entry can be the rejoin index in
	    /// the parent, -1 or int.MaxValue. Returns true if a new path was added to Paths.
	    /// </summary>
	    private bool ProcessPath(ScasmConditionPath path)
	    {
	        Stack<int> returnStack = new Stack<int>();
	        if (path.ParentReturn != -1)
	        {
	            returnStack.Push(path.ParentReturn);
	        }

	        bool result = false;
	        int index = path.LastCommand;
	        bool stop;
	        // Stops on a ':' target (int.MaxValue), an unknown label (-1), running past the last
	        // command, or reaching a command already in the parent path, where the branch merges
	        // back.
	        for (stop = ((index == int.MaxValue) || path.ParentContainsCommand(index) || index == -1); !stop; stop = ((stop || index >= _commands.Count || path.ParentContainsCommand(index)) || index == -1))
	        {
	            switch (_commands[index].Command.ToLower())
	            {
	                case "enda":
	                    stop = true;
	                    break;
	                case "return":
	                    // A return with a pending call resumes after that call; one with no
	                    // pending call ends the path.
	                    if (returnStack.Count > 0)
	                    {
	                        index = returnStack.Pop();
	                        break;
	                    }

	                    stop = true;
	                    break;
	                case "call":
	                case "call32":
	                case "layercall":
	                case "layercall32":
	                case "rotatedcall":
	                case "perspectivecall":
	                case "perspectivecall32":
	                case "pbhcall":
	                case "transformcall":
	                case "shadowvicall":
	                    returnStack.Push(index + 1);
	                    index = LabelToIndex(_commands[index].Arguments[0]);
	                    break;
	                case "jump":
	                case "jump32":
	                    index = LabelToIndex(_commands[index].Arguments[0]);
	                    break;
	                case "ifvres":
	                case "ifhres":
	                case "ifvarrange2":
	                case "ifvarrange3":
	                case "ifvsize":
	                case "ifhsize":
	                case "ifvarand":
	                case "ifvarrange":
	                case "vectorjump":
	                case "ifvis":
	                case "ifinf":
	                    {
	                        int target = LabelToIndex(_commands[index].Arguments[0]);
	                        // The child path records the conditional and its target, and takes the
	                        // innermost pending return address. It is added only if no path
	                        // already starts at this conditional, so revisiting the conditional
	                        // does not duplicate the branch. The current path then falls through
	                        // to the next command.
	                        ScasmConditionPath conditionPath = new ScasmConditionPath(path, (returnStack.Count > 0) ? returnStack.Peek() : (-1));
	                        conditionPath.AddCommand(index);
	                        conditionPath.AddCommand(target);
	                        if (!ContainsPathWithStart(index))
	                        {
	                            Paths.Add(conditionPath);
	                            result = true;
	                        }

	                        index++;
	                        break;
	                    }
	                default:
	                    index++;
	                    break;
	            }

	            if (!stop)
	            {
	                path.AddCommand(index);
	            }
	        }

	        path.Completed = true;
	        return result;
	    }

	    private int LabelToIndex(string label)
	    {
	        // A target of ":" alone maps to int.MaxValue, which ends the walk. An unknown label
	        // maps to -1.
	        if (!(label == ":"))
	        {
	            return _labelIndexDict.GetValueOrDefault(label, -1);
	        }

	        return int.MaxValue;
	    }
}
