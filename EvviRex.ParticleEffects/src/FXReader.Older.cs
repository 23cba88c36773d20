/*
 * Reads a plain-text particle effect definition and builds an effect made of emitters and particle
 * templates, with optional sound settings and an optional controller. Read finds the file, and
 * ParseFile reduces it to its meaningful lines. SplitSections then groups those lines under
 * bracketed headers, and ProcessSections passes each group to a parser chosen by the header. The
 * parsers share state through the current effect, emitter, template and controller fields.
 * Particle and attribute sections write into the emitter and template made by the most recent
 * emitter section, so sections are handled strictly in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;

namespace EvviRex.ParticleEffects {
    public class FXReader {

        #region Parser

        /// <summary>
        /// Lines left after comment stripping and trimming, refilled by each ParseFile call.
        /// </summary>
        private List<string> fxLines;
        /// <summary>
        /// Each inner list starts with its header line, so section[0] is always the header.
        /// </summary>
        private List<List<string>> fxSections;

        /// <summary>
        /// Reset at the start of each Read; the emitter and template fields below are only replaced
        /// when an emitter section is parsed.
        /// </summary>
        private ParticleEffect currentEffect;
        private ParticleEmitter currentEmitter;
        private ParticleTemplate currentTemplate;
        private EffectController currentController;

        /// <summary>
        /// Tries currentFolder first, then the preferred simulator's effects folder. If neither
        /// holds the file, the result has no sections parsed: an empty ParticleEffect.
        /// </summary>
        public EffectComponent Read(string filename, string currentFolder = "") {
            // Clearing the controller matters because ReturnEffect returns it in place of the
            // effect whenever it is set.
            currentEffect = new ParticleEffect();
            currentController = null;
            // Test in the current folder
            bool fileExists = false;
            // A name without an extension gets ".fx", so "smoke" is looked up as "smoke.fx".
            filename = EnsureExtension(filename);
            // With the default empty folder, Path.Combine yields the bare name, which is resolved
            // against the working directory.
            if (File.Exists(Path.Combine(currentFolder, filename))) {
                ParseFile(Path.Combine(currentFolder, filename));
                fileExists = true;
            }
            // Test assuming FS path
            else {
                // Gives back the name unchanged if it already exists; otherwise points it into the
                // preferred simulator's effects folder when that folder exists.
                filename = EnsureFSPath(filename);
                if (File.Exists(filename)) {
                    ParseFile(filename);
                    fileExists = true;
                }
            }
            // Do processing
            if (fileExists) {
                // SplitSections reads the fxLines filled by ParseFile, so these two steps must
                // follow a successful parse.
                SplitSections();
                ProcessSections();
            }

            return ReturnEffect();
        }

        private EffectComponent ReturnEffect() {
            // A file with a controller section yields the controller instead of the effect it was
            // parsed alongside.
            if(currentController != null) return currentController;
            return currentEffect;
        }

        private void ProcessSections() {
            // Header matching ignores case and uses prefixes, so "[Emitter.0]" and
            // "[emitter.anything]" both go to ParseEmitter; headers matching no prefix are
            // skipped.
            foreach (List<string> section in fxSections) {
                if (section[0].ToLower().StartsWith("[emitter.")) {
                    ParseEmitter(section);
                }
                else if (section[0].ToLower().StartsWith("[particle.")) {
                    ParseParticle(section);
                }
                else if (section[0].ToLower().StartsWith("[particleattributes.")) {
                    ParseParticleAttributes(section);
                }
                else if (section[0].ToLower().StartsWith("[sound]")) {
                    ParseSound(section);
                }
                else if (section[0].ToLower().StartsWith("[controller.")) {
                    ParseController(section);
                }
            }
        }

        private string[] SplitLine(string line) {
            // Splits on both '=' and ',', so the key lands at index 0 followed by its values; "X
            // Scale=0.5, 1.0" becomes ["X Scale", "0.5", "1.0"].
            string[] split = line.Split(new char[] { '=', ',' });
            // Trim each component of the split array
            for(int i=0;i<split.Length;i++) {
                split[i] = split[i].Trim();
            }
            return split;
        }

        /// <summary>
        /// Each controller section replaces any controller built from an earlier one.
        /// </summary>
        private void ParseController(List<string> section) {
            currentController = new EffectController();
            for (int i = 1; i < section.Count; i++) {
                string[] split = SplitLine(section[i]);
                switch (split[0].ToLower()) {
                    // Only the second value of the lifetime line is used.
                    case "lifetime": currentController.Lifetime = ToDouble(split[2]); break;
                    case "type": currentController.Type = Convert.ToInt32(split[1]); break;
                    case "delay": currentController.Delay = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                }
                // Individual effects
                if (split[0].ToLower().StartsWith("effect.")) {
                    // An effect line holds a name, two three-value vectors and a lifetime range;
                    // for "Effect.0=a.fx, 1,2,3, 4,5,6, 0,10" the vectors become (1,3,2) and
                    // (4,6,5), swapping their last two components, and the lifetime range is 0 to
                    // 10.
                    Vector3d startColor = new Vector3d(ToDouble(split[2]), ToDouble(split[4]), ToDouble(split[3]));
                    Vector3d endColor = new Vector3d(ToDouble(split[5]), ToDouble(split[7]), ToDouble(split[6]));
                    ParticlePropertyRangeVector scale = new ParticlePropertyRangeVector(startColor, endColor);
                    ParticlePropertyRange lifetime = new ParticlePropertyRange(ToDouble(split[8]), ToDouble(split[9]));
                    currentController.AddEffect(split[1], scale, lifetime);
                }
            }
            // Called once, after every effect of the section has been added.
            currentController.Restart();
        }

        private void ParseSound(List<string> section) {
            for (int i = 1; i < section.Count; i++) {
                string[] split = SplitLine(section[i]);
                switch (split[0].ToLower()) {
                    // Accepts an integer, where any non-zero value means looping, or boolean text
                    // such as "True".
                    case "looping": currentEffect.SoundLooping = Int32.TryParse(split[1], out int loopValue) ? loopValue != 0 : Convert.ToBoolean(split[1]); break;
                    // The name is appended to the simulator's Sound folder and its extension
                    // forced to ".wav", so "engine" becomes "<base>\Sound\engine.wav".
                    case "filename": currentEffect.SoundFile = Path.ChangeExtension(GetBaseSoundFolder()+split[1], ".wav"); break;
                }
            }
        }

        /// <summary>
        /// Unlike EnsureFSPath, this does not check that the folder exists, and any preferred
        /// version other than the four named here falls through to the FS2004 path.
        /// </summary>
        private string GetBaseSoundFolder() {
            string basePath;
            FSSetting settings = new FSSetting();
            if (settings.PreferredFSVersion == FSVersion.P3Dv2) basePath = settings.P3Dv2Path + "\\Sound\\";
            else if (settings.PreferredFSVersion == FSVersion.P3Dv3) basePath = settings.P3Dv3Path + "\\Sound\\";
            else if (settings.PreferredFSVersion == FSVersion.P3Dv4) basePath = settings.P3Dv4Path + "\\Sound\\";
            else if (settings.PreferredFSVersion == FSVersion.FSX) basePath = settings.FSXPath + "\\Sound\\";
            else basePath = settings.FS2004Path + "\\Sound\\";
            return basePath;
        }

        /// <summary>
        /// Each emitter section adds a new emitter with a fresh template to the effect; the
        /// particle and attribute sections that follow fill in these two objects.
        /// </summary>
        private void ParseEmitter(List<string> section) {
            currentEmitter = new ParticleEmitter();
            currentEffect.AddEmitter(currentEmitter);
            currentTemplate = new ParticleTemplate();
            currentEmitter.SetTemplate(currentTemplate);
            for (int i = 1; i < section.Count; i++) {
                string[] split = SplitLine(section[i]);
                switch (split[0].ToLower()) {
                    // Rate, lifetime and delay use the second value of their line.
                    case "rate": currentEmitter.Rate = ToDouble(split[2]); break;
                    case "x particle velocity": currentTemplate.VelocityX = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    // The file's Y axis maps to the model's Z and vice versa; the same swap
                    // applies to scale, scale rate, offset and scale goal.
                    case "y particle velocity": currentTemplate.VelocityZ = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "z particle velocity": currentTemplate.VelocityY = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "lifetime": currentEmitter.Lifetime = ToDouble(split[2]); break;
                    case "delay": currentEmitter.Delay = ToDouble(split[2]); break;
                }
            }
        }

        private void ParseParticle(List<string> section) {
            for (int i = 1; i < section.Count; i++) {
                string[] split = SplitLine(section[i]);
                switch (split[0].ToLower()) {
                    case "lifetime": currentTemplate.Lifetime = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "type": currentTemplate.Type = Convert.ToInt32(split[1]); break;
                    case "x scale": currentTemplate.ScaleX = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "y scale": currentTemplate.ScaleZ = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "z scale": currentTemplate.ScaleY = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "x scale rate": currentTemplate.ScaleRateX = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "y scale rate": currentTemplate.ScaleRateZ = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "z scale rate": currentTemplate.ScaleRateY = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "drag": currentTemplate.Drag = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    // Color rate gives two separate ratios rather than a range.
                    case "color rate": currentTemplate.StartColorRatio = ToDouble(split[1]);
                        currentTemplate.EndColorRatio = ToDouble(split[2]);
                        break;
                    case "x offset": currentTemplate.PositionX = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "y offset": currentTemplate.PositionZ = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "z offset": currentTemplate.PositionY = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "fade in": currentTemplate.FadeIn = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    case "fade out": currentTemplate.FadeOut = new ParticlePropertyRange(ToDouble(split[1]), ToDouble(split[2])); break;
                    // Only a value of 1 sets the flag; any other value leaves the current setting
                    // as it is.
                    case "static": if (Convert.ToInt32(split[1]) == 1) currentEmitter.Static = true; break;
                    case "ground normal": if (Convert.ToInt32(split[1]) == 1) currentTemplate.GroundNormal = true; break;
                }
            }
        }

        private void ParseParticleAttributes(List<string> section) {
            for (int i = 1; i < section.Count; i++) {
                string[] split = SplitLine(section[i]);
                switch (split[0].ToLower()) {
                    case "texture": currentEmitter.Texture = split[1]; break;
                    // Each component is divided by 255 to bring it into 0 to 1, so "255, 128, 0,
                    // 255" gives about (1.0, 0.502, 0.0, 1.0), passed on in file order.
                    case "color start": currentTemplate.StartColor = new Color(ToDouble(split[1]) / 255, ToDouble(split[2]) / 255, ToDouble(split[3]) / 255, ToDouble(split[4]) / 255); break;
                    case "color end": currentTemplate.EndColor = new Color(ToDouble(split[1]) / 255, ToDouble(split[2]) / 255, ToDouble(split[3]) / 255, ToDouble(split[4]) / 255); break;
                    // Only two texture coordinates are read; the third component is fixed at zero.
                    case "uv1": currentTemplate.UV1 = new Vector3d(ToDouble(split[1]), ToDouble(split[2]), 0.0); break;
                    case "uv2": currentTemplate.UV2 = new Vector3d(ToDouble(split[1]), ToDouble(split[2]), 0.0); break;
                    case "x scale goal": currentTemplate.ScaleGoalX = ToDouble(split[1]); break;
                    case "y scale goal": currentTemplate.ScaleGoalZ = ToDouble(split[1]); break;
                    case "z scale goal": currentTemplate.ScaleGoalY = ToDouble(split[1]); break;
                    case "tempk": currentTemplate.TempK = ToDouble(split[1]); break;
                    case "temprate": currentTemplate.TempRate = ToDouble(split[1]); break;
                    case "blend mode": currentEmitter.BlendMode = Convert.ToInt32(split[1]); break;
                    case "fps": currentTemplate.FPS = ToDouble(split[1]); break;
                    case "texturesize": currentTemplate.TextureSize = Convert.ToInt32(split[1]); break;
                    case "cellsize": currentTemplate.CellSize = Convert.ToInt32(split[1]); break;
                    case "cellstart": currentTemplate.CellStart = Convert.ToInt32(split[1]); break;
                    case "cellend": currentTemplate.CellEnd = Convert.ToInt32(split[1]); break;
                    case "falloff exponent": currentTemplate.FalloffExponent = ToDouble(split[1]); break;
                    case "inner cone angle": currentTemplate.InnerConeAngle = ToDouble(split[1]); break;
                    case "outer cone angle": currentTemplate.OuterConeAngle = ToDouble(split[1]); break;
                }
            }
        }


        /// <summary>
        /// A line starting with '[' opens a new section; any lines before the first header go into
        /// a list that is never added, so they are dropped.
        /// </summary>
        private void SplitSections() {
            fxSections = new List<List<string>>();
            List<string> section = new List<string>();
            foreach (string line in fxLines) {
                if (line.StartsWith("[")) {
                    section = new List<string>();
                    // The list is added before the header line is appended, which puts the header
                    // at index 0.
                    fxSections.Add(section); 
                }
                section.Add(line);
            }
        }

        /// <summary>
        /// Whole-line "//" comments are skipped and trailing ones cut off; an indented comment line
        /// becomes empty after trimming and is dropped too.
        /// </summary>
        private void ParseFile(string filename) {
            // Parse the files, keep only significant lines
            fxLines = new List<string>();
            using (StreamReader sreader = new StreamReader(filename)) {
                while (!sreader.EndOfStream) {
                    string line = sreader.ReadLine();
                    if (!line.StartsWith("//")) {
                        if (line.Contains("//"))
                            line = line.Substring(0, line.IndexOf("//"));
                        line = line.Trim();
                        if (line.Length > 0)
                            fxLines.Add(line);
                    }
                }
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// A null name is returned as is; a name that already has an extension, such as
        /// "smoke.txt", is left unchanged.
        /// </summary>
        private static string EnsureExtension(string filename) {
            if (filename!=null && Path.GetExtension(filename).Length == 0) {
                return Path.ChangeExtension(filename, ".fx");
            }
            else {
                return filename;
            }
        }

        /// <summary>
        /// Builds "&lt;simulator folder&gt;\effects\&lt;name&gt;" for the preferred version, but
        /// only when that version's folder exists; P3Dv5 shares the P3Dv4 folder.
        /// </summary>
        private static string EnsureFSPath(string filename) {
            if (File.Exists(filename)) return filename;

            FSSetting settings = new FSSetting();

            if (settings.PreferredFSVersion == FSVersion.P3Dv2 && Directory.Exists(settings.P3Dv2Path)) {
                return $"{settings.P3Dv2Path}\\effects\\{filename}";
            }
            else if (settings.PreferredFSVersion == FSVersion.P3Dv3 && Directory.Exists(settings.P3Dv3Path)) {
                return $"{settings.P3Dv3Path}\\effects\\{filename}";
            }
            else if ((settings.PreferredFSVersion == FSVersion.P3Dv4 || settings.PreferredFSVersion == FSVersion.P3Dv5) && Directory.Exists(settings.P3Dv4Path)) {
                return $"{settings.P3Dv4Path}\\effects\\{filename}";
            }
            else if (settings.PreferredFSVersion == FSVersion.FSX && Directory.Exists(settings.FSXPath)) {
                return $"{settings.FSXPath}\\effects\\{filename}";
            }
            else if (settings.PreferredFSVersion == FSVersion.FSXSE && Directory.Exists(settings.FSXSEPath)) {
                return $"{settings.FSXSEPath}\\effects\\{filename}";
            }
            else if (settings.PreferredFSVersion == FSVersion.FS2004 && Directory.Exists(settings.FS2004Path)) {
                return $"{settings.FS2004Path}\\effects\\{filename}";
            }

            // With no matching version or no existing folder, the name comes back unchanged and
            // the caller's File.Exists check fails.
            return filename;
        }

        /// <summary>
        /// Uses the invariant culture so "0.5" parses the same on any system locale.
        /// </summary>
        private double ToDouble(string s) {
            return Convert.ToDouble(s, System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        #endregion
    }

}
