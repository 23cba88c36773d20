/*
 * Lets the user place, browse, edit and remove placements of the scenery's active object model on
 * a map. The map's current position supplies the coordinates of each new placement, and the Add,
 * Remove, Next and Previous buttons change the scenery's active placement, then raise
 * PlacementChanged so other components follow. UpdateForm syncs the property grid and button
 * states with the scenery. The form registers with the EventDistributor only after its state is
 * set up and unregisters while closing, when it also writes the map position back to the settings.
 */
using EvviRex.MapRenderer;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Interfaces.Events;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// Places instances of the scenery's active object model on the map. Scenery, object and
    /// placement events from the distributor all end in UpdateForm.
    /// </summary>
    public class ObjectPlacementForm : FormMemory, ITransmitPlacementChanged, IReceivePlacementChanged, IReceiveSceneryChanged, IReceiveObjectChanged
    {
        private CheckBox chkRandomHeading;
        /// <summary>
        /// The scenery whose active model and active placement every handler reads and changes;
        /// OnSceneryChanged can replace it or set it to null.
        /// </summary>
        private Scenery _scenery;
        private SplitContainer splitContainer1;
        private MapRendererControl mapRenderer;
        private Button cmdRemovePosition;
        private Button cmdAddPosition;
        private Button cmdNextPosition;
        private Button cmdPrevPosition;
        private PropertyGrid pgdPlacement;
        /// <summary>
        /// Raised with the active placement and this form as sender, so receivers can tell where
        /// the change came from.
        /// </summary>
        public event PlacementChanged? PlacementChanged;

        public void OnPlacementChanged(object placement, object sender)
        {
            UpdateForm();
        }

        public void OnSceneryChanged(SceneryChangeLevel level, object? scenery)
        {
            // An argument that is not a Scenery leaves the form without scenery, so UpdateForm
            // clears the grid and disables every button.
            _scenery = scenery as Scenery ?? null;
            // Runs only when a scenery was passed; unlike the constructor, it activates the first
            // placement without checking ActiveObjectModelHasPlacement.
            _scenery?.ActivateFirstPlacementActiveObjectModel();
            UpdateForm();
        }

        public void OnObjectChanged(ObjectChangeLevel level, object? obj, object? sender, string changeDescription)
        {
            UpdateForm();
        }

        private System.ComponentModel.IContainer? components = null;

        public ObjectPlacementForm(Scenery scenery)
        {
            InitializeComponent();
            _scenery = scenery;
            // A model without placements is left with no active placement, which the map check
            // below handles.
            if (_scenery.ActiveObjectModelHasPlacement)
            {
                _scenery.ActivateFirstPlacementActiveObjectModel();
            }
            // The map gets the scenery before its position is set, so it can draw the scenery's
            // placements.
            mapRenderer.SetScenery(scenery);
            // With no active placement, the map opens at the last saved latitude and longitude.
            if (scenery.ActiveObjectPlacement == null)
            {
                mapRenderer.Position = new ObjectPlacement(ModelConverterXUISettings.Default.LastLatitude,
                    ModelConverterXUISettings.Default.LastLongitude, ObjectModel3DSettingsWrapper.DefaultImageComplexity);
            }
            else
            {
                mapRenderer.Position = scenery.ActiveObjectPlacement;
            }

            UpdateForm();
            // Registered last, so incoming events reach a form whose map and grid are already set.
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Remove needs an active placement. Stepping also needs at least two placements of the
        /// active model.
        /// </summary>
        private void UpdateForm()
        {
            if (_scenery?.ActiveObjectPlacement != null)
            {
                pgdPlacement.SelectedObject = _scenery.ActiveObjectPlacement;
                cmdRemovePosition.Enabled = true;
                // With exactly one placement, Remove is enabled but stepping is not, since Next or
                // Previous would land on the same placement.
                if (_scenery.ActiveObjectModelPlacementList.Count > 1)
                {
                    cmdNextPosition.Enabled = true;
                    cmdPrevPosition.Enabled = true;
                }
                else
                {
                    cmdNextPosition.Enabled = false;
                    cmdPrevPosition.Enabled = false;
                }
            }
            else
            {
                // Clearing the grid keeps it from holding a placement the scenery no longer has
                // active.
                pgdPlacement.SelectedObject = null;
                cmdRemovePosition.Enabled = false;
                cmdNextPosition.Enabled = false;
                cmdPrevPosition.Enabled = false;
            }
        }

        private void cmdAddPosition_Click(object sender, EventArgs e)
        {
            // The point currently shown on the map becomes the new placement's location.
            var placement = mapRenderer.Position;
            // Ties the new placement to the active model, which must exist when Add is clicked.
            placement.GUID = _scenery.ActiveObjectModel!.Guid;
            if (chkRandomHeading.Checked)
            {
                // Scales the random fraction to degrees; for example, 0.25 gives a heading of 90.
                placement.Heading = RandomHelper.Instance.NextDouble() * 360.0;
            }
            else
            {
                // The remembered heading is read here; this form never writes it.
                placement.Heading = ModelConverterXUISettings.Default.LastHeading;
            }
            // The new placement's data is read by RaisePlacementChanged from the scenery's active
            // placement, not from this local variable.
            _scenery.AddItem(placement);
            RaisePlacementChanged();
            UpdateForm();
        }

        /// <summary>
        /// Sends the active placement with this form as sender, and does nothing without
        /// subscribers.
        /// </summary>
        private void RaisePlacementChanged()
        {
            if (PlacementChanged != null)
            {
                PlacementChanged(_scenery.ActiveObjectPlacement!, this);
            }
        }

        private void cmdRemovePosition_Click(object sender, EventArgs e)
        {
            _scenery.RemoveItem(_scenery.ActiveObjectPlacement!);
            // Moves the active placement onto a neighbour of the removed one, so the map and
            // receivers have something to show when placements remain.
            _scenery.ActivateNextPlacementActiveObjectModel();
            // When no placement is left, the map stays where it was.
            if (_scenery.ActiveObjectPlacement != null)
            {
                mapRenderer.Position = _scenery.ActiveObjectPlacement;
            }
            RaisePlacementChanged();
        }

        private void ObjectPlacementForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saving the map position lets the next form open at the same spot.
            ModelConverterXUISettings.Default.LastLongitude = mapRenderer.Position.Longitude;
            ModelConverterXUISettings.Default.LastLatitude = mapRenderer.Position.Latitude;
            ModelConverterXUISettings.Default.LastAltitude = mapRenderer.Position.Altitude;
            // Unregisters so the distributor stops calling a closed form.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void cmdNextPosition_Click(object sender, EventArgs e)
        {
            // Enabled only with two or more placements, so an active placement is expected here.
            _scenery.ActivateNextPlacementActiveObjectModel();
            // Receivers are told before the map moves, but they already see the new active
            // placement because the scenery was changed first.
            RaisePlacementChanged();
            mapRenderer.Position = _scenery.ActiveObjectPlacement;
            UpdateForm();
        }

        private void cmdPrevPosition_Click(object sender, EventArgs e)
        {
            // Mirrors the Next handler, stepping backwards through the active model's placements.
            _scenery.ActivatePreviousPlacementActiveObjectModel();
            RaisePlacementChanged();
            mapRenderer.Position = _scenery.ActiveObjectPlacement;
            UpdateForm();
        }

        private void pgdPlacement_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // The grid edits the active placement object directly, so the only thing left to do is
            // tell the other components.
            RaisePlacementChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container exists only if components were added to it; base.Dispose
            // still runs either way.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The constructor replaces the map's initial all-zero placement.
        /// </summary>
        private void InitializeComponent()
        {
            ObjectPlacement objectPlacement1 = new ObjectPlacement();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPlacementForm));
            splitContainer1 = new SplitContainer();
            mapRenderer = new MapRendererControl();
            chkRandomHeading = new CheckBox();
            cmdRemovePosition = new Button();
            cmdAddPosition = new Button();
            cmdNextPosition = new Button();
            cmdPrevPosition = new Button();
            pgdPlacement = new PropertyGrid();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(mapRenderer);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(chkRandomHeading);
            splitContainer1.Panel2.Controls.Add(cmdRemovePosition);
            splitContainer1.Panel2.Controls.Add(cmdAddPosition);
            splitContainer1.Panel2.Controls.Add(cmdNextPosition);
            splitContainer1.Panel2.Controls.Add(cmdPrevPosition);
            splitContainer1.Panel2.Controls.Add(pgdPlacement);
            splitContainer1.Size = new Size(734, 457);
            splitContainer1.SplitterDistance = 533;
            splitContainer1.TabIndex = 27;
            // 
            // mapRenderer
            // 
            mapRenderer.Dock = DockStyle.Fill;
            mapRenderer.Location = new Point(0, 0);
            mapRenderer.Name = "mapRenderer";
            objectPlacement1.AltIsAgl = true;
            objectPlacement1.Altitude = 0D;
            objectPlacement1.Complexity = ImageComplexity.VERY_SPARSE;
            objectPlacement1.GUID = new Guid("00000000-0000-0000-0000-000000000000");
            objectPlacement1.Heading = 0D;
            objectPlacement1.InstanceID = new Guid("00000000-0000-0000-0000-000000000000");
            objectPlacement1.Latitude = 0D;
            objectPlacement1.Longitude = 0D;
            objectPlacement1.NoAutogenSuppresion = false;
            objectPlacement1.NoCrash = false;
            objectPlacement1.NoFog = false;
            objectPlacement1.NoShadow = false;
            objectPlacement1.NoZTest = false;
            objectPlacement1.NoZWrite = false;
            objectPlacement1.Pitch = 0D;
            objectPlacement1.Roll = 0D;
            objectPlacement1.Scale = 1D;
            mapRenderer.Position = objectPlacement1;
            mapRenderer.SelectOnlyActiveObjectModel = true;
            mapRenderer.Size = new Size(533, 457);
            mapRenderer.TabIndex = 1;
            // 
            // chkRandomHeading
            // 
            chkRandomHeading.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            chkRandomHeading.Location = new Point(3, 432);
            chkRandomHeading.Name = "chkRandomHeading";
            chkRandomHeading.Size = new Size(188, 24);
            chkRandomHeading.TabIndex = 34;
            chkRandomHeading.Text = "Random heading";
            chkRandomHeading.UseVisualStyleBackColor = true;
            // 
            // cmdRemovePosition
            // 
            cmdRemovePosition.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdRemovePosition.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdRemovePosition.Location = new Point(131, 403);
            cmdRemovePosition.Name = "cmdRemovePosition";
            cmdRemovePosition.Size = new Size(60, 23);
            cmdRemovePosition.TabIndex = 33;
            cmdRemovePosition.Text = "&Remove";
            cmdRemovePosition.UseVisualStyleBackColor = true;
            cmdRemovePosition.Click += cmdRemovePosition_Click;
            // 
            // cmdAddPosition
            // 
            cmdAddPosition.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAddPosition.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmdAddPosition.Location = new Point(65, 403);
            cmdAddPosition.Name = "cmdAddPosition";
            cmdAddPosition.Size = new Size(60, 23);
            cmdAddPosition.TabIndex = 32;
            cmdAddPosition.Text = "&Add";
            cmdAddPosition.UseVisualStyleBackColor = true;
            cmdAddPosition.Click += cmdAddPosition_Click;
            // 
            // cmdNextPosition
            // 
            cmdNextPosition.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdNextPosition.Location = new Point(34, 403);
            cmdNextPosition.Name = "cmdNextPosition";
            cmdNextPosition.Size = new Size(25, 23);
            cmdNextPosition.TabIndex = 31;
            cmdNextPosition.Text = "&>";
            cmdNextPosition.UseVisualStyleBackColor = true;
            cmdNextPosition.Click += cmdNextPosition_Click;
            // 
            // cmdPrevPosition
            // 
            cmdPrevPosition.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdPrevPosition.Location = new Point(3, 403);
            cmdPrevPosition.Name = "cmdPrevPosition";
            cmdPrevPosition.Size = new Size(25, 23);
            cmdPrevPosition.TabIndex = 30;
            cmdPrevPosition.Text = "&<";
            cmdPrevPosition.UseVisualStyleBackColor = true;
            cmdPrevPosition.Click += cmdPrevPosition_Click;
            // 
            // pgdPlacement
            // 
            pgdPlacement.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pgdPlacement.Location = new Point(3, 12);
            pgdPlacement.Name = "pgdPlacement";
            pgdPlacement.Size = new Size(188, 385);
            pgdPlacement.TabIndex = 0;
            pgdPlacement.PropertyValueChanged += pgdPlacement_PropertyValueChanged;
            // 
            // ObjectPlacementForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(734, 457);
            Controls.Add(splitContainer1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "ObjectPlacementForm";
            Text = "Object placement";
            FormClosing += ObjectPlacementForm_FormClosing;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
