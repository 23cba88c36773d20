/*
 * Loads an ASM text file into a list of trimmed lines, rewrites that list in place and writes it
 * back out. LoadASM must run first, because every other method reads or edits asmLines, and
 * SaveASM writes whatever state the edits left. FixAnimationLength first reads a length for each
 * animation into animLen. It then rebuilds the tick18_mod_1, tick18_mod_2 and float_convert_hi
 * tables and inserts extra range checks after each _fc_1024 label, finding each animation by
 * counting marker lines in file order. MakeAnimationVarLocal instead inserts a three-word local
 * block and redirects the usrvar, usrvr2 and usrvr3 references and the offset lines to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.ObjectEditor
{
    public class ASMTweaker
    {
        #region Private data
        /// <summary>
        /// Trimmed, non-blank lines of the loaded file; every edit inserts, removes or replaces
        /// entries here, so line positions shift as edits run.
        /// </summary>
        private List<string> asmLines;
        /// <summary>
        /// One length per animation in file order, filled by FindAnimationLength; the animIndex
        /// counters in the update methods index into it.
        /// </summary>
        private List<double> animLen;
        #endregion

        #region Public methods
        /// <summary>
        /// Replaces any previously loaded lines; each line is read as ASCII, trimmed and dropped
        /// when empty, so indentation and blank lines are gone from the saved output.
        /// </summary>
        public void LoadASM(string filename)
        {
            asmLines = new List<string>();
            using (var reader = new StreamReader(filename, Encoding.ASCII))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    line = line.Trim();
                    if (line.Length > 0)
                        asmLines.Add(line);
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Overwrites the file (append is false) with one line per entry, using StreamWriter's
        /// default UTF-8 encoding rather than the ASCII used for reading.
        /// </summary>
        public void SaveASM(string filename)
        {
            using (var writer = new StreamWriter(filename, false))
            {
                foreach (var line in asmLines)
                    writer.WriteLine(line);
                writer.Close();
            }
        }

        // Various fixes to ASM files
        public void FixAnimationLength()
        {
            // Must run first, since both following steps read animLen by animation index.
            FindAnimationLength();
            UpdateInterpolationTables();
            UpdateInterpolationLogic();
        }

        private void UpdateInterpolationLogic()
        {
            // Counts the "; convert ... to float and store in" lines, so each _fc_1024 label uses
            // the length of the animation whose conversion came just before it; the first such
            // line moves the counter from -1 to 0.
            int animIndex = -1;
            // Lines inserted by ExtendLowFloatLogic are scanned too, but their labels carry
            // _fc_2048 and higher, so they never match the _fc_1024 test again.
            for (var i = 0; i < asmLines.Count; i++)
            {
                var line = asmLines[i];
                if (line.Contains("; convert") && line.Contains("to float and store in"))
                    animIndex++;
                else if (line.Contains("_fc_1024 label word"))
                    ExtendLowFloatLogic(i + 1, animIndex);
            }
        }

        /// <summary>
        /// Inserts steps-1 IFMSK/SETWRD pairs and then the closing label, advancing the caller's
        /// index past them. For steps 8, stepFraction = 65536/8 = 8192: the first pair tests mask
        /// 00007h and sets 02000h, and the last tests 00001h and sets 0E000h; "X5" pads the hex to
        /// five digits.
        /// </summary>
        private void AddInterpolationLogic(int len, int steps, ref int index, string labelPrefix)
        {
            int stepFraction = 65536 / steps;
            for (int i = 1; i < steps; i++)
            {
                AddLine(index++, string.Format("IFMSK {0}_fc_{1}, 0h,{2}h", labelPrefix, len, (steps - i).ToString("X5")));
                AddLine(index++, string.Format("SETWRD 2h,{0}h", (i * stepFraction).ToString("X5")));
            }
            AddLine(index++, string.Format("{0}_fc_{1} label word", labelPrefix, len));
        }

        /// <summary>
        /// Adds range blocks cumulatively after the _fc_1024 label, one for each doubling the
        /// length exceeds. For length 3000, a 1025–2048 block with 8 steps is inserted, then a
        /// 2049–4096 block with 16 steps, in that order because index keeps advancing; a length of
        /// 1024 or less inserts nothing.
        /// </summary>
        private void ExtendLowFloatLogic(int index, int animIndex)
        {
            var len = animLen[animIndex];
            // Labels are made distinct per animation, for example _MCX_temp_0_fc_2048, so blocks
            // for different animations don't collide.
            var labelPrefix = "_MCX_temp_" + animIndex.ToString();
            if (len > 1024)
            {
                AddLine(index++, string.Format("IFIN1 {0}_fc_2048, 0h,1025,2048", labelPrefix));
                AddInterpolationLogic(2048, 8, ref index, labelPrefix);
            }
            if (len > 2048)
            {
                AddLine(index++, string.Format("IFIN1 {0}_fc_4096, 0h,2049,4096", labelPrefix));
                AddInterpolationLogic(4096, 16, ref index, labelPrefix);
            }
            if (len > 4096)
            {
                AddLine(index++, string.Format("IFIN1 {0}_fc_8192, 0h,4097,8192", labelPrefix));
                AddInterpolationLogic(8192, 16, ref index, labelPrefix);
            }
            if (len > 8192)
            {
                AddLine(index++, string.Format("IFIN1 {0}_fc_16384, 0h,8193,16384", labelPrefix));
                AddInterpolationLogic(16384, 16, ref index, labelPrefix);
            }
            if (len > 16384)
            {
                AddLine(index++, string.Format("IFIN1 {0}_fc_32768, 0h,16385,32768", labelPrefix));
                AddInterpolationLogic(32768, 16, ref index, labelPrefix);
            }
        }

        private void UpdateInterpolationTables()
        {
            // animIndex advances only at mod_1 labels, so a mod_2 table uses the index of the
            // mod_1 table before it.
            int animIndex = -1;
            for (var i = 0; i < asmLines.Count; i++)
            {
                var line = asmLines[i];
                if (line.Contains("tick18_mod_1 label word"))
                {
                    animIndex++;
                    FixMod1InterpolationTable(animIndex, i);
                }
                else if (line.Contains("tick18_mod_2 label word"))
                    FixMod2InterpolationTable(animIndex, i);
                else if (line.Contains("float_convert_hi  label word"))
                    FixHiFloatInterpolationTable(i);
            }
        }

        /// <summary>
        /// Runs for every animation regardless of length: a header "dw N" means N rows, so N+1
        /// lines are removed and a fixed 17-row table is written in their place.
        /// </summary>
        private void FixHiFloatInterpolationTable(int i)
        {
            // Read number of lines in original table
            var entries = ReadNumberOfTableEntries(i + 1, 1);
            RemoveNextLines(i + 1, entries + 1);
            WriteLongFloatInterpolationTable(i + 1);
        }

        private void FixMod2InterpolationTable(int animIndex, int i)
        {
            // Only apply fix if the animation is longer than 1023
            if (animLen[animIndex] > 1023)
            {
                // Read number of lines in original table
                var entries = ReadNumberOfTableEntries(i + 1, 2);
                // The header holds twice the row count (CreateInterpolationTable writes entries *
                // 2), which is why the read divides by 2; removing entries + 1 lines takes the
                // header and all rows.
                RemoveNextLines(i + 1, entries + 1);
                // For length 2047, step is 2048 and ceil(65536/2048) = 32 is capped to 4 rows:
                // 0–2047, 2048–4095, 4096–6143 and 6144–8191, under the header dw 8.
                CreateInterpolationTable(i + 1, animIndex, 1, 0, 65535, 4);
            }
        }

        private void FixMod1InterpolationTable(int animIndex, int i)
        {
            // Only apply fix if the animation is longer than 1023
            if (animLen[animIndex] > 1023)
            {
                // Read number of lines in original table
                var entries = ReadNumberOfTableEntries(i + 1, 2);
                RemoveNextLines(i + 1, entries + 1);
                // For length 2047, step = 2048 * 4 = 8192, giving 8 rows from -32768–-24577 up to
                // 24576–32767, with the last row clamped by maxValue.
                CreateInterpolationTable(i + 1, animIndex, 4, -32768, 32767, 1024);
            }
        }

        /// <summary>
        /// Inserts a header "dw &lt;rows*2&gt;" and then one "dw start,0,end,span" row per step;
        /// each row covers step consecutive values, is clamped to maxValue, and has a span of end
        /// minus start.
        /// </summary>
        private void CreateInterpolationTable(int index, int animIndex, int factor, int startValue, int maxValue, int maxEntries)
        {
            int currValue = startValue;
            // Entry count is capped by maxEntries. For example, length 2047 with factor 4 gives
            // ceil(65536 / (2047 + 1) / 4) = 8 entries.
            int entries = Convert.ToInt32(Math.Min(maxEntries, Math.Ceiling(65536D / (animLen[animIndex] + 1) / factor)));
            // Write number of table entries
            AddLine(index++, "dw " + (entries * 2).ToString());
            // Convert.ToInt32 rounds a fractional length to the nearest integer before
            // multiplying.
            int step = Convert.ToInt32(animLen[animIndex] + 1) * factor;
            for (var j = 0; j < entries; j++)
            {
                int maxVal = Math.Min(maxValue, currValue + step - 1);
                AddLine(index++, string.Format("dw {0},0,{1},{2}", currValue, maxVal, maxVal - currValue));
                currValue += step;
            }
        }

        /// <summary>
        /// Takes the second token of a line such as "dw 16" (split on spaces and commas, empties
        /// dropped) and divides it by fac using integer division, so "dw 16" with fac 2 gives 8.
        /// </summary>
        private int ReadNumberOfTableEntries(int i, int fac)
        {
            var split = new string[] { " ", "," };
            return Convert.ToInt32(asmLines[i].Split(split, StringSplitOptions.RemoveEmptyEntries)[1])/fac;
        }

        /// <summary>
        /// Removes at the same index each time because RemoveAt shifts the following lines up.
        /// </summary>
        private void RemoveNextLines(int index, int count)
        {
            for (var i = 0; i < count; i++)
                asmLines.RemoveAt(index);
        }

        /// <summary>
        /// Writes the fixed header "dw 17" followed by 17 rows.
        /// </summary>
        private void WriteLongFloatInterpolationTable(int i)
        {
            AddLine(i++, "dw 17");
            AddLine(i++, "dw 0,0");
            AddLine(i++, "dw 1,16256");
            AddLine(i++, "dw 2,16384");
            AddLine(i++, "dw 4,16512");
            AddLine(i++, "dw 8,16640");
            AddLine(i++, "dw 16,16768");
            AddLine(i++, "dw 32,16896");
            AddLine(i++, "dw 64,17024");
            AddLine(i++, "dw 128,17152");
            AddLine(i++, "dw 256,17280");
            AddLine(i++, "dw 512,17408");
            AddLine(i++, "dw 1024,17536");
            AddLine(i++, "dw 2048,17664");
            AddLine(i++, "dw 4096,17792");
            AddLine(i++, "dw 8192, 17920");
            AddLine(i++, "dw 16384, 18048");
            AddLine(i++, "dw 32767, 18176");
        }

        /// <summary>
        /// Walks the lines once and collects one length per animation. A "label word" line naming
        /// trans or quat is a table header: the line four further on holds the element count as its
        /// second token, and after skipping that many lines, the second token of the line reached
        /// is the length. Later trans or quat tables overwrite earlier ones, and each convert_hi
        /// label line closes an animation by storing the current length and resetting it to -1.
        /// </summary>
        private void FindAnimationLength()
        {
            animLen = new List<double>();
            double len = -1;
            var split = new string[] { " ", "," };
            for (int i = 0; i < asmLines.Count; i++)
            {
                var line = asmLines[i];
                if (line.Contains("label word"))
                {
                    if (line.Contains("trans") || line.Contains("quat"))
                    {
                        i += 4;
                        line = asmLines[i];
                        var elems = System.Convert.ToInt32(line.Split(split, StringSplitOptions.RemoveEmptyEntries)[1]);
                        i += elems;
                        line = asmLines[i];
                        len = System.Convert.ToDouble(line.Split(split, StringSplitOptions.RemoveEmptyEntries)[1]);
                        // Skips the convert_hi test for the line just read.
                        continue;
                    }
                }
                if(line.Contains("label word") && line.Contains("convert_hi"))
                {
                    AddAnimationLength(len);
                    len = -1;
                }
            }
            // Stores the length of a trailing animation that no convert_hi label followed.
            AddAnimationLength(len);
        }

        /// <summary>
        /// -1 means no length was seen, so an animation without a trans or quat table adds no
        /// entry, and animLen indices count only animations that had one.
        /// </summary>
        private void AddAnimationLength(double length)
        {
            if (length != -1)
                animLen.Add(length);
        }

        public void MakeAnimationVarLocal()
        {
            AddLocalVariableSpace();
            ReplaceAnimationVariablesToLocal();
        }

        /// <summary>
        /// The three zero words give one slot each to usrvar, usrvr2 and usrvr3, at offsets 0h, 2h
        /// and 4h, placed directly after the first animation_parameters_riff_end line.
        /// </summary>
        private void AddLocalVariableSpace()
        {
            var i = FindFirstLineContaining("animation_parameters_riff_end");
            AddLine(i + 1, "_MCX_temp_local_var label word");
            AddLine(i + 2, "dw 0");
            AddLine(i + 3, "dw 0");
            AddLine(i + 4, "dw 0");
        }

        private void ReplaceAnimationVariablesToLocal()
        {
            // The VAR_BASE_GLOBAL forms must be replaced before the bare names; replacing usrvar
            // first would leave "VAR_BASE_GLOBAL,0h", which the first pattern no longer matches.
            ReplaceInLines("VAR_BASE_GLOBAL,usrvar", "VAR_BASE_LOCAL,0h");
            ReplaceInLines("VAR_BASE_GLOBAL,usrvr2", "VAR_BASE_LOCAL,2h");
            ReplaceInLines("VAR_BASE_GLOBAL,usrvr3", "VAR_BASE_LOCAL,4h");
            ReplaceInLines("usrvar", "0h");
            ReplaceInLines("usrvr2", "2h");
            ReplaceInLines("usrvr3", "4h");
            // Add support var
            ReplaceLines("LOCAL_BASE_32", "LOCAL_BASE_32 _MCX_temp_local_var");
            // Set the right offset
            SetOffsetFrom("_MCX_temp_local_var");
            // Remove the 32 bit var space
            RemoveLines("VAR_BASE_32");
        }

        /// <summary>
        /// For every line containing "offset", keeps the text up to and including " - " and the
        /// text from the first ")" after it, and puts " offset &lt;varbase&gt; " between them; "x
        /// (a - b)" becomes "x (a -  offset _MCX_temp_local_var )".
        /// </summary>
        private void SetOffsetFrom(string varbase)
        {
            for(var i=0;i<asmLines.Count;i++)
                if(asmLines[i].Contains("offset"))
                {
                    // Compute new offset
                    var line = asmLines[i];
                    var start = line.IndexOf(" - ") + 3;
                    var front = line.Substring(0, start);
                    var end = line.IndexOf(")", start);
                    var rear = line.Substring(end);
                    asmLines[i] = string.Format("{0} offset {1} {2}", front, varbase, rear);
                }
        }

        /// <summary>
        /// Walks backward so that removing a line doesn't skip the one sliding into its place;
        /// lines are matched by prefix only.
        /// </summary>
        private void RemoveLines(string start)
        {
            for (var i = asmLines.Count - 1; i >= 0; i--)
                if (asmLines[i].StartsWith(start))
                    asmLines.RemoveAt(i);
        }

        private void ReplaceInLines(string find, string replace)
        {
            for (var i = 0; i < asmLines.Count; i++)
                if (asmLines[i].Contains(find))
                    asmLines[i] = asmLines[i].Replace(find, replace);
        }

        /// <summary>
        /// Replaces the whole line, not just the matched text; the new line still contains the
        /// search text, but each index is visited once, so it isn't replaced again.
        /// </summary>
        private void ReplaceLines(string find, string replace)
        {
            for (var i = 0; i < asmLines.Count; i++)
                if (asmLines[i].Contains(find))
                    asmLines[i] = replace;
        }

        private int FindFirstLineContaining(string text)
        {
            for (int i = 0; i < asmLines.Count; i++)
                if (asmLines[i].Contains(text))
                    return i;
            return -1;
        }

        /// <summary>
        /// Insert shifts later lines down, so callers advance their own index after each call to
        /// keep inserted lines in order.
        /// </summary>
        private void AddLine(int pos, string line)
        {
            asmLines.Insert(pos, line);
        }
        #endregion
    }
}
