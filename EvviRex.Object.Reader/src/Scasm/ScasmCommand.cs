using System;
using System.Collections.Generic;

namespace EvviRex.Object.Reader.Scasm;

/// <summary>
/// One source line split into a command name and its arguments. Arguments are separated by spaces
/// or tabs, but whitespace inside square brackets or double quotes does not split them.
/// </summary>
public class ScasmCommand
{
	    public string Command
	    {
	        get;
	        set;
	    }

	    public List<string> Arguments { get; }

	    public int LineNumber
	    {
	        get;
	        set;
	    }
	    /// <summary>
	    /// Command stays null when the parentheses are unbalanced or when nothing is left after the
	    /// comment is removed.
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
	                    int num = s.IndexOf('(');
	                    Command = s.Substring(0, num).Trim();
	                    // Drops the closing parenthesis and the surrounding spaces. For example,
	                    // "Jump( :L1 )" gives Command "Jump" and text ":L1".
	                    string text = s.Substring(num + 1).Trim(')', ' ');
	                    int num2 = 0;
	                    bool flag = false;
	                    string text2 = "";
	                    // The character scan runs only when brackets or quotes are present. For
	                    // example, Text( "a b" [1 2] ) yields two arguments, "a b" and [1 2], with
	                    // their quotes and brackets kept.
	                    if (text.Contains("[") || text.Contains("]") || text.Contains("\""))
	                    {
	                        for (int i = 0; i < text.Length; i++)
	                        {
	                            char c = text[i];
	                            text2 += c;
	                            switch (c)
	                            {
	                                case '[':
	                                    num2++;
	                                    break;
	                                case ']':
	                                    // An unmatched ']' must not drive the depth below zero, or
	                                    // later whitespace would never split.
	                                    if (num2 > 0)
	                                    {
	                                        num2--;
	                                    }

	                                    break;
	                                case '"':
	                                    flag = !flag;
	                                    break;
	                                case ' ':
	                                case '\t':
	                                    {
	                                        if (flag || num2 != 0)
	                                        {
	                                            break;
	                                        }

	                                        // The separator was already appended, and trimming
	                                        // removes it.
	                                        text2 = text2.Trim();
	                                        if (text2.Length > 0)
	                                        {
	                                            Arguments.Add(text2);
	                                        }

	                                        text2 = "";
	                                        break;
	                                    }
	                            }
	                        }

	                        text2 = text2.Trim();
	                        if (text2.Length > 0)
	                        {
	                            Arguments.Add(text2);
	                        }
	                    }
	                    else
	                    {
	                        string[] array = text.Split(new string[2] { " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
	                        Arguments.AddRange(array);
	                    }
	                }
	                else
	                {
	                    Command = s;
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// True when both or neither parenthesis is present. Their order is not checked.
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

	    public static string StripComment(string s)
	    {
	        s = s.Trim(' ', '\t');
	        if (s.Contains(";"))
	        {
	            int num = s.IndexOf(";");
	            int num2 = s.IndexOf("\"");
	            int num3 = s.IndexOf("\"", num + 1);
	            // A semicolon between the first quote and the next quote after it belongs to a
	            // string, so the line is returned whole. Without any quote, both indexes are -1
	            // and the comment is cut.
	            if (num > num2 && num < num3)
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
	    /// Cuts anything after the first ')'. For example, "Jump( :A ) x" becomes "Jump( :A )".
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
	    /// Lists at most maxAttributes arguments and marks the rest with "...". Three arguments
	    /// with a limit of 2 give "Cmd( a b ... )".
	    /// </summary>
	    public string ToString(int maxAttributes)
	    {
	        if (Arguments.Count > 0)
	        {
	            string text = Command + "( ";
	            for (int i = 0; i < Math.Min(maxAttributes, Arguments.Count); i++)
	            {
	                text = text + Arguments[i] + " ";
	            }

	            if (Arguments.Count > maxAttributes)
	            {
	                text += "... ";
	            }

	            return text + ")";
	        }

	        return Command;
	    }

	    public override string ToString()
	    {
	        return ToString(int.MaxValue);
	    }

	    public static Comparison<ScasmCommand> LineNumberComparison { get; } = delegate(ScasmCommand k1, ScasmCommand k2)
	    {
	        return k1.LineNumber.CompareTo(k2.LineNumber);
	    };
}
