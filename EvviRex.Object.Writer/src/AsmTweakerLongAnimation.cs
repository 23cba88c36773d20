/*
 * Patches the sub assembly file for animations longer than the generated tables cover. Apply first
 * moves the animation variables from global user variables to a three-word local block. It then
 * reads one length per animation, rebuilds the tick tables and the high-word float tables, and
 * inserts extra range steps after each _fc_1024 label. Animations are matched by order of
 * appearance: the n-th length pairs with the n-th tick18_mod_1 table and the n-th convert comment,
 * so the file must hold them in matching order.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Object.Writer
{
    public class AsmTweakerLongAnimation
    {
        private AsmFile _subAsm;

        /// <summary>
        /// One length per animation in file order, filled by FindAnimationLength before any table
        /// is rewritten.
        /// </summary>
        private List<double> _animationLength;

        public AsmTweakerLongAnimation(AsmFile subAsm)
        {
            _subAsm = subAsm;
        }

        public void Apply()
        {
            MakeAnimationVarLocal();
            FixAnimationLength();
        }

        private void AddLocalVariableSpace()
        {
            // Three zeroed words after the animation parameters give the local offsets 0h, 2h and
            // 4h that ReplaceAnimationVariablesToLocal points at.
            int index = _subAsm.FindFirstLineContaining("animation_parameters_riff_end");
            _subAsm.AddLine(index + 1, "_MCX_temp_local_var label word");
            _subAsm.AddLine(index + 2, "dw 0");
            _subAsm.AddLine(index + 3, "dw 0");
            _subAsm.AddLine(index + 4, "dw 0");
        }

        private void FixAnimationLength()
        {
            // Lengths are read before any table line is removed or inserted, because
            // FindAnimationLength walks by fixed line offsets.
            FindAnimationLength();
            UpdateInterpolationTables();

            UpdateInterpolationLogic();
        }

        private void UpdateInterpolationLogic()
        {
            int elementIndex = -1;

            for (int i = 0; i < _subAsm.Lines.Count; i++)
            {
                string line = _subAsm.Lines[i];
                // These are whole-line comments, which AsmFile keeps because it only cuts a ';'
                // after position 0. Each one moves on to the next animation.
                if (line.Contains("; convert") &&
                    line.Contains("to float and store in"))
                {
                    elementIndex++;
                }
                else if (line.Contains("_fc_1024 label word"))
                {
                    // The inserted lines go after this label and contain no _fc_1024 label, so the
                    // scan passes over them without matching again.
                    ExtendLowFloatLogic(i + 1, elementIndex);
                }
            }
        }

        /// <summary>
        /// Emits steps-1 mask tests and word settings, then the end label. For steps 8, stepFac is
        /// 8192: i = 1 writes "IFMSK …, 0h,00007h" and "SETWRD 2h,02000h", and i = 7 writes 00001h
        /// and 0E000h. The ref index leaves the caller positioned after the label.
        /// </summary>
        private void AddInterpolationLogic(int len, int steps, ref int index, string labelPrefix)
        {
            int stepFac = 65536 / steps;
            for (int i = 1; i < steps; i++)
            {
                _subAsm.AddLine(index++, $"IFMSK {labelPrefix}_fc_{len}, 0h,{steps - i:X5}h");
                _subAsm.AddLine(index++, $"SETWRD 2h,{i * stepFac:X5}h");
            }

            _subAsm.AddLine(index++, $"{labelPrefix}_fc_{len} label word");
        }

        /// <summary>
        /// Blocks are cumulative: a length of 3000 gets the 2048 block with 8 steps and the 4096
        /// block with 16 steps, each opened by an IFIN1 line over its range. The animation index in
        /// the label prefix keeps labels unique across animations.
        /// </summary>
        private void ExtendLowFloatLogic(int index, int animIndex)
        {
            double animLength = _animationLength[animIndex];
            string labelPrefix = "_MCX_temp_" + animIndex;

            if (animLength > 1024)
            {
                _subAsm.AddLine(index++, "IFIN1 " + labelPrefix + "_fc_2048, 0h,1025,2048");
                AddInterpolationLogic(2048, 8, ref index, labelPrefix);
            }
            if (animLength > 2048)
            {
                _subAsm.AddLine(index++, "IFIN1 " + labelPrefix + "_fc_4096, 0h,2049,4096");
                AddInterpolationLogic(4096, 16, ref index, labelPrefix);
            }
            
            if (animLength > 4096)
            {
                _subAsm.AddLine(index++, "IFIN1 " + labelPrefix + "_fc_8192, 0h,4097,8192");
                AddInterpolationLogic(8192, 16, ref index, labelPrefix);
            }

            if (animLength > 8192)
            {
                _subAsm.AddLine(index++, "IFIN1 " + labelPrefix + "_fc_16384, 0h,8193,16384");
                AddInterpolationLogic(16384, 16, ref index, labelPrefix);
            }
            if (animLength > 16384)
            {
                _subAsm.AddLine(index++, "IFIN1 " + labelPrefix + "_fc_32768, 0h,16385,32768");
                AddInterpolationLogic(32768, 16, ref index, labelPrefix);
            }
        }

        private void UpdateInterpolationTables()
        {
            int elementIndex = -1;
            for (int i = 0; i < _subAsm.Lines.Count; i++)
            {
                string line = _subAsm.Lines[i];
                // Each mod_1 table starts a new animation and its mod_2 table reuses that index,
                // so for every animation mod_1 must come first.
                if (line.Contains("tick18_mod_1 label word"))
                {
                    elementIndex++;
                    FixMod1InterpolationTable(elementIndex, i);
                }
                else if (line.Contains("tick18_mod_2 label word"))
                {
                    FixMod2InterpolationTable(elementIndex, i);
                }
                else if (line.Contains("float_convert_hi  label word"))
                {
                    FixHiFloatInterpolationTable(i);
                }
            }
        }

        private void FixHiFloatInterpolationTable(int i)
        {
            int tableEntries = ReadNumberOfTableEntries(i + 1, 1);
            RemoveNextLines(i + 1, tableEntries + 1);
            WriteLongFloatInterpolationTable(i + 1);
        }

        private void FixMod2InterpolationTable(int animIndex, int i)
        {
            // Tables for lengths up to 1023 are left as they were generated.
            if (_animationLength[animIndex] <= 1023)
                return;
            
            // The old header line and its entries are removed, and the new table is written in
            // their place.
            int tableEntries = ReadNumberOfTableEntries(i + 1, 2);
            RemoveNextLines(i + 1, tableEntries + 1);
            // With factor 1 and at most 4 entries, length 2047 gives "dw 0,0,2047,2047" through
            // "dw 6144,0,8191,2047".
            CreateInterpolationTable(i + 1, animIndex, 1, 0, 65535, 4);
        }

        private void FixMod1InterpolationTable(int animIndex, int i)
        {
            if (_animationLength[animIndex] <= 1023)
                return;
            
            int tableEntries = ReadNumberOfTableEntries(i + 1, 2);
            RemoveNextLines(i + 1, tableEntries + 1);
            // Example: length 2047 gives an increment of 2048 * 4 = 8192, so entries run from "dw
            // -32768,0,-24577,8191" up to "dw 24576,0,32767,8191".
            CreateInterpolationTable(i + 1, animIndex, 4, -32768, 32767, 1024);
        }

        private void CreateInterpolationTable(int index, int animIndex, int factor, int startValue, int maxValue, int maxEntries)
        {
            // Roughly 65536 divided by length + 1 and factor, rounded up and capped; for example
            // length 2047 with factor 4 gives ceil(8.0) = 8 entries.
            int tableEntries = Convert.ToInt32(Math.Min(maxEntries, Math.Ceiling(65536 / (_animationLength[animIndex] + 1) / factor)));
            // The header is twice the entry count, which matches the halving done when the table
            // is read back with fac 2.
            _subAsm.AddLine(index++, "dw " + (tableEntries * 2).ToString());
            int start = startValue;

            int increment = Convert.ToInt32(_animationLength[animIndex] + 1) * factor;
            for (int i = 0; i < tableEntries; i++)
            {
                // The end is clamped to maxValue, so the last entry never runs past the table's
                // range.
                int end = Math.Min(maxValue, start + increment - 1);
                _subAsm.AddLine(index++,
                    $"dw {start},0,{end},{end - start}");
                start += increment;
            }
        }

        private int ReadNumberOfTableEntries(int i, int fac)
        {
            string[] delimiter = new string[] { " ", "," };
            // Takes the second token of the header line, so "dw 16" gives 16, then divides it by
            // fac.
            return Convert.ToInt32(_subAsm.Lines[i].Split(delimiter, StringSplitOptions.RemoveEmptyEntries)[1]) / fac;
        }

        private void RemoveNextLines(int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _subAsm.Lines.RemoveAt(index);
            }
        }

        /// <summary>
        /// Writes a fixed table: a header of 17 followed by 17 pairs. The header holds the plain
        /// count, which matches the fac of 1 used when this table is read.
        /// </summary>
        private void WriteLongFloatInterpolationTable(int i)
        {
            _subAsm.AddLine(i++, "dw 17");
            _subAsm.AddLine(i++, "dw 0,0");
            _subAsm.AddLine(i++, "dw 1,16256");
            _subAsm.AddLine(i++, "dw 2,16384");
            _subAsm.AddLine(i++, "dw 4,16512");
            _subAsm.AddLine(i++, "dw 8,16640");
            _subAsm.AddLine(i++, "dw 16,16768");
            _subAsm.AddLine(i++, "dw 32,16896");
            _subAsm.AddLine(i++, "dw 64,17024");
            _subAsm.AddLine(i++, "dw 128,17152");
            _subAsm.AddLine(i++, "dw 256,17280");
            _subAsm.AddLine(i++, "dw 512,17408");
            _subAsm.AddLine(i++, "dw 1024,17536");
            _subAsm.AddLine(i++, "dw 2048,17664");
            _subAsm.AddLine(i++, "dw 4096,17792");
            _subAsm.AddLine(i++, "dw 8192, 17920");
            _subAsm.AddLine(i++, "dw 16384, 18048");
            _subAsm.AddLine(i, "dw 32767, 18176");
        }

        private void FindAnimationLength()
        {
            _animationLength = [];
            double animationLength = -1;

            string[] delimiter = new string[] { " ", "," };

            for (int i = 0; i < _subAsm.Lines.Count; i++)
            {
                string line = _subAsm.Lines[i];
                if (line.Contains("label word"))
                {
                    // On a trans or quat label, the count sits four lines down, and skipping that
                    // many more lines reaches the line whose second token becomes the length. So
                    // "dw 3" at i+4 leads to line i+7, and "dw 0, 2047" there yields 2047. A later
                    // trans or quat before the next convert_hi overrides the earlier value.
                    if(line.Contains("trans") || line.Contains("quat"))
                    {
                        i += 4;
                        line = _subAsm.Lines[i];
                        int length = Convert.ToInt32(line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries)[1]);
                        i += length;
                        line = _subAsm.Lines[i];
                        animationLength = Convert.ToDouble(line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries)[1]);
                        continue;
                    }
                }

                // A convert_hi label closes an animation, so its length is recorded and reset. The
                // final call after the loop records a length that no such label followed.
                if (line.Contains("label word") && line.Contains("convert_hi"))
                {
                    AddAnimationLength(animationLength);
                    animationLength = -1;
                }
            }
            AddAnimationLength(animationLength);
        }

        private void AddAnimationLength(double length)
        {
            // -1 marks a block in which no length was found, so that block adds nothing.
            if (length != -1)
            {
                _animationLength.Add(length);
            }
        }

        private void MakeAnimationVarLocal()
        {
            AddLocalVariableSpace();
            ReplaceAnimationVariablesToLocal();
        }

        private void ReplaceAnimationVariablesToLocal()
        {
            // Base-qualified forms are replaced before bare names. Replacing usrvar first would
            // leave "VAR_BASE_GLOBAL,0h", and the first three calls would no longer match.
            _subAsm.ReplaceInLines("VAR_BASE_GLOBAL,usrvar", "VAR_BASE_LOCAL,0h");
            _subAsm.ReplaceInLines("VAR_BASE_GLOBAL,usrvr2", "VAR_BASE_LOCAL,2h");
            _subAsm.ReplaceInLines("VAR_BASE_GLOBAL,usrvr3", "VAR_BASE_LOCAL,4h");
            _subAsm.ReplaceInLines("usrvar", "0h");
            _subAsm.ReplaceInLines("usrvr2", "2h");
            _subAsm.ReplaceInLines("usrvr3", "4h");
            // Every line mentioning LOCAL_BASE_32 becomes exactly LOCAL_BASE_32 pointing at the
            // new local block.
            _subAsm.ReplaceLines("LOCAL_BASE_32", "LOCAL_BASE_32 _MCX_temp_local_var");
            SetOffsetFrom("_MCX_temp_local_var");
            _subAsm.RemoveLines("VAR_BASE_32");
        }

        /// <summary>
        /// For each line containing offset, the text up to and including " - " is kept, the text
        /// from the first ')' on is kept, and "offset" plus varbase goes between them. So "x
        /// (offset a - offset b)" becomes "x (offset a -  offset _MCX_temp_local_var )".
        /// </summary>
        private void SetOffsetFrom(string varbase)
        {
            for (int i = 0; i < _subAsm.Lines.Count; i++)
            {
                if (_subAsm.Lines[i].Contains("offset"))
                {
                    string line = _subAsm.Lines[i];
                    int offsetStart = line.IndexOf(" - ", StringComparison.Ordinal) + 3;
                    string seg1 = line.Substring(0, offsetStart);
                    int offsetEnd = line.IndexOf(')');
                    string seg2 = line.Substring(offsetEnd);

                    _subAsm.Lines[i] = seg1 + " offset " + varbase + " " + seg2;
                }
            }
        }

    }
}
