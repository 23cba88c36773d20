/*
 * Finds a texture file on disk for a model. FindTexture tries the name as given, then the model's
 * own folder, then folders the caller added, then each entry of the TextureSearchPath setting, and
 * stops at the first hit. Each candidate goes through CheckFolder. CheckFolder maps it through the
 * shared virtual file structure, skips folders already visited in this search, tests the file name
 * and its extension equivalents, and recurses into fallback folders listed in a texture.cfg. The
 * search keeps its state in fields (_foundTexture, _targetTextureName, _checkedFolder), and
 * FindTexture resets them at its start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Texture.Object
{
    public class TextureSearcher : Interfaces.Interfaces.ITextureSearcher, ITransmitEventLogMessages
    {
        /// <summary>
        /// Copied from the TextureSearchDebugOutput setting at the start of every FindTexture, so a
        /// change to the setting takes effect on the next search.
        /// </summary>
        private bool _debugOutput;
        /// <summary>
        /// Lowercased, duplicate-free folders that stay in place across searches until
        /// ClearTempSearchPath; each search tries them before the configured search path.
        /// </summary>
        private readonly List<string> _tempSearchPath = new();
        private string _targetTextureName;
        private string _foundTexture;
        private readonly MsfsVirtualFileSystem _virtualStructure = new();
        /// <summary>
        /// Real folders already examined in the current search. Besides avoiding repeated disk
        /// checks, it stops texture.cfg fallbacks that point back at each other from recursing
        /// forever.
        /// </summary>
        private readonly List<string> _checkedFolder = new();
        /// <summary>
        /// Records which root _virtualStructure was last initialized for, so
        /// InitializeVirtualStructure only rebuilds it when a search starts under a different root.
        /// </summary>
        private FsVersion _virtualStructureVersion = FsVersion.Unknown;

        public event EventLogMessages EventLogMessages;

        /// <summary>
        /// Registers with the EventDistributor singleton on construction; the finalizer unregisters
        /// the same instance.
        /// </summary>
        public TextureSearcher()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~TextureSearcher()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            // Messages are dropped unless debug output was enabled when the current search began;
            // each one is sent as a one-element list tagged with this class name.
            if (!_debugOutput)
            {
                return;
            }

            EventLogMessages?.Invoke(new List<EventLogMessage>{new(message, nameof(TextureSearcher), DateTime.Now, level, string.Empty)});
        }

        public void AddTempSearchPath(List<string> folders)
        {
            foreach (string folder in folders)
            {
                // Entries are compared after lowercasing, so "C:\Tex" and "c:\tex" count as one.
                // They are not otherwise normalized, so a relative entry is later resolved against
                // the current directory by Path.GetFullPath in CheckFolder.
                string lowerFolder = folder.ToLower();
                if (!_tempSearchPath.Contains(lowerFolder))
                {
                    _tempSearchPath.Add(lowerFolder);
                }
            }
        }

        public void ClearTempSearchPath()
        {
            _tempSearchPath.Clear();
        }

        /// <summary>
        /// Returns the full path of the first match, or null. A non-empty livery is tried as a
        /// suffix before each temporary or configured folder, e.g. "texture.red" before "texture".
        /// With onlyStartFolder set, only the model's folder and its texture.cfg fallbacks are
        /// searched.
        /// </summary>
        public string FindTexture(string textureFilename, string startPath, string livery = "", bool onlyStartFolder = false)
        {
            _debugOutput = TextureSettings.Default.TextureSearchDebugOutput;

            // Clearing per search lets folders visited by an earlier call be visited again.
            _checkedFolder.Clear();

            RaiseEventLogMessage("Starting searching for texture " + textureFilename, EventLogLevel.Information);

            // quick check if the texture name is an absolute path
            if (File.Exists(textureFilename))
            {
                // A name that already exists as a file, absolute or relative to the working
                // directory, is returned exactly as passed, not expanded, and the virtual
                // structure is left untouched.
                return textureFilename;
            }

            _targetTextureName = textureFilename;
            _foundTexture = null;

            // Must run before GetVirtualPath below, because it decides which root, if any, the
            // virtual structure is built from for startPath.
            InitializeVirtualStructure(startPath);

            // start with start folder
            string objectFolder = Path.GetDirectoryName(startPath);
            // startPath is the model file, so its directory is searched first; this virtual form
            // is also the base for relative search path entries below.
            string objectFolderVirtual = _virtualStructure.GetVirtualPath(objectFolder);
            CheckFolder(objectFolderVirtual);

            // check the search path only if not deactivated
            if (!onlyStartFolder)
            {
                // The folder substituted for [FSPATH], derived from startPath, so models under
                // different installations get different values.
                string fsPath = FsUtilsSettingsWrapper.GetFsFolder(FsUtilsSettingsWrapper.DetectFsFolder(startPath));

                foreach (string searchPath in _tempSearchPath)
                {
                    if (livery != string.Empty)
                    {
                        CheckFolder(searchPath + "." + livery);
                    }

                    CheckFolder(searchPath);
                }

                List<string> folders = GetSearchPathFolders();

                foreach (string folder in folders)
                {
                    string folderReplaced = ReplaceTexturePathVariables(folder, fsPath);
                    // An entry containing ':' is taken as absolute, e.g. after [FSPATH] expands to
                    // a drive path. Any other entry is joined to the model's folder, so
                    // "..\texture" for a model in x\obj\model becomes x\obj\texture once
                    // CheckFolder calls GetFullPath.
                    string path = folderReplaced.Contains(':')
                        ? folderReplaced
                        : Path.Combine(objectFolderVirtual, folderReplaced);
                    if (livery != string.Empty)
                    {
                        CheckFolder(path + "." + livery);
                    }

                    CheckFolder(path);
                }
            }

            if (_foundTexture != null)
            {
                RaiseEventLogMessage("Found texture " + _foundTexture, EventLogLevel.Information);
            }
            else
            {
                RaiseEventLogMessage("Texture not found " + textureFilename, EventLogLevel.Information);
            }

            return _foundTexture;
        }

        /// <summary>
        /// Depth first: tests this folder, then its texture.cfg fallbacks. Once _foundTexture is
        /// set, every pending call returns at once, so the first hit in search order wins.
        /// </summary>
        private void CheckFolder(string folder)
        {
            if (_foundTexture != null)
            {
                return;
            }

            folder = Path.GetFullPath(folder);

            // Candidates are built as virtual paths; the resolved real folder is what gets tested
            // on disk and recorded in _checkedFolder.
            string realPath = _virtualStructure.ResolvePath(folder);

            // check if the folder exists and not already checked
            if (!Directory.Exists(realPath) || _checkedFolder.Contains(realPath))
            {
                return;
            }

            RaiseEventLogMessage("Possible search folder " + realPath, EventLogLevel.Information);

            // Recorded before the file test and the recursion, so a fallback chain that leads back
            // here ends at the check above.
            _checkedFolder.Add(realPath);

            string possiblePath = Path.Combine(realPath, _targetTextureName);

            CheckFileEquivalences(possiblePath);

            string cfgPath = Path.GetFullPath(Path.Combine(realPath, "texture.cfg"));

            RaiseEventLogMessage("checking CFG " + cfgPath, EventLogLevel.Information);

            if (!File.Exists(cfgPath))
            {
                return;
            }

            List<string> fallbackFolders = GetFallbackFolders(cfgPath);

            foreach (string folderFallback in fallbackFolders)
            {
                // Fallbacks are resolved against the virtual folder, not realPath, so "..\shared"
                // from ...\model\texture gives ...\model\shared before ResolvePath maps it.
                string fallbackPath = Path.Combine(folder, folderFallback);
                fallbackPath = Path.GetFullPath(fallbackPath);

                // A fallback naming the folder itself, such as ".", is skipped.
                if (fallbackPath == folder)
                {
                    continue;
                }

                CheckFolder(fallbackPath);

                // Each fallback is also tried under the root of drive M:, after the
                // folder-relative form.
                string msfsDefault = Path.Combine(@"M:\", folderFallback);
                msfsDefault = Path.GetFullPath(msfsDefault);
                CheckFolder(msfsDefault);
            }
        }

        /// <summary>
        /// Tries the exact name first, then other extensions as the settings allow: .bmp and .png
        /// map to .dds, and .dds maps to .bmp, then to .png. The test is case-sensitive, so
        /// "wall.BMP" gets no substitute. Only one of the first three branches can match a given
        /// extension. The last check is guarded so it cannot overwrite a .bmp hit.
        /// </summary>
        private void CheckFileEquivalences(string path)
        {
            CheckFile(path);

            if (_foundTexture != null)
            {
                return;
            }

            if (Path.GetExtension(path) == ".bmp" && TextureSettings.Default.BMPDDSEquivalence)
            {
                CheckFile(Path.ChangeExtension(path, ".dds"));
            }

            if (Path.GetExtension(path) == ".png" && TextureSettings.Default.PNGDDSEquivalence)
            {
                CheckFile(Path.ChangeExtension(path, ".dds"));
            }

            if (Path.GetExtension(path) == ".dds" && TextureSettings.Default.BMPDDSEquivalence)
            {
                CheckFile(Path.ChangeExtension(path, ".bmp"));
            }

            if (_foundTexture != null || Path.GetExtension(path) != ".dds" ||
                !TextureSettings.Default.PNGDDSEquivalence)
            {
                return;
            }

            CheckFile(Path.ChangeExtension(path, ".png"));
        }

        /// <summary>
        /// Only sets _foundTexture, never clears it; callers check it between attempts.
        /// </summary>
        private void CheckFile(string file)
        {
            if (File.Exists(file))
            {
                _foundTexture = Path.GetFullPath(file);
            }
        }

        /// <summary>
        /// [FSPATH] is replaced only when fsPath is non-empty; otherwise the token stays in the
        /// path. Every occurrence of each token is replaced.
        /// </summary>
        private static string ReplaceTexturePathVariables(string texturePath, string fsPath)
        {
            if (!string.Equals(fsPath, string.Empty) && texturePath.Contains("[FSPATH]"))
            {
                texturePath = texturePath.Replace("[FSPATH]", fsPath);
            }

            if (texturePath.Contains("[MCXTEMP]"))
            {
                texturePath = texturePath.Replace("[MCXTEMP]", TempFolder.TempFolderPath(""));
            }

            return texturePath;
        }

        /// <summary>
        /// Collects, in file order, the value of each line starting with "fallback." in any case:
        /// "fallback.1=..\texture" yields "..\texture". Only the text between the first and second
        /// '=' is kept, untrimmed. A matching line with no '=' throws IndexOutOfRangeException.
        /// </summary>
        private static List<string> GetFallbackFolders(string cfgPath)
        {
            List<string> folders = new();

            using StreamReader sr = new(cfgPath);
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                if (line == null || !line.StartsWith("fallback.", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string[] text = line.Split('=');
                folders.Add(text[1]);
            }

            sr.Close();
            return folders;
        }

        private static List<string> GetSearchPathFolders()
        {
            string texturePath = TextureSettings.Default.TextureSearchPath;
            // Empty entries are kept: a trailing ';' yields "", which joins to the model folder
            // itself and is then skipped as already checked.
            string[] folders = texturePath.Split(';');

            List<string> returnList = [.. folders];

            return returnList;
        }

        /// <summary>
        /// Chooses the root by case-insensitive prefix of the object path, testing Msfs2020Path
        /// first, so it wins if both match. An empty root setting is skipped because every string
        /// starts with "". Outside both roots the structure is cleared and the version reset, so
        /// the next search under a root rebuilds it.
        /// </summary>
        private void InitializeVirtualStructure(string objectPath)
        {
            string objFolderPath = Path.GetFullPath(objectPath).ToLower();
            string msfs2020Path = FsUtilsSettingsWrapper.Msfs2020Path.ToLower();
            string msfs2024Path = FsUtilsSettingsWrapper.Msfs2024Path.ToLower();

            if (msfs2020Path != string.Empty && objFolderPath.StartsWith(msfs2020Path))
            {
                if (_virtualStructureVersion != FsVersion.MSFS2020)
                {
                    _virtualStructure.Initialize(msfs2020Path);
                }

                _virtualStructureVersion = FsVersion.MSFS2020;
            }
            else if (msfs2024Path != string.Empty && objFolderPath.StartsWith(msfs2024Path))
            {
                if (_virtualStructureVersion != FsVersion.MSFS2024)
                {
                    _virtualStructure.Initialize(msfs2024Path);
                }

                _virtualStructureVersion = FsVersion.MSFS2024;
            }
            else
            {
                _virtualStructure.Clear();
                _virtualStructureVersion = FsVersion.Unknown;
            }
        }
    }
}
