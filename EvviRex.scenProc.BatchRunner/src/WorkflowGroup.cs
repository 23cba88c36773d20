/*
 * Holds a named set of tiles together with a per-script allowed flag. Tiles are found by exact
 * name, and AddTile refuses duplicate names. Each tile's status dictionary is seeded with NotRan
 * for the scripts it is given, so lookups for those scripts succeed. GetNextTile walks the tiles
 * in list order and returns the first one that still has an enabled, allowed script at NotRan.
 * WorkflowScript defines no Equals or GetHashCode, so both this class's dictionary and each tile's
 * dictionary match scripts by instance, and callers must pass the same script objects throughout.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace EvviRex.scenProc.BatchRunner
{
    [DataContract(IsReference = true)]
    public class WorkflowGroup
    {
        #region Fields

        /// <summary>
        /// Tiles are kept in insertion order, which is the order GetNextTile visits them.
        /// </summary>
        [DataMember] private readonly List<WorkflowTile> _tiles;

        /// <summary>
        /// Lookups throw KeyNotFoundException for a script that was never added through the
        /// constructor or AddScript.
        /// </summary>
        [DataMember] [Browsable(false)] private readonly Dictionary<WorkflowScript, bool> _scriptAllowed;

        #endregion

        #region Properties

        [DataMember]
        [Browsable(false)]
        public bool Enabled { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string CustomAttribute1 { get; set; }

        [DataMember]
        public string CustomAttribute2 { get; set; }

        [DataMember]
        public string CustomAttribute3 { get; set; }

        [DataMember]
        public string CustomAttribute4 { get; set; }

        [DataMember]
        public string CustomAttribute5 { get; set; }

        [DataMember]
        public string CustomAttribute6 { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Every script starts out allowed. A script that appears twice in the list makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public WorkflowGroup(List<WorkflowScript> scripts)
        {
            _tiles = new List<WorkflowTile>();
            Name = "Group";
            CustomAttribute1 = string.Empty;
            CustomAttribute2 = string.Empty;
            CustomAttribute3 = string.Empty;
            CustomAttribute4 = string.Empty;
            CustomAttribute5 = string.Empty;
            CustomAttribute6 = string.Empty;
            Enabled = true;
            _scriptAllowed = new Dictionary<WorkflowScript, bool>();
            foreach (WorkflowScript script in scripts)
            {
                _scriptAllowed.Add(script, true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This returns the same list object the group stores, so changes a caller makes to it
        /// alter the group's tiles.
        /// </summary>
        public List<WorkflowTile> GetTiles()
        {
            return _tiles;
        }

        public void ToggleScriptAllowed(WorkflowScript script)

        {
            _scriptAllowed[script] = !_scriptAllowed[script];
        }

        public bool GetScriptAllowed(WorkflowScript script)
        {
            return _scriptAllowed[script];
        }

        /// <summary>
        /// TryAdd keeps an existing allowed flag unchanged. Every tile is still set to NotRan for
        /// the script, so calling this again for a known script also resets its progress on all
        /// tiles.
        /// </summary>
        public void AddScript(WorkflowScript script)
        {
            _scriptAllowed.TryAdd(script, true);
            foreach (WorkflowTile tile in GetTiles())
            {
                tile.SetStatus(script, WorkflowTileStatus.NotRan);
            }
        }

        /// <summary>
        /// A name that is already present is silently ignored.
        /// </summary>
        public void AddTile(string tileName, List<WorkflowScript> scripts)
        {
            if (SelectTile(tileName) == null)
            {
                WorkflowTile tile = new WorkflowTile(tileName);
                foreach (WorkflowScript script in scripts) //not using AddScript() due to not modifying collection
                {
                    tile.SetStatus(script, WorkflowTileStatus.NotRan);
                }

                _tiles.Add(tile);
            }
        }

        /// <summary>
        /// An unknown name leaves the list unchanged.
        /// </summary>
        public void RemoveTile(string tileName)
        {
            WorkflowTile tile = SelectTile(tileName);
            if (tile != null)
            {
                _tiles.Remove(tile);
            }
        }

        /// <summary>
        /// The comparison is an ordinal, case-sensitive string match; the first match wins, and the
        /// method returns null when no tile has the name.
        /// </summary>
        public WorkflowTile SelectTile(string tileName)
        {
            foreach (WorkflowTile tile in _tiles)
            {
                if (tile.Name == tileName)
                {
                    return tile;
                }
            }

            return null;
        }

        public void ClearTiles()
        {
            _tiles.Clear();
        }

        /// <summary>
        /// The method returns null once every tile reports done. IsDone consults this group's
        /// allowed flags.
        /// </summary>
        public WorkflowTile GetNextTile(List<WorkflowScript> scripts)
        {
            foreach (WorkflowTile tile in _tiles)
            {
                if (!tile.IsDone(scripts, this))
                {
                    return tile;
                }
            }

            return null;
        }

        /// <summary>
        /// The method returns an empty string when no tile has the name.
        /// </summary>
        public string GetTileStatus(string tileName, List<WorkflowScript> scripts)
        {
            foreach (WorkflowTile workflowTile in _tiles)
            {
                if (workflowTile.Name == tileName)
                {
                    return workflowTile.GetTotalStatus(scripts);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The ?. makes an unknown name a no-op. With all set to true every enabled script is
        /// reset; otherwise only DoneWithError results go back to NotRan.
        /// </summary>
        public void ResetTile(string tileName, bool all, List<WorkflowScript> scripts)
        {
            SelectTile(tileName)?.Reset(scripts, all);
        }

        /// <summary>
        /// Only enabled scripts change. The allowed flag is not checked here, so scripts that are
        /// disallowed but enabled are also overwritten.
        /// </summary>
        public void SetTileStatus(string tileName, WorkflowTileStatus status, List<WorkflowScript> scripts)
        {
            WorkflowTile tile = SelectTile(tileName);
            if (tile != null)
            {
                foreach (WorkflowScript script in scripts)
                {
                    if (script.Enabled)
                    {
                        tile.SetStatus(script, status);
                    }
                }
            }
        }

        #endregion
    }
}
