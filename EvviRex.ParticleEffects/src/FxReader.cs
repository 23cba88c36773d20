/*
 * Loads an effect description file into a ParticleEffect, or into an EffectController when the
 * file has a controller section. Read finds the file. ParseFile keeps the lines that are not
 * comments, SplitSections groups them under bracketed headers, and ProcessSections sends each
 * group to a parser chosen by its header prefix. An emitter section creates the emitter and
 * template that later particle and attribute sections fill in, so the order of sections in the
 * file matters. A controller section loads each sub effect through EffectController.AddEffect,
 * which uses a new reader. Read resets all parse state held in fields on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using Color = EvviRex.Object.DataModel.Color;

namespace EvviRex.ParticleEffects {
    /// <summary>
    /// Reads one effect file into emitters and templates, or into a controller when the file has a
    /// controller section.
    /// </summary>
    public class FxReader {

        #region Fields

        /// <summary>
        /// Lines of the file after comments are stripped and each line is trimmed. Empty lines are
        /// left out. ParseFile fills this list.
        /// </summary>
        private List<String> _fxLines;
        /// <summary>
        /// Each inner list begins with its bracketed header line, followed by that section's key
        /// lines.
        /// </summary>
        private List<List<String>> _fxSections;
        /// <summary>
        /// Read replaces this on every call. When the file is not found, this empty effect is
        /// returned instead of null.
        /// </summary>
        private ParticleEffect _currentEffect;
        /// <summary>
        /// Set by the most recent emitter section. Particle, particle attribute and static settings
        /// write into this emitter and its template.
        /// </summary>
        private ParticleEmitter _currentEmitter;
        private ParticleTemplate _currentTemplate;
        /// <summary>
        /// Stays null unless a controller section is parsed. When it is set, Read returns it
        /// instead of _currentEffect. A later controller section replaces an earlier one.
        /// </summary>
        private EffectController _currentController;
        /// <summary>
        /// Passed on to sub effect reads and used by EnsureFsPath to work out which configured
        /// install path the file belongs to.
        /// </summary>
        private string _currentFolder;

        #endregion Fields

        #region Methods

        public EffectComponent Read(String filename, string currentFolder = "") {
            _currentFolder = currentFolder;
            _currentEffect = new ParticleEffect();
            _currentController = null;
            Boolean success = false;
            // A name without an extension gets .fx, so "smoke" becomes "smoke.fx". A name that
            // already has an extension is left as it is.
            filename = EnsureExtension(filename);
            // Tries the name relative to the given folder first. With an empty folder,
            // Path.Combine returns the name unchanged, so the name is checked against the working
            // directory.
            if (File.Exists(Path.Combine(_currentFolder, filename))) {
                ParseFile(Path.Combine(_currentFolder, filename));
                success = true;
            } else {
                // Only when the first location fails does the name get resolved against an install
                // path's effects folder. The result is checked again, because EnsureFsPath can
                // return a path that does not exist.
                filename = EnsureFsPath(filename, _currentFolder);
                if (File.Exists(filename)) {
                    ParseFile(filename);
                    success = true;
                }
            }

            // When no file is found, nothing is parsed and the new empty effect comes back.
            if (success) {
                SplitSections();
                ProcessSections();
            }

            return ReturnEffect();
        }

        private EffectComponent ReturnEffect() {
            if (_currentController != null) return _currentController;
            return _currentEffect;
        }

        /// <summary>
        /// Headers are matched by case-insensitive prefix, so "[Emitter.Fire]" counts as an emitter
        /// section. Headers that match nothing are skipped. Only "[sound]" is matched without a
        /// trailing name part.
        /// </summary>
        private void ProcessSections() {
            foreach (List<String> section in _fxSections) {
                if (section[0].StartsWith("[emitter.", StringComparison.OrdinalIgnoreCase)) {
                    ParseEmitter(section);
                    continue;
                }

                if (section[0].StartsWith("[particle.", StringComparison.OrdinalIgnoreCase)) {
                    ParseParticle(section);
                    continue;
                }

                if (section[0].StartsWith("[particleattributes.", StringComparison.OrdinalIgnoreCase)) {
                    ParseParticleAttributes(section);
                    continue;
                }

                if (section[0].StartsWith("[sound]", StringComparison.OrdinalIgnoreCase)) {
                    ParseSound(section);
                    continue;
                }

                if (section[0].StartsWith("[controller.", StringComparison.OrdinalIgnoreCase)) {
                    ParseController(section);
                    continue;
                }
            }
        }

        /// <summary>
        /// Splits on both '=' and ',', so the key is element 0 and each value follows in order. "X
        /// Scale = 0.5, 1.0" gives ["X Scale", "0.5", "1.0"]. A line without '=' gives a single
        /// element.
        /// </summary>
        private static string[] SplitLine(string line) {
            string[] splitWithEqual = line.Split(new char[] { '=', ',' });
            for (int i = 0; i < splitWithEqual.Length; i++) {
                splitWithEqual[i] = splitWithEqual[i].Trim();
            }

            return splitWithEqual;
        }

        /// <summary>
        /// Every controller section creates a new controller, and earlier sub effects are not
        /// carried over. Keys are matched without regard to case.
        /// </summary>
        private void ParseController(List<string> section) {
            _currentController = new EffectController();
            for (int i = 1; i < section.Count; i++) {
                string[] splitted = SplitLine(section[i]);
                switch (splitted[0].ToLower()) {
                    default:
                        break;
                    case "lifetime":
                        // Only the second value after the key is used. "Lifetime=5,10" sets 10.
                        _currentController.Lifetime = Converter.ToDouble(splitted[2]);
                        break;
                    case "type":
                        _currentController.Type = Convert.ToInt32(splitted[1]);
                        break;
                    case "delay":
                        _currentController.Delay = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                }

                // Effect lines are matched by prefix, such as "effect.0", so they fall through the
                // switch's default case and are handled here. "effect.0=smoke, 0,1,2, 3,4,5,
                // 0.5,1" gives file "smoke", a low position of (0,2,1), a high position of (3,5,4)
                // and a delay of 0.5 to 1. The second and third numbers of each triple trade
                // places, matching the y/z swap used throughout this reader.
                if (splitted[0].StartsWith("effect.", StringComparison.OrdinalIgnoreCase)) {
                    Vector3D posLow = new Vector3D(Converter.ToDouble(splitted[2]), Converter.ToDouble(splitted[4]), Converter.ToDouble(splitted[3]));
                    Vector3D posHigh = new Vector3D(Converter.ToDouble(splitted[5]), Converter.ToDouble(splitted[7]), Converter.ToDouble(splitted[6]));
                    ParticlePropertyRangeVector vecRange = new ParticlePropertyRangeVector(posLow, posHigh);
                    ParticlePropertyRange delayRange = new ParticlePropertyRange(Converter.ToDouble(splitted[8]), Converter.ToDouble(splitted[9]));
                    _currentController.AddEffect(splitted[1], vecRange, delayRange, _currentFolder);
                }
            }

            // Restarts the sub effects once after all of them are added, so each one gets a drawn
            // position and delay before the caller sees the controller.
            _currentController.Restart();
        }

        private void ParseSound(List<String> section) {
            for (Int32 i = 1; i < section.Count; i++) {
                String[] splitted = SplitLine(section[i]);
                switch (splitted[0].ToLower()) {
                    case "looping":
                        // An integer value is true when it is nonzero. Anything else goes to
                        // Convert.ToBoolean, which accepts "true" or "false" in any case and
                        // throws on other text.
                        _currentEffect.SoundLooping = Int32.TryParse(splitted[1], out int loopValue) ? loopValue != 0 : Convert.ToBoolean(splitted[1]);
                        break;
                    case "filename":
                        // The sound folder is prefixed to the name, and the extension is then
                        // forced to .wav, so "fire" becomes "<install>\Sound\fire.wav".
                        _currentEffect.SoundFile = GetBaseSoundFolder() + splitted[1];
                        _currentEffect.SoundFile = Path.ChangeExtension(_currentEffect.SoundFile, ".wav");
                        break;
                }
            }
        }

        /// <summary>
        /// Only four preferred versions are tested by name. Every other version value gets the last
        /// path.
        /// </summary>
        private static string GetBaseSoundFolder() {
            if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv2) {
                return FsUtilsSettingsWrapper.P3Dv2Path + "\\Sound\\";
            } else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv3) {
                return FsUtilsSettingsWrapper.P3Dv3Path + "\\Sound\\";
            } else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv4) {
                return FsUtilsSettingsWrapper.P3Dv4Path + "\\Sound\\";
            } else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FSX) {
                return FsUtilsSettingsWrapper.FsxPath + "\\Sound\\";
            } else {
                return FsUtilsSettingsWrapper.Fs2004Path + "\\Sound\\";
            }
        }

        /// <summary>
        /// The emitter is added to the effect and given its template before any key is read. This
        /// lets a section with no recognised keys still add an emitter, and it lets later particle
        /// sections find the template.
        /// </summary>
        private void ParseEmitter(List<string> section) {
            _currentEmitter = new ParticleEmitter();
            _currentEffect.AddEmitter(_currentEmitter);
            _currentTemplate = new ParticleTemplate();
            _currentEmitter.SetTemplate(_currentTemplate);

            for (int i = 1; i < section.Count; i++) {
                string[] splitted = SplitLine(section[i]);
                switch (splitted[0].ToLower()) {
                    default:
                        break;
                    case "rate":
                        // Like lifetime and delay below, this uses only the second value after the
                        // key.
                        _currentEmitter.SetRate(Converter.ToDouble(splitted[2]));
                        break;
                    case "x particle velocity":
                        _currentTemplate.VelocityX = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "y particle velocity":
                        // The file's y axis is stored in the Z property and its z axis in Y. The
                        // same swap appears for scale, scale rate, offset and scale goal.
                        _currentTemplate.VelocityZ = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "z particle velocity":
                        _currentTemplate.VelocityY = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "lifetime":
                        _currentEmitter.SetLifetime(Converter.ToDouble(splitted[2]));
                        break;
                    case "delay":
                        _currentEmitter.SetDelay(Converter.ToDouble(splitted[2]));
                        break;
                }
            }
        }

        /// <summary>
        /// Writes into the template of the most recent emitter section, so that emitter section
        /// must come before this one in the file.
        /// </summary>
        private void ParseParticle(List<string> section) {
            for (int i = 1; i < section.Count; i++) {
                string[] splitted = SplitLine(section[i]);
                switch (splitted[0].ToLower()) {
                    default:
                        break;
                    case "lifetime":
                        _currentTemplate.Lifetime = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "type":
                        _currentTemplate.Type = Convert.ToInt32(splitted[1]);
                        break;
                    case "x scale":
                        _currentTemplate.ScaleX = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "y scale":
                        _currentTemplate.ScaleZ = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "z scale":
                        _currentTemplate.ScaleY = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "x scale rate":
                        _currentTemplate.ScaleRateX = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "y scale rate":
                        _currentTemplate.ScaleRateZ = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "z scale rate":
                        _currentTemplate.ScaleRateY = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "drag":
                        _currentTemplate.Drag = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "color rate":
                        _currentTemplate.StartColorRatio = Converter.ToDouble(splitted[1]);
                        _currentTemplate.EndColorRatio = Converter.ToDouble(splitted[2]);
                        break;
                    case "x offset":
                        _currentTemplate.PositionX = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "y offset":
                        _currentTemplate.PositionZ = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "z offset":
                        _currentTemplate.PositionY = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "fade in":
                        _currentTemplate.FadeIn = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "fade out":
                        _currentTemplate.FadeOut = new ParticlePropertyRange(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]));
                        break;
                    case "static":
                        // Only the value 1 sets the flag. Other values leave it unchanged, and
                        // nothing here clears it.
                        if (Convert.ToInt32(splitted[1]) == 1) {
                            _currentEmitter.Static = true;
                        }

                        break;
                    // When the value is not 1, the guard fails and control goes to the default
                    // case, so the flag stays as it was.
                    case "ground normal" when Convert.ToInt32(splitted[1]) == 1:
                        _currentTemplate.GroundNormal = true;
                        break;
                    case "face":
                        // Each axis flag is true only for the exact text "1". Values such as "1.0"
                        // give false.
                        _currentTemplate.FaceX = splitted[1] == "1";
                        _currentTemplate.FaceY = splitted[2] == "1";
                        _currentTemplate.FaceZ = splitted[3] == "1";
                        break;
                }
            }
        }

        /// <summary>
        /// Like ParseParticle, this relies on the emitter and template from an earlier emitter
        /// section.
        /// </summary>
        private void ParseParticleAttributes(List<string> section) {
            for (int i = 1; i < section.Count; i++) {
                string[] splitted = SplitLine(section[i]);
                switch (splitted[0].ToLower()) {
                    default:
                        break;
                    case "texture":
                        _currentEmitter.Texture = splitted[1];
                        break;
                    case "color start":
                        // Each of the four values is divided by 255, mapping 0–255 to 0–1. For
                        // example, 255,128,0,255 becomes 1, about 0.502, 0, 1.
                        _currentTemplate.StartColor = new Color(Converter.ToDouble(splitted[1]) / 255.0, Converter.ToDouble(splitted[2]) / 255, Converter.ToDouble(splitted[3]) / 255, Converter.ToDouble(splitted[4]) / 255);
                        break;
                    case "color end":
                        _currentTemplate.EndColor = new Color(Converter.ToDouble(splitted[1]) / 255.0, Converter.ToDouble(splitted[2]) / 255, Converter.ToDouble(splitted[3]) / 255, Converter.ToDouble(splitted[4]) / 255);
                        break;
                    case "uv1":
                        // Texture coordinates carry two values, and the third component is fixed
                        // at 0.
                        _currentTemplate.Uv1 = new Vector3D(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]), 0);
                        break;
                    case "uv2":
                        _currentTemplate.Uv2 = new Vector3D(Converter.ToDouble(splitted[1]), Converter.ToDouble(splitted[2]), 0);
                        break;
                    case "x scale goal":
                        _currentTemplate.ScaleGoalX = Converter.ToDouble(splitted[1]);
                        break;
                    case "y scale goal":
                        _currentTemplate.ScaleGoalZ = Converter.ToDouble(splitted[1]);
                        break;
                    case "z scale goal":
                        _currentTemplate.ScaleGoalY = Converter.ToDouble(splitted[1]);
                        break;
                    case "tempk":
                        _currentTemplate.TempK = Converter.ToDouble(splitted[1]);
                        break;
                    case "temprate":
                        _currentTemplate.TempRate = Converter.ToDouble(splitted[1]);
                        break;
                    case "blend mode":
                        _currentEmitter.BlendMode = Convert.ToInt32(splitted[1]);
                        break;
                    case "fps":
                        _currentTemplate.Fps = Converter.ToDouble(splitted[1]);
                        break;
                    case "texturesize":
                        _currentTemplate.TextureSize = Convert.ToInt32(splitted[1]);
                        break;
                    case "cellsize":
                        _currentTemplate.CellSize = Convert.ToInt32(splitted[1]);
                        break;
                    case "falloff exponent":
                        _currentTemplate.FalloffExponent = Converter.ToDouble(splitted[1]);
                        break;
                    case "inner cone angle":
                        _currentTemplate.InnerConeAngle = Converter.ToDouble(splitted[1]);
                        break;
                    case "outer cone angle":
                        _currentTemplate.OuterConeAngle = Converter.ToDouble(splitted[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// A new group begins at every line that starts with '['. Lines before the first header go
        /// into a group that is never added, so they are dropped.
        /// </summary>
        private void SplitSections() {
            _fxSections = new List<List<String>>();
            List<String> currentSection = new List<String>();
            foreach (String line in _fxLines) {
                if (line.StartsWith("[")) {
                    currentSection = new List<String>();
                    _fxSections.Add(currentSection);
                }
                currentSection.Add(line);
            }
        }

        /// <summary>
        /// Whole-line comments are skipped, and text from the first "//" onward is cut off before
        /// trimming. An indented comment line therefore trims to empty and is dropped. A "//"
        /// inside a value also cuts the value short.
        /// </summary>
        private void ParseFile(String filename) {
            _fxLines = new List<String>();
            using (StreamReader sr = new StreamReader(filename)) {
                while (!sr.EndOfStream) {
                    String line = sr.ReadLine();
                    if (line != null) {
                        if (line.StartsWith("//")) continue;
                        if (line.Contains("//")) line = line.Substring(0, line.IndexOf("//"));
                        line = line.Trim();
                        if (line.Length > 0) {
                            _fxLines.Add(line);
                        }
                    }
                }
            }
        }

        private static String EnsureExtension(String filename) {
            if (filename != null && Path.GetExtension(filename).Length == 0) {
                return Path.ChangeExtension(filename, ".fx");
            }
            return filename;
        }

        /// <summary>
        /// A name that already exists as given is returned unchanged. Otherwise the first
        /// configured install path that exists and is contained in currentFolder is used, checked
        /// in a fixed order. If none matches, the install path for the preferred version is used
        /// when that path exists. For a folder "C:\Sim\Scenery" and install path "C:\Sim",
        /// "smoke.fx" becomes "C:\Sim\effects\smoke.fx".
        /// </summary>
        private static String EnsureFsPath(String filename, string currentFolder) {
            if (File.Exists(filename) == false) {
                if (Directory.Exists(FsUtilsSettingsWrapper.Fs2004Path) && currentFolder.Contains(FsUtilsSettingsWrapper.Fs2004Path)) {
                    return FsUtilsSettingsWrapper.Fs2004Path + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.FsxPath) && currentFolder.Contains(FsUtilsSettingsWrapper.FsxPath)) {
                    return FsUtilsSettingsWrapper.FsxPath + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.FsxSePath) && currentFolder.Contains(FsUtilsSettingsWrapper.FsxSePath)) {
                    return FsUtilsSettingsWrapper.FsxSePath + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv2Path) && currentFolder.Contains(FsUtilsSettingsWrapper.P3Dv2Path)) {
                    return FsUtilsSettingsWrapper.P3Dv2Path + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv3Path) && currentFolder.Contains(FsUtilsSettingsWrapper.P3Dv3Path)) {
                    return FsUtilsSettingsWrapper.P3Dv3Path + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv4Path) && currentFolder.Contains(FsUtilsSettingsWrapper.P3Dv4Path)) {
                    return FsUtilsSettingsWrapper.P3Dv4Path + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv5Path) && currentFolder.Contains(FsUtilsSettingsWrapper.P3Dv5Path)) {
                    return FsUtilsSettingsWrapper.P3Dv5Path + "\\effects\\" + filename;
                }
                if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv6Path) && currentFolder.Contains(FsUtilsSettingsWrapper.P3Dv6Path)) {
                    return FsUtilsSettingsWrapper.P3Dv6Path + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv2 && Directory.Exists(FsUtilsSettingsWrapper.P3Dv2Path)) {
                    return FsUtilsSettingsWrapper.P3Dv2Path + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv3 && Directory.Exists(FsUtilsSettingsWrapper.P3Dv3Path)) {
                    return FsUtilsSettingsWrapper.P3Dv3Path + "\\effects\\" + filename;
                }
                if ((FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv4 || FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv44) && Directory.Exists(FsUtilsSettingsWrapper.P3Dv4Path)) {
                    return FsUtilsSettingsWrapper.P3Dv4Path + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv5 && Directory.Exists(FsUtilsSettingsWrapper.P3Dv5Path)) {
                    return FsUtilsSettingsWrapper.P3Dv5Path + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.Prepar3Dv6 && Directory.Exists(FsUtilsSettingsWrapper.P3Dv6Path)) {
                    return FsUtilsSettingsWrapper.P3Dv6Path + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FSX && Directory.Exists(FsUtilsSettingsWrapper.FsxPath)) {
                    return FsUtilsSettingsWrapper.FsxPath + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FSX_SteamEdition && Directory.Exists(FsUtilsSettingsWrapper.FsxSePath)) {
                    return FsUtilsSettingsWrapper.FsxSePath + "\\effects\\" + filename;
                }
                if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004 && Directory.Exists(FsUtilsSettingsWrapper.Fs2004Path)) {
                    return FsUtilsSettingsWrapper.Fs2004Path + "\\effects\\" + filename;
                }
            }
            // When no install path applies, the name comes back unchanged and Read's existence
            // check decides.
            return filename;
        }
        #endregion Methods
    }
}
