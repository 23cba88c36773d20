/*
 * Describes one script to be run over tiles, together with its LOD level, user variable slots,
 * timeout, requeue limit and log folder. The ComponentModel attributes control how each property
 * shows in a property grid, and the file name editor lets the user browse for the script path.
 * Instances are serialized as data contracts with reference tracking. Because there is no equality
 * override, each instance is a separate key in the group and tile dictionaries. GenerateJobs hands
 * this script and a group to a new JobGenerator to produce the jobs covering a bounding box.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;
using EvviRex.Geometry;

namespace EvviRex.scenProc.BatchRunner
{
    [DataContract(IsReference = true)]
    public class WorkflowScript
    {
        #region Properties

        /// <summary>
        /// The grid shows a file chooser for this value. Only the file name part of the path
        /// appears in WorkflowTile.GetTotalStatus.
        /// </summary>
        [DataMember]
        [Category("General")]
        [Description("The path to the script to run")]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string Script { get; set; }

        [DataMember]
        [Category("General")]
        [Description("Title/description of the script")]
        public string Title { get; set; }

        /// <summary>
        /// Hidden from the grid. When false, WorkflowGroup.SetTileStatus, WorkflowTile.IsDone,
        /// GetNextScript and Reset all skip this script.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool Enabled { get; set; }

        /// <summary>
        /// The parameterless constructor sets this to LOD10.
        /// </summary>
        [DataMember]
        [Category("General")]
        [Description("The LOD size at which the script should be run")]
        public LodSize LODSize { get; set; }

        [DataMember]
        [Category("General")]
        [Description("Indicate that all tiles of the group are processed in parallel for this script")]
        public bool ProcessAllTilesParallel { get; set; }

        [DataMember]
        [Category("General")]
        [Description("Indicate that this script should be only once for all tiles")]
        public bool ProcessOnlyOnce { get; set; }
        
        #region Variables

        /// <summary>
        /// New instances leave every slot at None, the enum's zero value.
        /// </summary>
        [DataMember]
        [Category("User variables")]
        [Description("The type of the first user variable to pass to the script")]
        public UserVariableType UserVariable0 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the second user variable to pass to the script")]
        public UserVariableType UserVariable1 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the third user variable to pass to the script")]
        public UserVariableType UserVariable2 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the fourth user variable to pass to the script")]
        public UserVariableType UserVariable3 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the fifth user variable to pass to the script")]
        public UserVariableType UserVariable4 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the sixth user variable to pass to the script")]
        public UserVariableType UserVariable5 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the seventh user variable to pass to the script")]
        public UserVariableType UserVariable6 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the eighth user variable to pass to the script")]
        public UserVariableType UserVariable7 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the ninth user variable to pass to the script")]
        public UserVariableType UserVariable8 { get; set; }

        [DataMember]
        [Category("User variables")]
        [Description("The type of the tenth user variable to pass to the script")]
        public UserVariableType UserVariable9 { get; set; }

        #endregion

        /// <summary>
        /// Defaults to 120.
        /// </summary>
        [DataMember]
        [Category("Batch runner settings")]
        [Description("The maximum duration in minutes that the jobs of the script are allowed to run")]
        public int JobTimeOut { get; set; }

        /// <summary>
        /// Defaults to 5.
        /// </summary>
        [DataMember]
        [Category("Batch runner settings")]
        [Description("The maximum number of times failed jobs are requeued, use a value of 0 to not requeue jobs at all")]
        public int JobRequeueCount { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        [DataMember]
        [Category("Batch runner settings")]
        [Description("The folder where the log files of the jobs are saved, leave empty to not save the log files at all")]
        public string LogFolder { get; set; }

        /// <summary>
        /// No constructor assigns these three, so they stay null unless they are copied from
        /// another script.
        /// </summary>
        [DataMember]
        [Category("Custom attributes")]
        [Description("The first custom attribute for this script")]
        public string CustomAttribute1 { get; set; }

        [DataMember]
        [Category("Custom attributes")]
        [Description("The second custom attribute for this script")]
        public string CustomAttribute2 { get; set; }

        [DataMember]
        [Category("Custom attributes")]
        [Description("The third custom attribute for this script")]
        public string CustomAttribute3 { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Script and Title are left null here. Deserialization does not run this constructor, so
        /// these defaults apply only to instances created in code.
        /// </summary>
        public WorkflowScript()
        {
            Enabled = true;
            LODSize = LodSize.LOD10;
            JobRequeueCount = 5;
            JobTimeOut = 120;
            LogFolder = string.Empty;
        }

        /// <summary>
        /// Copies every property into a new, separate instance. Because dictionaries match scripts
        /// by instance, the copy has no allowed flag or tile status until it is added.
        /// </summary>
        public WorkflowScript(WorkflowScript script)
        {
            Script = script.Script;
            Title = script.Title;
            Enabled = script.Enabled;
            LODSize = script.LODSize;
            ProcessAllTilesParallel = script.ProcessAllTilesParallel;
            ProcessOnlyOnce = script.ProcessOnlyOnce;
            UserVariable0 = script.UserVariable0;
            UserVariable1 = script.UserVariable1;
            UserVariable2 = script.UserVariable2;
            UserVariable3 = script.UserVariable3;
            UserVariable4 = script.UserVariable4;
            UserVariable5 = script.UserVariable5;
            UserVariable6 = script.UserVariable6;
            UserVariable7 = script.UserVariable7;
            UserVariable8 = script.UserVariable8;
            UserVariable9 = script.UserVariable9;
            JobTimeOut = script.JobTimeOut;
            JobRequeueCount = script.JobRequeueCount;
            LogFolder = script.LogFolder;
            CustomAttribute1 = script.CustomAttribute1;
            CustomAttribute2 = script.CustomAttribute2;
            CustomAttribute3 = script.CustomAttribute3;
        }

        /// <summary>
        /// Chaining to this() applies the defaults first, and then the path is set.
        /// </summary>
        public WorkflowScript(string script) : this()
        {
            Script = script;
        }

        #endregion

        #region Methods

        #region Jobs generation

        /// <summary>
        /// A fresh generator is created on each call. The coordinates are passed with Y before X,
        /// in the order min Y, min X, max Y, max X, and the final argument is false.
        /// </summary>
        public List<Job> GenerateJobs(BoundingBox bbox, WorkflowGroup group)
        {
            JobGenerator jobGenerator = new JobGenerator(this, group);
            return jobGenerator.GenerateAreaJobs(
                bbox.Min.Y,
                bbox.Min.X,
                bbox.Max.Y,
                bbox.Max.X,
                false);
        }
        #endregion

        #endregion
    }
}
