using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// The MSFS virtual file system: every package below the simulator's Community and Official folders is laid over
    /// one root (M:\), so a package folder maps to a virtual path and a virtual path back to the package that holds it.
    /// </summary>
    public class MsfsVirtualFileSystem
    {
        private static readonly string VirtualRoot = "M:" + Path.DirectorySeparatorChar;
        private readonly List<string> _packageFolders = new();

        public void Initialize(string rootPath)
        {
            Clear();
            foreach (string folder in new[] { Path.Combine(rootPath, "Community"), Path.Combine(rootPath, "Official") })
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }

                // Community\<package>, Official\<store>\<package>: a package has a layout.json or manifest.json
                foreach (string dir in Directory.GetDirectories(folder).Concat(Directory.GetDirectories(folder).SelectMany(Directory.GetDirectories)))
                {
                    if (File.Exists(Path.Combine(dir, "layout.json")) || File.Exists(Path.Combine(dir, "manifest.json")))
                    {
                        _packageFolders.Add(Path.GetFullPath(dir));
                    }
                }
            }
        }

        public void Clear()
        {
            _packageFolders.Clear();
        }

        /// <summary>
        /// A folder inside a package becomes the same folder below the virtual root; any other folder stays as it is.
        /// </summary>
        public string GetVirtualPath(string folder)
        {
            string full = Path.GetFullPath(folder);
            foreach (string package in _packageFolders)
            {
                if (full.StartsWith(package, StringComparison.OrdinalIgnoreCase))
                {
                    return VirtualRoot + full.Substring(package.Length).TrimStart('\\', '/');
                }
            }

            return folder;
        }

        /// <summary>
        /// A folder below the virtual root becomes the first package folder that holds it (or stays virtual when none
        /// does); any other folder stays as it is.
        /// </summary>
        public string ResolvePath(string folder)
        {
            int root = folder.IndexOf(@"M:", StringComparison.OrdinalIgnoreCase);
            if (_packageFolders.Count == 0 || root < 0 || (root > 0 && folder[root - 1] != '/' && folder[root - 1] != '\\'))
            {
                return folder;
            }

            string relative = folder.Substring(root + 2).TrimStart('\\', '/');
            foreach (string package in _packageFolders)
            {
                string real = Path.Combine(package, relative);
                if (Directory.Exists(real))
                {
                    return real;
                }
            }

            return folder;
        }
    }
}
