/*
 * Turns one line of script text into a command name plus an argument list. The constructor first
 * checks parenthesis balance with ValidCommand and removes a trailing ';' comment with
 * StripComment. It then splits the text inside the parentheses on spaces and tabs, keeping
 * bracketed and quoted parts whole. ToString rebuilds the line in a normalised "Name( a b )" form,
 * optionally cut short, and LineNumberComparison orders commands by the LineNumber a caller
 * assigns.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Object.Reader.Scasm;

public class ScasmCommand
{
	    public string Command
	    {
	        get;
	        set;
	    }

	    /// <summary>
	    /// Filled only by the constructor. It stays empty when the line has no parentheses, is
	    /// rejected by ValidCommand, or holds only a comment.
	    /// </summary>
	    public List<string> Arguments { get; }

	    public int LineNumber
	    {
	        get;
	        set;
	    }
	    /// <summary>
	    /// When ValidCommand rejects the line, or nothing remains after the comment is stripped,
	    /// Command is left null and Arguments stays empty.
	    /// </summary>
	    public ScasmCommand(string s)
	    {
	        Arguments = new List<string>();
	        if (ScasmCommand.ValidCommand(s))
	        {
	            s = StripComment(s);
	            if (s != string.Empty)
	            {
	                if (s.Contains("("))
	                {
	                    int parenIndex = s.IndexOf('(');
	                    Command = s.Substring(0, parenIndex).Trim();
	                    // Drops the closing parenthesis and the surrounding spaces. For example,
	                    // "Jump( :L1 )" gives Command "Jump" and argumentText ":L1".
	                    string argumentText = s.Substring(parenIndex + 1).Trim(')', ' ');
	                    int bracketDepth = 0;
	                    bool inQuotes = false;
	                    string argument = "";
	                    // Bracket depth and quote state matter only when the text has '[', ']' or
	                    // a quote, so the plain case uses a simple split below. For example, [a b]
	                    // "x y" 3 yields three arguments: [a b], "x y" and 3.
	                    if (argumentText.Contains("[") || argumentText.Contains("]") || argumentText.Contains("\""))
	                    {
	                        for (int i = 0; i < argumentText.Length; i++)
	                        {
	                            char c = argumentText[i];
	                            // The separator is appended first and removed by the Trim below,
	                            // so a split point never leaves whitespace in an argument.
	                            argument += c;
	                            switch (c)
	                            {
	                                case '[':
	                                    bracketDepth++;
	                                    break;
	                                case ']':
	                                    // An unmatched ']' is ignored rather than driving the
	                                    // depth negative, which would block every later split
	                                    // because splits need depth 0.
	                                    if (bracketDepth > 0)
	                                    {
	                                        bracketDepth--;
	                                    }

	                                    break;
	                                case '"':
	                                    inQuotes = !inQuotes;
	                                    break;
	                                case ' ':
	                                case '\t':
	                                    {
	                                        if (inQuotes || bracketDepth != 0)
	                                        {
	                                            break;
	                                        }

	                                        argument = argument.Trim();
	                                        if (argument.Length > 0)
	                                        {
	                                            Arguments.Add(argument);
	                                        }

	                                        argument = "";
	                                        break;
	                                    }
	                            }
	                        }

	                        // Flushes the last argument, which has no trailing separator to
	                        // trigger the split inside the loop.
	                        argument = argument.Trim();
	                        if (argument.Length > 0)
	                        {
	                            Arguments.Add(argument);
	                        }
	                    }
	                    else
	                    {
	                        // RemoveEmptyEntries drops the empty strings that repeated spaces or
	                        // tabs would otherwise produce.
	                        string[] words = argumentText.Split(new string[2] { " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
	                        Arguments.AddRange(words);
	                    }
	                }
	                else
	                {
	                    // A line without parentheses, such as a label :L1, is all command name and
	                    // has no arguments.
	                    Command = s;
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Accepts a line when, after comment removal, it has both '(' and ')' or neither. Only
	    /// their presence is compared, not their counts or order.
	    /// </summary>
	    public static bool ValidCommand(string s)
	    {
	        s = StripComment(s);
	        if (s.Contains("(") == s.Contains(")"))
	        {
	            return true;
	        }
	        return false;
	    }

	    /// <summary>
	    /// Trims spaces and tabs, then cuts from the first ';' unless that ';' lies between the
	    /// first quote and the next quote after it. For example, Text( "a;b" ) is returned whole,
	    /// while Jump( :L1 ) ; go becomes Jump( :L1 ). With no quote at all, both quote indexes are
	    /// -1, so the comment is cut.
	    /// </summary>
	    public static string StripComment(string s)
	    {
	        s = s.Trim(' ', '\t');
	        if (s.Contains(";"))
	        {
	            int semicolonIndex = s.IndexOf(";");
	            int quoteIndex = s.IndexOf("\"");
	            int nextQuoteIndex = s.IndexOf("\"", semicolonIndex + 1);
	            if (semicolonIndex > quoteIndex && semicolonIndex < nextQuoteIndex)
	            {
	                return s;
	            }

	            s = s.Remove(s.IndexOf(";")).Trim();
	            if (s.Length > 0)
	            {
	                return s;
	            }

	            return string.Empty;
	        }

	        return s;
	    }

	    /// <summary>
	    /// Cuts everything after the first ')' and trims, so "Foo( a ) x" becomes "Foo( a )". Text
	    /// with no ')' or ending in ')' comes back unchanged.
	    /// </summary>
	    public static string StripAfterBracket(string s)
	    {
	        if (s.Contains(")"))
	        {
	            if (s.IndexOf(")") < s.Length - 1)
	            {
	                s = s.Remove(s.IndexOf(")") + 1).Trim();
	                if (s.Length > 0)
	                {
	                    return s;
	                }

	                return string.Empty;
	            }

	            return s;
	        }

	        return s;
	    }

	    /// <summary>
	    /// Lists at most maxAttributes arguments and marks the rest with "...": arguments a, b, c
	    /// with maxAttributes 2 give "Cmd( a b ... )". With no arguments only the bare name is
	    /// returned, so Foo() prints as Foo.
	    /// </summary>
	    public string ToString(int maxAttributes)
	    {
	        if (Arguments.Count > 0)
	        {
	            string result = Command + "( ";
	            for (int i = 0; i < Math.Min(maxAttributes, Arguments.Count); i++)
	            {
	                result = result + Arguments[i] + " ";
	            }

	            if (Arguments.Count > maxAttributes)
	            {
	                result += "... ";
	            }

	            return result + ")";
	        }

	        return Command;
	    }

	    public override string ToString()
	    {
	        return ToString(int.MaxValue);
	    }

	    /// <summary>
	    /// Orders by ascending LineNumber, in the shape List.Sort accepts.
	    /// </summary>
	    public static Comparison<ScasmCommand> LineNumberComparison { get; } = delegate(ScasmCommand k1, ScasmCommand k2)
	    {
	        return k1.LineNumber.CompareTo(k2.LineNumber);
	    };
}
