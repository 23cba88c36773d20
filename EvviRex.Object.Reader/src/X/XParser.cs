/*
 * Parses a brace-structured text file, line by line, into a tree of `XCommand` nodes. A line
 * starting with "xof" makes the root. A line containing " {" opens a child of the current command
 * and pushes the parent onto a stack. A line starting with "}" pops back to the parent, and any
 * other line adds arguments to the current command. Text after "//" is dropped before any of this
 * is decided.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.Object.Reader.X;

internal class XParser
{
    private Stack<XCommand> commandStack;

    private XCommand currentCommand;
    private XCommand rootCommand;
    private StreamReader xFile;

    public XCommand Read(string filename)
    {
        xFile = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        commandStack = new Stack<XCommand>();
        while (!xFile.EndOfStream)
            ReadNextLine();
        xFile.Close();

        return rootCommand;
    }

    private void ReadNextLine()
    {
        string line = xFile.ReadLine();
        line = line.Trim();
        // A "//" at position 0 makes the whole line a comment, so the line becomes empty and is
        // skipped.
        if (line.Contains("//"))
        {
            int index = line.IndexOf("//");
            if (index > 0)
                line = line.Substring(0, index);
            else
                line = string.Empty;
        }

        if (line.Length > 0)
        {
            if (line.StartsWith("xof"))
            {
                rootCommand = new XCommand();
                rootCommand.Command = "xof";
                // The arguments are taken from after the first four characters, which are "xof"
                // and one more character.
                AddArguments(rootCommand, line.Substring(4));
                currentCommand = rootCommand;
            }
            else
            {
                line = EnsureSpaceBeforeBracket(line);
                ProcessLine(line);
            }
        }
    }


    /// <summary>
    /// Inserts a space before a brace that is glued to its keyword, so that `ProcessLine` finds "
    /// {". For example, "Frame{" has its brace at index 5 and becomes "Frame {". A brace at index 0
    /// or 1 is left as it is.
    /// </summary>
    private static string EnsureSpaceBeforeBracket(string line)
    {
        int index = line.IndexOf("{");
        if (index > 1)
            if (line[index - 1] != ' ')
                line = line.Insert(index, " ");
        return line;
    }

    private void ProcessLine(string line)
    {
        if (line.Contains(" {"))
        {
            XCommand cmd = new XCommand();
            commandStack.Push(currentCommand);
            currentCommand.Children.Add(cmd);
            currentCommand = cmd;
            int index = line.IndexOf("{");
            AddCommand(currentCommand, line.Substring(0, index));
            // Text after the brace on the same line becomes the new command's arguments.
            if (index + 1 < line.Length)
                AddArguments(currentCommand, line.Substring(index + 1));

            // A block that opens and closes on one line returns straight to its parent.
            if (line.EndsWith("}"))
                currentCommand = commandStack.Pop();
        }
        else if (line.StartsWith("}"))
        {
            // An unmatched closing brace at the top level leaves the current command unchanged.
            if (commandStack.Count > 0)
                currentCommand = commandStack.Pop();
        }
        else
        {
            AddArguments(currentCommand, line);
        }
    }

    /// <summary>
    /// For example, "Frame Root " gives Command "Frame" and Name "Root". Any tokens after the
    /// second are ignored.
    /// </summary>
    private static void AddCommand(XCommand command, string line)
    {
        string[] sep = new[] { " ", "{", "\t" };
        string[] split = line.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
        command.Command = split[0];
        if (split.Length > 1)
            command.Name = split[1];
    }

    private static void AddArguments(XCommand command, string args)
    {
        // Turns "{ Root }" into "{Root}", so the reference stays a single token after splitting.
        if (args.StartsWith("{ ") && args.EndsWith(" }"))
        {
            args = args.Replace("{ ", "{");
            args = args.Replace(" }", "}");
        }

        // Splitting discards commas and semicolons. A quoted string broken by spaces is joined
        // again with single spaces, so `"my` and `file.bmp"` give `"my file.bmp"`.
        string[] sep = new[] { " ", ",", ";", "\t" };
        string[] split = args.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
        bool scanning = false;
        StringBuilder sb = new StringBuilder();
        foreach (string arg in split)
            if (scanning)
            {
                sb.Append($" {arg}");
                if(arg.EndsWith("\""))
                {
                    scanning = false;
                    command.Arguments.Add(sb.ToString());
                }
            }
            else if(arg.StartsWith("\"") && !arg.EndsWith("\"") )
            {
                scanning = true;
                sb.Clear();
                sb.Append(arg);
            }
            else
            {
                command.Arguments.Add(arg);
            }

        // A quote that is never closed still keeps the text collected so far.
        if(scanning)
            command.Arguments.Add(sb.ToString());
    }
}
