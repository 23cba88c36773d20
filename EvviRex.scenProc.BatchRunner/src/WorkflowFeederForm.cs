/*
 * The form keeps a single Workflow that the toolbar edits by opening, saving, adding scripts and
 * adding tiles, and it draws that workflow's active group as a tile map. The runner calls
 * OnReportedStatus on each tick. When feeding is on, the workflow settles the finished tiles and
 * returns the next jobs, which go out through NewJobsToProcess together with the active script's
 * settings. GetMapCapture renders the same drawing as the map control, but off screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace EvviRex.scenProc.BatchRunner
{
    /// <summary>
    /// Feeds the batch runner from a workflow: while feeding is on and the runner reports its workers
    /// idle with an empty queue, the tiles just run are marked done and the jobs of the next script
    /// or tile are handed to the runner. The tiles are drawn on a map coloured by their status.
    /// </summary>
    public class WorkflowFeederForm : Form
    {
        public delegate void NewJobs(List<Job> jobs, int timeout, int requeueCount, string logFolder);
        public event NewJobs NewJobsToProcess;

        private Workflow workflow = new Workflow();
        /// <summary>
        /// CheckOnClick makes the button a toggle, and its checked state is the switch that
        /// OnReportedStatus tests; the form clears it itself once no jobs remain.
        /// </summary>
        private readonly ToolStripButton cmdFeed = new ToolStripButton("Feed jobs") { CheckOnClick = true };
        private readonly TextBox txtTile = new TextBox { Dock = DockStyle.Top };
        private readonly PictureBox picMap = new PictureBox { Dock = DockStyle.Fill, BackColor = Color.White };
        private readonly PropertyGrid propScript = new PropertyGrid { Dock = DockStyle.Right, Width = 260 };

        public WorkflowFeederForm()
        {
            var toolStrip = new ToolStrip();
            toolStrip.Items.Add("Open workflow", null, (s, e) => OpenWorkflow());
            toolStrip.Items.Add("Save workflow", null, (s, e) => SaveWorkflow());
            toolStrip.Items.Add("Add script", null, (s, e) => AddScript());
            // Invalidate repaints the map so the new tile shows at once.
            toolStrip.Items.Add("Add tile", null, (s, e) => { workflow.AddTile(txtTile.Text); picMap.Invalidate(); });
            toolStrip.Items.Add(cmdFeed);
            picMap.Paint += (s, e) => DrawMap(e.Graphics, picMap.Size);
            Controls.Add(picMap);
            Controls.Add(propScript);
            Controls.Add(txtTile);
            Controls.Add(toolStrip);
            ClientSize = new Size(800, 500);
            Text = "Workflow feeder";
        }

        /// <summary>
        /// Called with the runner's status on every update tick.
        /// </summary>
        public void OnReportedStatus(int numWorkers, bool workersIdle, bool queueEmpty, bool errors)
        {
            // Any one failing condition returns with nothing changed, so tiles are settled only
            // when workers exist, all are idle and the queue is drained.
            if (!cmdFeed.Checked || numWorkers == 0 || !workersIdle || !queueEmpty)
            {
                return;
            }

            // The runner's errors flag goes to the workflow unchanged, and the second output is
            // discarded.
            workflow.ProcessFinishedTiles(errors, true, out List<Job> jobs, out bool _);
            picMap.Invalidate();
            if (jobs.Count == 0)
            {
                // Every tile of every enabled group is done.
                cmdFeed.Checked = false;
                return;
            }

            // The settings are read after ProcessFinishedTiles has run, so they come from
            // whichever script is active at that point.
            var script = workflow.ActiveScript;
            NewJobsToProcess?.Invoke(jobs, script.JobTimeOut, script.JobRequeueCount, script.LogFolder);
        }

        /// <summary>
        /// The tile map as a JPEG image, for the e-mail progress report.
        /// </summary>
        public Stream GetMapCapture()
        {
            // Math.Max keeps the bitmap at least 1 by 1, because a zero width or height, as with a
            // collapsed control, makes the Bitmap constructor throw.
            var bitmap = new Bitmap(Math.Max(picMap.Width, 1), Math.Max(picMap.Height, 1));
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                DrawMap(g, bitmap.Size);
            }
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Jpeg);
            // The stream is rewound so the caller reads the JPEG from its start.
            stream.Position = 0;
            return stream;
        }

        private void DrawMap(Graphics g, Size size)
        {
            // Tile points are longitude and minus latitude in degrees.
            g.TranslateTransform(size.Width / 2f + workflow.MoveOffset.X, size.Height / 2f + workflow.MoveOffset.Y);
            // The translation comes first, so the scale works about the shifted centre; with Zoom
            // 10, one degree of tile coordinates spans 10 pixels.
            g.ScaleTransform(workflow.Zoom, workflow.Zoom);
            // A pen width of 0 draws one pixel wide at any zoom instead of scaling with the
            // transform.
            using var pen = new Pen(Color.Black, 0);
            foreach (var tile in workflow.ActiveGroup.GetTiles())
            {
                using var brush = new SolidBrush(StatusColor(tile.GetPrimaryStatus()));
                g.FillPolygon(brush, tile.GetPoints());
                g.DrawPolygon(pen, tile.GetPoints());
            }
        }

        /// <summary>
        /// Any status not listed here is drawn light grey.
        /// </summary>
        private static Color StatusColor(WorkflowTileStatus status) => status switch
        {
            WorkflowTileStatus.Processing => Color.Yellow,
            WorkflowTileStatus.Done => Color.LightGreen,
            WorkflowTileStatus.DoneWithError => Color.Red,
            _ => Color.LightGray
        };

        private void OpenWorkflow()
        {
            var dlg = new OpenFileDialog { Filter = "scenProc workflow|*.xml" };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The loaded instance replaces the current one, so later ticks and repaints use
                // it.
                workflow = Workflow.Load(dlg.FileName);
                picMap.Invalidate();
            }
        }

        private void SaveWorkflow()
        {
            var dlg = new SaveFileDialog { Filter = "scenProc workflow|*.xml", FileName = workflow.Filename };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                workflow.Save(dlg.FileName);
            }
        }

        private void AddScript()
        {
            var dlg = new OpenFileDialog { Filter = "scenProc configuration (*.spc)|*.spc" };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // New scripts start with UserVariable0 set to LODBoundingBox, and the property
                // grid then shows the script for editing.
                var script = new WorkflowScript(dlg.FileName) { UserVariable0 = UserVariableType.LODBoundingBox };
                workflow.AddScript(script);
                propScript.SelectedObject = script;
            }
        }
    }
}
