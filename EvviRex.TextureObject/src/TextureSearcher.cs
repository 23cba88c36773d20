using System;
using EvviRex.FSUtils;
using EvviRex.Utils;
using System.IO;
using System.Collections.Generic;
using EvviRex.Interfaces;

namespace EvviRex.TextureObject
{
  /// <summary>
  /// A singleton class for searching a texture in different folders.
  /// </summary>
  /// <remarks>This class searches for a texture in different locations, including the location of the initial file,
  /// locations defined in the search path of the settings class, and appends to a fallback folder if texture.cfg file
  /// is detected.</remarks>
  public class TextureSearcher : TransmitEventLogMessage
  {
    private static TextureSearcher mInstance = null;
    private bool debugOutput;
    private FSUtilsSettingsWrapper fsSetting;
    private List<string> possibleFolderFiles;

    /// <summary>
    /// Raised when the searcher has a log message to report.
    /// </summary>
    public event EventLogMessage EventLogMessage;

    /// <summary>
    /// Returns the singleton instance of the TextureSearcher class.
    /// </summary>
    public static TextureSearcher Instance
    {
      get
      {
        // The instance is created lazily without locking, so two threads reaching this first at
        // the same time could each build and register an instance.
        if (mInstance == null)
        {
          mInstance = new TextureSearcher();
        }
        return mInstance;
      }
    }

    /// <summary>
    /// Default private constructor for the singleton object.
    /// </summary>
    private TextureSearcher()
    {
      // Registration with the event distributor is what lets its log messages reach listeners; the
      // finalizer undoes it.
      EventDistributor.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// Default private destructor for the singelton object.
    /// </summary>
    ~TextureSearcher()
    {
      EventDistributor.Instance.UnRegisterComponent(this);
    }

    private void RaiseEventLogMessage(string message, EventLogLevel level)
    {
      if (EventLogMessage != null)
      {
        // Messages are dropped silently when nobody has subscribed.
        EventLogMessage(message, "TextureSearcher", System.DateTime.Now, level);
      }
    }

    /// <summary>
    /// Find a texture based on the file name and the initial file.
    /// </summary>
    /// <param name="filename">The file name of the texture you are looking for.</param>
    /// <param name="startFolder">The folder where the search should start.</param>
    /// <returns>Returns the full path to the texture if it has been found. Null otherwise.</returns>
    /// <remarks>This is a convenient method with just two parameters which does not support liveries. If you want to specify a livery you
    /// must use another method.</remarks>
    public string FindTexture(string filename, string startFolder)
    {
      return FindTexture(filename, startFolder, string.Empty, false);
    }

    /// <summary>
    /// Find a texture in a supplied folder with a supplied file name.
    /// </summary>
    /// <param name="filename">The name of the file without the extension</param>
    /// <param name="startFolder">The folder where the method should start looking for the texture</param>
    /// <param name="livery">The livery of the plane that the method should take into account</param>
    /// <returns>A file path to the texture searched for.</returns>
    /// <remarks>This is a convenient method, the livery does make a difference with silent setup.</remarks>
    public string FindTexture(string filename, string startFolder, string livery)
    {
      return FindTexture(filename, startFolder, livery, false);
    }

    /// <summary>
    /// Find the texture requested and limit to the start folder.
    /// </summary>
    /// <param name="filename">The texture file nameto search for</param>
    /// <param name="startFile">The file is the root of the searching object</param>
    /// <param name="onlyStartFolder">If true we should only search in the folder the start file</param>
    /// <returns>The full path to the texture found.</returns>
    /// <remarks>This is a convenient method, liveries are not taken into account.</remarks>
    public string FindTexture(string filename, string startFile, bool onlyStartFolder)
    {
      return FindTexture(filename, startFile, string.Empty, onlyStartFolder);
    }

    /// <summary>
    /// Add folder to list of folders to search (if they exist)
    /// </summary>
    /// <param name="folder">The main folder used for searching</param>
    /// <param name="livery">The livery of the plane</param>
    /// <remarks>This method always search for <paramref name="folder"/> and also if the livery is not an empty string then
    /// it appends the livery name to the folder: <paramref name="folder"/>.<paramref name="livery"/></remarks>
    private void AddFolderToList(string folder, string livery)
    {
      // The livery folder "folder.livery" is added before the plain folder, so a livery texture
      // takes precedence over the shared one. For folder "texture" and livery "red" the order is
      // "texture.red" then "texture".
      if (livery != string.Empty)
      {
        string tmpFolder = string.Format("{0}.{1}", folder, livery);
        if (Directory.Exists(tmpFolder))
        {
          possibleFolderFiles.Add(tmpFolder);
          if (debugOutput)
          {
            RaiseEventLogMessage("Possible search folder " + tmpFolder, EventLogLevel.Debug);
          }
        }
        else
        {
          if (debugOutput)
          {
            RaiseEventLogMessage("Skipping search folder " + tmpFolder, EventLogLevel.Debug);
          }
        }
      }

      if (Directory.Exists(folder))
      {
        possibleFolderFiles.Add(folder);
        if (debugOutput)
        {
          RaiseEventLogMessage("Possible search folder " + folder, EventLogLevel.Debug);
        }
      }
      else
      {
        if (debugOutput)
        {
          RaiseEventLogMessage("Skipping search folder " + folder, EventLogLevel.Debug);
        }
      }
    }

    /// <summary>
    /// Replaces the variables by their true value.
    /// </summary>
    /// <param name="tp">The path where to search for the textures with variables not substituted</param>
    /// <returns>A path where to search for the textures.</returns>
    private string ReplaceTexturePathVariables(string tp, string fsPath)
    {
      // [FSPATH] is left in place when no simulator folder was detected, so that entry usually
      // fails the Directory.Exists check later and is skipped.
      if (fsPath != string.Empty && tp.Contains("[FSPATH]"))
      {
        tp = tp.Replace("[FSPATH]", fsPath);
      }
      if (tp.Contains("[MCXTEMP]"))
      {
        string path = TempFolder.TempFolderPath("");
        tp = tp.Replace("[MCXTEMP]", path);
      }
      return tp;
    }

    /// <summary>
    /// Check if texture.cfg is used to search for textures in other folders.
    /// </summary>
    /// <remarks>This method parses the texture.cfg file if it exists</remarks>
    private void CheckTextureCfg()
    {
      string msfsPath = fsSetting.MSFSPath;
      List<String> trueList = new List<string>();
      // Each fallback folder is inserted right after the folder whose texture.cfg named it, so
      // fallbacks are searched before the next regular search folder. Only one level is followed:
      // fallbacks of fallbacks are not read.
      foreach (string fl in possibleFolderFiles)
      {
        trueList.Add(fl);
        string textureCfgPath = Path.Combine(fl, "texture.cfg");
        if (File.Exists(textureCfgPath))
        {
          List<string> fallbackList = GetFallbackFolders(textureCfgPath);
          foreach (string fbFolder in fallbackList)
          {
            // A fallback path is first resolved relative to the folder holding texture.cfg; only
            // when that does not exist is it mapped into the MSFS base package.
            string newFolder = Path.Combine(fl, fbFolder);
            if (Directory.Exists(newFolder))
            {
              trueList.Add(newFolder);
              if (debugOutput)
              {
                RaiseEventLogMessage("Fallback search folder " + newFolder, EventLogLevel.Debug);
              }
            }
            else if (msfsPath != string.Empty && fl.StartsWith(msfsPath))
            {
              string tmpFolder = GetMSFSBasePath(msfsPath, fl, fbFolder);
              if (tmpFolder != null && Directory.Exists(tmpFolder))
              {
                trueList.Add(tmpFolder);
                if (debugOutput)
                {
                  // This message is logged at Critical level even though it is only emitted in
                  // debug mode.
                  RaiseEventLogMessage("Fallback search folder " + tmpFolder, EventLogLevel.Critical);
                }
              }
            }
          }
        }
      }
      possibleFolderFiles = trueList;
    }

    /// <summary>
    /// Get the FS Base path from a fallback folder
    /// </summary>
    /// <param name="folder">The base folder (without the fallback)</param>
    /// <param name="fbFolder">The fallback folder</param>
    /// <returns>The path to where the textures will be looked for.</returns>
    private string GetMSFSBasePath(string msfsPath, string folder, string fbFolder)
    {
      string pluginFolder = string.Empty;
      string suffix = string.Empty;
      // First we break the fallback folder into the plugin folder and suffix
      for (int ptr = 0; ptr < fbFolder.Length; ptr++)
      {
        if (fbFolder[ptr] != '.' && fbFolder[ptr] != '\\')
        {
          // A fallback with no leading relative part gives ptr 0, leaves pluginFolder empty and
          // makes the method return null.
          if (ptr > 0)
          {
            pluginFolder = fbFolder.Substring(0, ptr - 1);
            suffix = fbFolder.Substring(ptr);
          }
          break;
        }
      }
      // Then we look for a corresponding base folder.
      if (pluginFolder != string.Empty)
      {
        // This takes the name of the parent of the folder reached by walking up pluginFolder; a
        // package under OneStore or Community maps to the same suffix under
        // Official\OneStore\fs-base.
        string tmpFolder = System.IO.Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(Path.Combine(folder, pluginFolder)))).ToLower();
        if (tmpFolder == "onestore" || tmpFolder == "community")
        {
          return Path.Combine(msfsPath, "Official\\OneStore\\fs-base", suffix);
        }
      }
      return null;
    }

    /// <summary>
    /// Parse the texturecfg file
    /// </summary>
    /// <param name="cfgPath">The path to the texture.cfg file</param>
    /// <returns>The folders that should be added to the list of folders to search.</returns>
    private List<string> GetFallbackFolders(string cfgPath)
    {
      List<String> ret = new List<string>();
      StreamReader re = new StreamReader(cfgPath);
      while (!re.EndOfStream)
      {
        String line = re.ReadLine();
        // Only lines starting with "fallback." count, compared case-insensitively; the value is
        // the text after the first '=' and anything after a second '=' is ignored.
        if (line.ToLower().StartsWith("fallback."))
        {
          string[] arr3 = line.Split(new char[] { '=' });
          ret.Add(arr3[1]);
        }
      }
      re.Close();
      return ret;
    }

    /// <summary>
    /// Generate the first level of possible folders
    /// </summary>
    /// <param name="startFile">The start file of the searching algorithm</param>
    private void GenerateListPossibleFolders(string startFile, string livery, bool onlyStartFolder)
    {
      possibleFolderFiles = new List<string>();
      // The start folder is always searched first, before any configured search path.
      string startFolder = Path.GetDirectoryName(startFile);
      AddFolderToList(startFolder, livery);
      // Detection is based on the start file's location, so the [FSPATH] substitution follows the
      // simulator the model belongs to.
      FSVersion fsver = fsSetting.DetectFSFolder(startFile);
      string fsVerPath = fsSetting.GetFSFolder(fsver);
      if (!onlyStartFolder)
      {
        // Search paths are separated by ';' and kept in their configured order, which is the order
        // they are tried.
        foreach (string folder in TextureSettings.Default.TextureSearchPath.Split(new char[] { ';' }))
        {
          string newFolder = ReplaceTexturePathVariables(folder, fsVerPath);
          // An entry containing ':' is treated as absolute (drive letter); any other entry is
          // taken relative to the start folder.
          if (newFolder.Contains(":"))
          {
            AddFolderToList(newFolder, livery);
          }
          else
          {
            AddFolderToList(Path.Combine(startFolder, newFolder), livery);
          }
        }
      }
    }

    /// <summary>
    /// Add the filename to the search
    /// </summary>
    /// <param name="filename">The main filename</param>
    private void AddFilenames(string filename)
    {
      // Until here the list holds folders; afterwards it holds full candidate file paths.
      if (!Path.IsPathRooted(filename))
      {
        for (int id = 0; id < possibleFolderFiles.Count; ++id)
        {
          possibleFolderFiles[id] = Path.GetFullPath(Path.Combine(possibleFolderFiles[id], filename));
        }
      }
      else
      {
        // A rooted file name makes every folder irrelevant, so the list is replaced by that single
        // path.
        possibleFolderFiles.Clear();
        possibleFolderFiles.Add(filename);
        if (debugOutput)
        {
          RaiseEventLogMessage("File is rooted so only checking " + filename, EventLogLevel.Debug);
        }
      }
    }

    /// <summary>
    /// Handle the equivalences between BMP and DDS and PNG and DDS
    /// </summary>
    private void AddTextureEquivalence()
    {
      for (int id = 0; id < possibleFolderFiles.Count; ++id)
      {
        int offset = 0;
        if (TextureSettings.Default.BMPDDSEquivalence)
        {
          string filename = possibleFolderFiles[id];
          if (Path.GetExtension(filename).ToLower() == ".bmp")
          {
            // The alternate is inserted right after the original, so the requested extension is
            // tried first and its equivalent second.
            possibleFolderFiles.Insert(id + 1, Path.ChangeExtension(filename, ".dds"));
            offset++;
          }
          if (Path.GetExtension(filename).ToLower() == ".dds")
          {
            possibleFolderFiles.Insert(id + 1, Path.ChangeExtension(filename, ".bmp"));
            offset++;
          }
        }
        // The PNG check rereads the entry at id, which is still the original file, so a ".dds"
        // entry can gain both a ".bmp" and a ".png" alternate.
        if (TextureSettings.Default.PNGDDSEquivalence)
        {
          string filename = possibleFolderFiles[id];
          if (Path.GetExtension(filename).ToLower() == ".png")
          {
            possibleFolderFiles.Insert(id + 1, Path.ChangeExtension(filename, ".dds"));
            offset++;
          }
          if (Path.GetExtension(filename).ToLower() == ".dds")
          {
            possibleFolderFiles.Insert(id + 1, Path.ChangeExtension(filename, ".png"));
            offset++;
          }
        }
        // Skipping over the inserted entries keeps them from being expanded again, which would
        // otherwise keep adding alternates.
        id += offset;
      }
    }

    /// <summary>
    /// Find the file and limit to the start folder
    /// </summary>
    /// <param name="filename">The file name we are searching for</param>
    /// <param name="startFile">The file is the root of the searching object</param>
    /// <param name="onlyStartFolder">If true we look only in the folder where start file is</param>
    /// <returns>The full path to the found file or null if nothing was found.</returns>
    public string FindTexture(string filename, string startFile, string livery, bool onlyStartFolder)
    {
      // Settings are read anew on each call, so changes made in the property grid apply to the
      // next search.
      fsSetting = new FSUtilsSettingsWrapper();
      TextureSettingsWrapper textSettings = new TextureSettingsWrapper();
      debugOutput = textSettings.TextureSearchDebugOutput;
      if (debugOutput)
      {
        RaiseEventLogMessage("Starting search of texture " + filename, EventLogLevel.Debug);
      }
      // A name that already resolves, relative to the current working directory or absolute, is
      // returned as given without searching.
      if (File.Exists(filename))
      {
        return filename;
      }
      // The order of these steps matters: folders, then texture.cfg fallbacks, then file names,
      // then extension alternates; the first existing file in the final list wins.
      GenerateListPossibleFolders(startFile, livery, onlyStartFolder);
      CheckTextureCfg();
      AddFilenames(filename);
      AddTextureEquivalence();
      foreach (string fl in possibleFolderFiles)
      {
        if (File.Exists(fl))
        {
          if (debugOutput)
          {
            RaiseEventLogMessage("Found texture " + fl, EventLogLevel.Debug);
          }
          return fl;
        }
      }
      if (debugOutput)
      {
        RaiseEventLogMessage("Texture not found " + filename, EventLogLevel.Debug);
      }
      return null;
    }
  }
}
