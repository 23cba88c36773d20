/*
 * Tracks the per-script progress of one terrain tile, whose geometry is derived from its name
 * through TerrainLod.GetFromString. The constructor turns the tile's extents into a four-corner
 * polygon with Y negated. The status dictionary is keyed by script instance, and the group is
 * expected to seed it with NotRan before lookups happen. GetNextScript claims the first runnable
 * script by marking it Processing. The primary and secondary status methods condense the distinct
 * statuses present into at most two values for display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using EvviRex.Autogen;
using EvviRex.Geometry;

namespace EvviRex.scenProc.BatchRunner
{
    [DataContract(IsReference = true)]
    public class WorkflowTile
    {
        #region Fields

        /// <summary>
        /// Indexing throws for a script that was never set, which is why AddTile and AddScript seed
        /// NotRan.
        /// </summary>
        [DataMember] private readonly Dictionary<WorkflowScript, WorkflowTileStatus> _statusDict;
        /// <summary>
        /// The corners run min/min, max/min, max/max, min/max, with Y negated. They are computed
        /// once at construction and serialized with the tile.
        /// </summary>
        [DataMember] private readonly PointF[] _points;

        #endregion

        #region Properties

        [DataMember]
        public string Name { get; set; }

        #endregion

        #region Constructors

        public WorkflowTile(string tileName)
        {
            Name = tileName;
            _statusDict = new Dictionary<WorkflowScript, WorkflowTileStatus>();
            TerrainLod lod = TerrainLod.GetFromString(tileName);
            _points = new PointF[4];
            _points[0] = new PointF(Convert.ToSingle(lod.Extends.Min.X), -Convert.ToSingle(lod.Extends.Min.Y));
            _points[1] = new PointF(Convert.ToSingle(lod.Extends.Max.X), -Convert.ToSingle(lod.Extends.Min.Y));
            _points[2] = new PointF(Convert.ToSingle(lod.Extends.Max.X), -Convert.ToSingle(lod.Extends.Max.Y));
            _points[3] = new PointF(Convert.ToSingle(lod.Extends.Min.X), -Convert.ToSingle(lod.Extends.Max.Y));
        }

        #endregion

        #region Methods

        /// <summary>
        /// The extents are recomputed from Name on every call. Assigning a new Name changes the
        /// result here but not the stored points.
        /// </summary>
        public BoundingBox GetExtends()
        {
            return TerrainLod.GetFromString(Name).Extends;
        }

        public PointF[] GetPoints()
        {
            return _points;
        }
        
        /// <summary>
        /// Distinct statuses are returned in the dictionary's enumeration order, which decides what
        /// index 0 and index 1 hold in the callers below.
        /// </summary>
        private List<WorkflowTileStatus> GetUsedStatuses()
        {
            List<WorkflowTileStatus> ret = new List<WorkflowTileStatus>();

            foreach (KeyValuePair<WorkflowScript, WorkflowTileStatus> dictionaryEntry in _statusDict)
            {
                if (!ret.Contains(dictionaryEntry.Value))
                {
                    ret.Add(dictionaryEntry.Value);
                }
            }

            return ret;
        }

        /// <summary>
        /// When done is true, the result is DoneWithError if that status is present and Done
        /// otherwise. When done is false, it is Processing if present and NotRan otherwise. For
        /// example, {NotRan, Done, DoneWithError} gives NotRan when done is false and DoneWithError
        /// when done is true.
        /// </summary>
        private static WorkflowTileStatus SelectHighestStatus(List<WorkflowTileStatus> statuses, bool done)
        {

            if (done)
            {
                if (!statuses.Contains(WorkflowTileStatus.DoneWithError))
                {
                    return WorkflowTileStatus.Done;
                }

                return WorkflowTileStatus.DoneWithError;
            }

            if (!statuses.Contains(WorkflowTileStatus.Processing))
            {
                return WorkflowTileStatus.NotRan;
            }

            return WorkflowTileStatus.Processing;
        }

        /// <summary>
        /// With one or two distinct statuses the first one is returned, so {Done, NotRan} yields
        /// Done. With three or more the result is Processing or NotRan.
        /// </summary>
        public WorkflowTileStatus GetPrimaryStatus()
        {
            List<WorkflowTileStatus> statuses = GetUsedStatuses();
            return statuses.Count switch
            {
                0 => WorkflowTileStatus.NotRan,
                1 or 2 => statuses[0],
                _ => SelectHighestStatus(statuses, false)
            };
        }

        /// <summary>
        /// With two distinct statuses the second is returned, so {NotRan, Done} yields Done. With
        /// three or more the result is Done or DoneWithError.
        /// </summary>
        public WorkflowTileStatus GetSecondaryStatus()
        {
            List<WorkflowTileStatus> statuses = GetUsedStatuses();
            return statuses.Count switch
            {
                0 => WorkflowTileStatus.NotRan,
                1 => statuses[0],
                2 => statuses[1],
                _ => SelectHighestStatus(statuses, true)
            };
        }

        public WorkflowTileStatus GetStatus(WorkflowScript script)
        {
            return _statusDict[script];
        }

        /// <summary>
        /// The indexer adds the key if it is missing and overwrites it otherwise.
        /// </summary>
        public void SetStatus(WorkflowScript script, WorkflowTileStatus status)
        {
            _statusDict[script] = status;
        }

        /// <summary>
        /// After removal, any lookup for this script throws. That includes GetStatus,
        /// GetTotalStatus, and IsDone or Reset when the script is enabled.
        /// </summary>
        public void RemoveStatus(WorkflowScript script)
        {
            _statusDict.Remove(script);
        }

        /// <summary>
        /// Processing counts as not pending here. A tile whose remaining scripts are all running is
        /// therefore treated as done, and GetNextTile skips it. Short-circuiting skips the
        /// dictionary lookup for disabled or disallowed scripts.
        /// </summary>
        public bool IsDone(List<WorkflowScript> scripts, WorkflowGroup group)
        {
            foreach (WorkflowScript script in scripts)
            {
                if (script.Enabled && group.GetScriptAllowed(script) && _statusDict[script] == WorkflowTileStatus.NotRan)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The allowed flags come from workflow.ActiveGroup. Marking the script Processing before
        /// returning it means repeated calls hand out successive scripts, and null comes back once
        /// none is left at NotRan.
        /// </summary>
        public WorkflowScript GetNextScript(Workflow workflow)
        {
            foreach (WorkflowScript script in workflow.GetScripts())
            {
                if (script.Enabled && workflow.ActiveGroup.GetScriptAllowed(script) && _statusDict[script] == WorkflowTileStatus.NotRan)
                {
                    SetStatus(script, WorkflowTileStatus.Processing);
                    return script;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes one line for the name, then one line per listed script, disabled ones included,
        /// with the file name and status separated by a tab.
        /// </summary>
        public string GetTotalStatus(List<WorkflowScript> scripts)
        {
            System.IO.StringWriter str = new System.IO.StringWriter();
            str.WriteLine("Name: " + Name);
            foreach (WorkflowScript script in scripts)
            {
                str.WriteLine("{0}\t{1}", System.IO.Path.GetFileName(script.Script), _statusDict[script].ToString());
            }

            return str.ToString();
        }

        /// <summary>
        /// Disabled scripts are skipped before any lookup. Processing and Done statuses are left
        /// alone unless all is true.
        /// </summary>
        public void Reset(List<WorkflowScript> scripts, bool all)
        {
            foreach (WorkflowScript script in scripts)
            {
                if (!script.Enabled)
                {
                    continue;
                }

                if (all || _statusDict[script] == WorkflowTileStatus.DoneWithError)
                {
                    SetStatus(script, WorkflowTileStatus.NotRan);
                }
            }
        }

        #endregion
    }
}
