/*
 * Holds a batch workflow: an ordered script list, which AddScript also passes to every group, and
 * groups of tiles whose per-script status records progress. The scripts, groups, active group and
 * view settings are saved with DataContractSerializer. ActiveScript and ActiveTiles exist only at
 * run time. After each batch of jobs, a driver calls ProcessFinishedTiles. That call marks the
 * in-flight tiles for the active script. It then picks the same tile's next script, the next
 * pending tile or the next enabled group, and GetNextScript turns that choice into jobs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.BatchRunner
{
    /// <summary>
    /// IsReference preserves object identity in the XML, so after loading, _activeGroup is the same
    /// object as its entry in _groups.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Workflow
    {
        [DataMember] private readonly List<WorkflowScript> _scripts;
        [DataMember] private readonly List<WorkflowGroup> _groups;
        [DataMember] private WorkflowGroup _activeGroup;

        public WorkflowGroup ActiveGroup => _activeGroup;

        public WorkflowScript ActiveScript { get; private set; }

        public List<WorkflowTile> ActiveTiles { get; private set; }

        [DataMember] public LodSize LODSize { get; set; }

        [DataMember] public float Zoom { get; set; }

        [DataMember] public PointF MoveOffset { get; set; }

        public string Filename { get; set; }

        public Workflow()
        {
            _scripts = new List<WorkflowScript>();

            _groups = new List<WorkflowGroup>();
            // The first group is built around the script list and made active, so a new workflow
            // starts with an active group.
            var group0 = new WorkflowGroup(_scripts);
            _groups.Add(group0);
            _activeGroup = group0;

            LODSize = LodSize.LOD4;
            Zoom = 3.0f;
            MoveOffset = new PointF(0, 0);

            ActiveTiles = new List<WorkflowTile>();
        }

        public List<WorkflowScript> GetScripts()
        {
            return _scripts;
        }

        public List<WorkflowGroup> GetGroups()
        {
            return _groups;
        }

        public void AddScript(WorkflowScript script)
        {
            _scripts.Add(script);
            foreach (var group in _groups)
            {
                group.AddScript(script);
            }
        }

        public void AddGroup(WorkflowGroup group)
        {
            _groups.Add(group);
            _activeGroup = group;
        }

        public void AddTile(string tileName)
        {
            // A tile name already in the active group is ignored; a new tile starts as NotRan for
            // every script currently in the list.
            if (_activeGroup.SelectTile(tileName) == null)
            {
                var tile = new WorkflowTile(tileName);

                foreach (var script in _scripts)
                {
                    tile.SetStatus(script, WorkflowTileStatus.NotRan);
                }

                _activeGroup.GetTiles().Add(tile);
            }
        }

        public void RemoveScript(int selectedScript)
        {
            var script = _scripts[selectedScript];
            // The script is removed by reference, and its status is then dropped from the tiles of
            // every group, not just the active one.
            _scripts.Remove(script);

            foreach (var group in _groups)
            {
                foreach (var tile in group.GetTiles())
                {
                    tile.RemoveStatus(script);
                }
            }
        }

        public void RemoveGroup(int selectedGroup)
        {
            _groups.RemoveAt(selectedGroup);
            // The group before the removed one becomes active, or the new first group when group 0 is removed.
            _activeGroup = _groups[Math.Max(0, selectedGroup - 1)];
        }

        public void RemoveTile(string tileName)
        {
            _activeGroup.RemoveTile(tileName);
        }

        public void ClearTiles()
        {
            foreach (var group in _groups)
            {
                group.ClearTiles();
            }
        }

        public void MoveScriptUp(int selectedScript)
        {
            // Expects selectedScript of at least 1; moving index 2 removes it and reinserts it at
            // 1, swapping it with its predecessor.
            var tmp = _scripts[selectedScript];
            _scripts.RemoveAt(selectedScript);
            _scripts.Insert(selectedScript - 1, tmp);
        }

        public void MoveScriptDown(int selectedScript)
        {
            // Expects selectedScript below Count - 1; moving index 1 reinserts it at 2, swapping
            // it with the script after it.
            var tmp = _scripts[selectedScript];
            _scripts.RemoveAt(selectedScript);
            _scripts.Insert(selectedScript + 1, tmp);
        }

        //
        // Save
        //
        public void Save()
        {
            // Relies on Filename having been set by an earlier Save(filename) or Load.
            Save(Filename);
        }

        //
        // Save
        //
        public void Save(string filename)
        {
            // Construct serializer object
            var s = new DataContractSerializer(typeof(Workflow));

            // Open File
            var stream1 = new FileStream(filename, FileMode.Create);

            // Serialize Data
            s.WriteObject(stream1, this);
            stream1.Close();

            // Filename changes only after the write, so a later Save() targets this file.
            Filename = filename;
        }

        //
        // Load
        //
        public static Workflow Load(string filename)
        {
            // Construct serializer object
            var s = new DataContractSerializer(typeof(Workflow));

            // Open File
            var stream1 = new FileStream(filename, FileMode.Open);

            // Deserialize Data
            var workflow = (Workflow)s.ReadObject(stream1);
            stream1.Close();

            workflow.Filename = filename;
            // DataContractSerializer does not run the constructor, so without this ActiveTiles
            // would be null; ActiveScript stays null after a load.
            workflow.ActiveTiles = new List<WorkflowTile>();

            return workflow;
        }

        //
        // Return the tile with status not ran
        //
        public List<WorkflowTile> GetNextTile()
        {
            var tiles = new List<WorkflowTile>();

            // The result holds at most one tile, and it is empty when the active group has nothing
            // left to run.
            var tile = _activeGroup.GetNextTile(_scripts);
            if (tile != null)
            {
                tiles.Add(tile);
            }
            return tiles;
        }

        //
        // Return the tile status
        //
        public string GetTileStatus(string tileName)
        {
            return _activeGroup.GetTileStatus(tileName, _scripts);
        }

        //
        // Reset tile
        //
        public void ResetTile(string tileName, bool all)
        {
            _activeGroup.ResetTile(tileName, all, _scripts);
        }

        //
        // Modify tile status
        //
        public void SetTileStatus(string tileName, WorkflowTileStatus status)
        {
            _activeGroup.SetTileStatus(tileName, status, _scripts);
        }

        //
        // Change active group by index
        //
        public void ActivateGroup(int selectedGroup)
        {
            _activeGroup = _groups[selectedGroup];
        }

        //
        // Activate next enabled group
        //
        public bool ActivateNextGroup()
        {
            // Only groups after the active one are searched, and disabled ones are skipped. With
            // groups [A, B(disabled), C] and A active, C becomes active; when none qualifies, the
            // active group stays unchanged and false is returned.
            var i = _groups.IndexOf(_activeGroup);
            if (i < _groups.Count - 1)
            {
                for (var pos = i + 1; pos < _groups.Count; pos++)
                {
                    if (_groups[pos].Enabled)
                    {
                        _activeGroup = _groups[pos];
                        return true;
                    }
                }
            }

            return false;
        }

        //
        // Process finished tiles
        //
        public void ProcessFinishedTiles(bool withErrors, bool feedAllowed, out List<Job> newJobs, out bool groupChanged)
        {
            groupChanged = false;
            newJobs = new List<Job>();

            // Every in-flight tile gets the same result for the script that just finished.
            if (ActiveTiles.Count > 0 && ActiveScript != null)
            {
                foreach (var tile in ActiveTiles)
                {
                    if (withErrors)
                    {
                        tile.SetStatus(ActiveScript, WorkflowTileStatus.DoneWithError);
                    }
                    else
                    {
                        tile.SetStatus(ActiveScript, WorkflowTileStatus.Done);
                    }
                }
            }

            if (!feedAllowed)
            {
                // Clearing the in-flight state means the next call marks nothing and starts fresh.
                ActiveTiles = new List<WorkflowTile>();
                ActiveScript = null;
                return;
            }

            // The first in-flight tile keeps going with its next script until it reports done for
            // the active group.
            if (ActiveTiles.Count > 0 && !ActiveTiles[0].IsDone(GetScripts(), ActiveGroup))
            {
                newJobs = GetNextScript();

                return;
            }

            ActiveTiles = GetNextTile();
            if (ActiveTiles.Count > 0)
            {
                newJobs = GetNextScript();

                return;
            }

            // When ActivateNextGroup returns false, the query below runs on the same, exhausted
            // group, so no jobs result.
            groupChanged = ActivateNextGroup();
            ActiveTiles = GetNextTile();
            if (ActiveTiles.Count > 0)
            {
                newJobs = GetNextScript();
            }
        }

        //
        // Return jobs to be executed
        //
        private List<Job> GetNextScript()
        {
            // The next script is chosen from the first in-flight tile's statuses.
            ActiveScript = ActiveTiles[0].GetNextScript(this);

            List<Job> newJobs;
            if (ActiveScript.ProcessOnlyOnce)
            {
                newJobs = new List<Job>();
                ActiveTiles = new List<WorkflowTile>();

                var firstSet = false;

                foreach (var tile in _activeGroup.GetTiles())
                {
                    // Tiles still marked Processing are taken again alongside NotRan ones.
                    if (tile.GetStatus(ActiveScript) == WorkflowTileStatus.NotRan ||
                        tile.GetStatus(ActiveScript) == WorkflowTileStatus.Processing)
                    {
                        tile.SetStatus(ActiveScript, WorkflowTileStatus.Processing);

                        // A run-once script produces jobs from the first pending tile's extents
                        // only, yet all pending tiles become in-flight, so they are all marked
                        // when that run finishes.
                        if (!firstSet)
                        {
                            var jobs = ActiveScript.GenerateJobs(tile.GetExtends(), ActiveGroup);
                            newJobs.AddRange(jobs);

                            firstSet = true;
                        }

                        ActiveTiles.Add(tile);
                    }
                }
            }
            else if (ActiveScript.ProcessAllTilesParallel)
            {
                newJobs = new List<Job>();
                ActiveTiles = new List<WorkflowTile>();

                foreach (var tile in _activeGroup.GetTiles())
                {
                    if (tile.GetStatus(ActiveScript) == WorkflowTileStatus.NotRan ||
                        tile.GetStatus(ActiveScript) == WorkflowTileStatus.Processing)
                    {
                        tile.SetStatus(ActiveScript, WorkflowTileStatus.Processing);

                        // Here every pending tile gets its own jobs, and all of them run at the
                        // same time.
                        var jobs = ActiveScript.GenerateJobs(tile.GetExtends(), ActiveGroup);
                        newJobs.AddRange(jobs);

                        ActiveTiles.Add(tile);
                    }
                }
            }
            else
            {
                // A sequential script narrows the in-flight set to a single tile, dropping any
                // tiles carried over from a parallel or run-once step.
                if (ActiveTiles.Count > 1)
                {
                    var activeTile = ActiveTiles[0];
                    ActiveTiles = new List<WorkflowTile>();
                    ActiveTiles.Add(activeTile);
                }
                newJobs = ActiveScript.GenerateJobs(ActiveTiles[0].GetExtends(), ActiveGroup);
            }

            return newJobs;
        }
    }
}
