/*
 * Holds an assembly text file as an editable list of lines and provides the search, insert,
 * replace and remove operations the tweakers use to patch it. Reading trims each line, cuts
 * trailing ';' comments and drops blank lines, so indexes refer to this cleaned list rather than
 * to the file. Save writes the list back and overwrites the file. Every insertion or removal
 * shifts all later indexes, so a caller that keeps an index must account for the lines it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvviRex.Object.Writer
{
    public partial class AsmFile
    {
        public List<string> Lines { get; private set; }

        public AsmFile(string filename)
        {
            Read(filename);
        }

        private void Read(string filename)
        {
            Lines = new List<string>();
            using (var reader = new StreamReader(filename, Encoding.ASCII))
            {
                while (!reader.EndOfStream)
                {
                    string? line = reader.ReadLine();
                    if (line != null)
                    {
                        // TrimComment keeps a line whose first character is ';', so whole-line
                        // comments survive and can still be searched for; only comments that
                        // follow code are cut.
                        line = TrimComment(line.Trim());
                        if (line.Length > 0)
                        {
                            Lines.Add(line);
                        }
                    }
                }

                reader.Close();
            }
        }

        public void Save(string filename)
        {
            using (var writer = new StreamWriter(filename, false))
            {
                foreach (string line in Lines)
                {
                    writer.WriteLine(line);
                }

                writer.Close();
            }
        }

        public void RemoveLines(string start)
        {
            // Walks backwards so that RemoveAt never shifts a line that has not been checked yet.
            for (int idx = Lines.Count - 1; idx >= 0; idx--)
            {
                if (Lines[idx].StartsWith(start))
                {
                    Lines.RemoveAt(idx);
                }
            }
        }

        public void ReplaceInLine(int index, string find, string replace)
        {
            if (Lines[index].Contains(find))
            {
                Lines[index] = Lines[index].Replace(find, replace);
            }
        }

        /// <summary>
        /// Replaces find only where it ends the line, so "dw 1, 2" with find "2" and replace "9"
        /// becomes "dw 1, 9". Other occurrences stay as they are.
        /// </summary>
        public void ReplaceEndLine(int index, string find, string replace)
        {
            string endLineString = Lines[index];

            if (endLineString.EndsWith(find))
            {
                int length = endLineString.Length;
                int fSize = find.Length;
                Lines[index] = endLineString.Remove(length - fSize) + replace;
            }
        }

        /// <summary>
        /// Multiplies the last comma-separated value and rejoins all parts with ", ", so "a,b,3"
        /// with factor 4 becomes "a, b, 12". Parts keep their own spacing, and a last part that is
        /// not an integer throws.
        /// </summary>
        public void ScaleLastAttribute(int index, int factor)
        {
            string[] parameters = Lines[index].Split(',', StringSplitOptions.RemoveEmptyEntries);
            int i = Convert.ToInt32(parameters[parameters.Length - 1]) * factor;
            string newLine = string.Empty;
            for (int p = 0; p < parameters.Length - 1; p++)
            {
                newLine += parameters[p] + ", ";
            }

            newLine += i.ToString();
            Lines[index] = newLine;
        }

        public void ReplaceInLines(string find, string replace)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                ReplaceInLine(i, find, replace);
            }
        }

        /// <summary>
        /// Unlike ReplaceInLines, this swaps the whole line for replace wherever find occurs.
        /// </summary>
        public void ReplaceLines(string find, string replace)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Contains(find))
                {
                    Lines[i] = replace;
                }
            }
        }

        private static readonly Regex MultipleSpace = new Regex(@"\s+");
        private static Regex MultipleSpaceRegex() => MultipleSpace;
        /// <summary>
        /// Returns -1 when no line matches. With ignoreMultipleSpaces, whitespace runs are
        /// collapsed to single spaces in the line only, not in the search text.
        /// </summary>
        public int FindFirstLineContaining(string text, bool ignoreMultipleSpaces = false)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                var line = Lines[i];
                if (ignoreMultipleSpaces)
                {
                    line = MultipleSpaceRegex().Replace(line, " ");
                }

                if (line.Contains(text))
                {
                    return i;
                }
            }

            return -1;
        }

        public List<int> FindLinesContaining(string text)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].Contains(text))
                {
                    indices.Add(i);
                }
            }

            return indices;
        }

        /// <summary>
        /// Inserts before index, so the new line takes that index and every later line moves down
        /// by one.
        /// </summary>
        public void AddLine(int index, string line)
        {
            Lines.Insert(index, line);
        }

        /// <summary>
        /// Any trailing comment is cut first, so the appended text lands on the code part of the
        /// line.
        /// </summary>
        public void AppendLine(int index, string text)
        {
            string reference = Lines[index];
            reference = TrimComment(reference);
            Lines[index] = reference + text;
        }

        /// <summary>
        /// A ';' at position 0 does not start a comment here. A line without ';' comes back
        /// unchanged and is not trimmed.
        /// </summary>
        public static string TrimComment(string line)
        {
            int commentPos = line.IndexOf(';');
            if (commentPos > 0)
            {
                line = line.Substring(0, commentPos).Trim();
            }

            return line;
        }

        public void CopyLine(int from, int to)
        {
            Lines.Insert(to, Lines[from]);
        }

        /// <summary>
        /// Spaces become underscores, and parentheses and '&amp;' are dropped, so "My Tree (1).asm"
        /// gives "My_Tree_1.asm".
        /// </summary>
        public static string GetValidAsmFilename(string filename)
        {
            return filename.Replace(" ", "_").Replace("(", "").Replace(")", "").Replace("&", "");
        }
    }
}
