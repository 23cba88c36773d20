/*
 * Loads a main assembly file and a sub file whose name is derived from it, then hands them to
 * tweakers that each patch one of the two line lists in memory. The no-shadow and unlimited-export
 * tweakers edit the main file and the others edit the sub file. All of them share the same AsmFile
 * instances, so tweaks applied in sequence build on each other. CompileMdl saves both files and
 * compiles the main one. If either file is missing, every Apply call does nothing and CompileMdl
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer
{
    public class AsmTweaker
    {
        private readonly string _mainAsmFileName;
        private readonly string _subAsmFileName;
        private readonly AsmFile _mainAsm;
        private readonly AsmFile _subAsm;

        /// <summary>
        /// False when either file was missing. The files and tweakers are then left unset, which is
        /// why every public method checks this first.
        /// </summary>
        private readonly bool _initializedCorrectly;

        // Tweakers
        private readonly AsmTweakerNoShadow _noShadowTweaker;
        private readonly AsmTweakerRotateToUser _rotateToUserTweaker;
        private readonly AsmTweakerRotateWindWind _rotateWithWindTweaker;
        private readonly AsmTweakerLongAnimation _longAnimationTweaker;
        private readonly AsmTweakerSeasonalTextures _seasonalTexturesTweaker;
        private readonly AsmTweakerUnlimitedExport _unlimitedExportTweaker;

        public AsmTweaker(string filename)
        {
            _mainAsmFileName = filename.ToLower();
            string? writePath = Path.GetDirectoryName(_mainAsmFileName);
            // The path is lowercased first, so an upper-case ".ASM" still matches here: "C:\Out\My
            // Tree.asm" gives the sub file "c:\out\my_tree_0.asm".
            string subname = AsmFile.GetValidAsmFilename(Path.GetFileName(_mainAsmFileName)).Replace(".asm", "_0.asm");
            _subAsmFileName = Path.Combine(writePath!, subname);

            if (!File.Exists(_mainAsmFileName) ||
                !File.Exists(_subAsmFileName))
            {
                _initializedCorrectly = false;
                return;
            }

            _mainAsm = new AsmFile(_mainAsmFileName);
            _subAsm = new AsmFile(_subAsmFileName);

            // Tweakers
            _noShadowTweaker = new AsmTweakerNoShadow(_mainAsm);
            _rotateToUserTweaker = new AsmTweakerRotateToUser(_subAsm);
            _rotateWithWindTweaker = new AsmTweakerRotateWindWind(_subAsm);
            _seasonalTexturesTweaker = new AsmTweakerSeasonalTextures(_subAsm);
            _longAnimationTweaker = new AsmTweakerLongAnimation(_subAsm);
            _unlimitedExportTweaker = new AsmTweakerUnlimitedExport(_mainAsm);

            _initializedCorrectly = true;
        }

        public void ApplyUnlimitedExportTweak(List<int> externalLodCount, List<int> internalLodCount)
        {
            if (!_initializedCorrectly)
                return;
            _unlimitedExportTweaker.Apply(externalLodCount, internalLodCount);
        }

        public void ApplyAnimationTweak()
        {
            if (!_initializedCorrectly)
                return;
            _longAnimationTweaker.Apply();
        }

        public void ApplyNoShadowTweak()
        {
            if (!_initializedCorrectly)
                return;
            _noShadowTweaker.Apply();
        }

        public void ApplyRotateToUserTweak()
        {
            if (!_initializedCorrectly)
                return;
            _rotateToUserTweaker.Apply();
        }

        public void ApplyRotateWithWindTweak()
        {
            if (!_initializedCorrectly)
                return;
            _rotateWithWindTweaker.Apply();
        }

        public void ApplySeasonalTexturesTweak(List<string> seasonalTextures, SeasonSettings? seasonSettings)
        {
            if (!_initializedCorrectly)
                return;
            _seasonalTexturesTweaker.Apply(seasonalTextures, seasonSettings);
        }

        /// <summary>
        /// Edits live only in memory until this point; both files are overwritten before the main
        /// file is passed to the compiler.
        /// </summary>
        public bool CompileMdl()
        {
            if (!_initializedCorrectly)
                return false;
            _mainAsm.Save(_mainAsmFileName);
            _subAsm.Save(_subAsmFileName);
            return Bglc9.CompileAsm(_mainAsmFileName);
        }
    }
}
