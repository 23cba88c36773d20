/*
 * Shows every vertex of one mesh part as a grid row, lets the user edit the cells, and writes the
 * values back into the part's arrays when Apply is pressed. The constructor fills the grid and
 * registers the form with EventDistributor, and closing the form unregisters it. After Apply
 * writes the arrays, it raises ObjectChanged at GeometryChanged level and passes the whole model.
 * An incoming geometry change refills the grid, or closes the form if the part is no longer in the
 * model. CreateColumns builds the column layout, and FillRows and Apply read it by position, so
 * all three must keep the same order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.ModelConverterX.UI
{
    // <summary>
    /// Form to edit the vertices of a VertexData object
    /// </summary>
    public class VertexEditor : System.Windows.Forms.Form, ITransmitObjectChanged, IReceiveObjectChanged
    {
        #region Fields
        /// <summary>
        /// Model that owns the edited part; it is replaced by the object passed with each incoming
        /// geometry change and is sent out again with this form's own change event.
        /// </summary>
        private ObjectModel _obj;
        /// <summary>
        /// Part being edited; every method casts it to MeshPart, so any other ModelPart makes the
        /// constructor's first FillGrid throw InvalidCastException.
        /// </summary>
        private ModelPart _part;

        private System.Windows.Forms.ToolStripButton tlstiCancel;
        private System.Windows.Forms.ToolStripButton tlstiApply;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.DataGridView grdData;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region event
        /// <summary>
        /// Event to be raised when a object value is changed in the form.
        /// </summary>
        public event EvviRex.Interfaces.Events.ObjectChanged ObjectChanged;

        /// <summary>
        /// Implement ReceiveObjectChanged method, called by event raised.
        /// Object that was changed, can be handled here.
        /// </summary>
        /// <param name="level">Value represents change of property or tree node</param>
        /// <param name="obj">Object that was changed by sender.</param>
        /// <param name="sender">Sender part that was changed.</param>
        /// <param name="changeDescription">Description of what was changed, change can be set in
        /// a SurfaceType change operation.</param>
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Only GeometryChanged and the levels ordered after it cause a refill; lower levels
            // leave the grid as it is.
            if (level < ObjectChangeLevel.GeometryChanged) return;

            _obj = obj as ObjectModel;
            // A part the model no longer holds is not shown again: the form closes, and the return
            // keeps FillGrid from running on the closing form.
            if (_obj.ModelPartList.Contains(_part) == false)
            {
                this.Close();
                return;
            }
            // New rows are built from the part's current arrays, not from the grid's cells.
            this.FillGrid();
        }

        /// <summary>
        /// Method to raise ObjectChanged event in decendents form. 
        /// </summary>
        private void RaiseObjectChanged()
        {
            // Nothing is raised while no handler has subscribed.
            if (ObjectChanged != null)
            {
                // Sends the whole model, not just the part, with this form as sender at
                // GeometryChanged level, the level OnObjectChanged reacts to.
                ObjectChanged(ObjectChangeLevel.GeometryChanged, _obj, this, "Edit vertices");
            }
        }  
        #endregion


        #region Constructors
        /// <summary>
        /// Constructor of the modeless dialog
        /// </summary>
        public VertexEditor(ObjectModel obj, ModelPart part)
        {
            InitializeComponent();

            _obj = obj;
            _part = part;
            // The grid is filled before the form registers for change notifications.
            this.FillGrid();

            //register as object change recipient
            EventDistributor.Instance.RegisterComponent(this);
        }
        #endregion

        #region Modeless dialog methods

        private void FillGrid()
        {
            // Editing starts on the first keystroke in a cell. With the add-row line hidden, the
            // row count equals the part's vertex count, which Apply relies on when it maps row i
            // to vertex i.
            this.grdData.EditMode = DataGridViewEditMode.EditOnKeystroke;
            this.grdData.AllowUserToAddRows = false;

            // Columns come first because FillRows sizes each row array from ColumnCount and fills
            // it by position.
            CreateColumns();
            FillRows();
        }

        private void FillRows()
        {
            // Positions and normals hold three floats per vertex, texture coordinates two, and
            // bone indices, weights and colours four; vertex i starts at i times that stride, so
            // vertex 5 reads PositionArray[15..17] and TextureCoordinateArray[10..11].
            for (int i = 0; i < ((MeshPart)_part).NumberOfVertices; i++)
            {
                object[] row = new object[this.grdData.ColumnCount];
                row[0] = i;
                row[1] = ((MeshPart)_part).PositionArray[3 * i];
                row[2] = ((MeshPart)_part).PositionArray[3 * i + 1];
                row[3] = ((MeshPart)_part).PositionArray[3 * i + 2];
                row[4] = ((MeshPart)_part).NormalArray[3 * i];
                row[5] = ((MeshPart)_part).NormalArray[3 * i + 1];
                row[6] = ((MeshPart)_part).NormalArray[3 * i + 2];
                row[7] = ((MeshPart)_part).TextureCoordinateArray[2 * i];
                row[8] = ((MeshPart)_part).TextureCoordinateArray[2 * i + 1];
                // count tracks the next free cell, because optional groups shift later columns.
                // With all three groups, second texture coordinates take cells 9-10, bone data
                // 11-18 and colour 19-22, 23 cells in all; with none, the row ends at cell 8.
                int count = 9;

                if (((MeshPart)_part).HasTextureCoordinate2)
                {
                    row[count] = ((MeshPart)_part).TextureCoordinate2Array[2 * i];
                    row[count + 1] = ((MeshPart)_part).TextureCoordinate2Array[2 * i + 1];
                    count += 2;
                }

                if (((MeshPart)_part).HasBoneWeight)
                {
                    row[count] = ((MeshPart)_part).BoneIndexArray[4 * i];
                    row[count + 1] = ((MeshPart)_part).BoneIndexArray[4 * i + 1];
                    row[count + 2] = ((MeshPart)_part).BoneIndexArray[4 * i + 2];
                    row[count + 3] = ((MeshPart)_part).BoneIndexArray[4 * i + 3];
                    row[count + 4] = ((MeshPart)_part).WeightArray[4 * i];
                    row[count + 5] = ((MeshPart)_part).WeightArray[4 * i + 1];
                    row[count + 6] = ((MeshPart)_part).WeightArray[4 * i + 2];
                    row[count + 7] = ((MeshPart)_part).WeightArray[4 * i + 3];
                    count += 8;
                }

                // Colour is the last group, so count is not advanced after it.
                if (((MeshPart)_part).HasColor)
                {
                    row[count] = ((MeshPart)_part).ColorArray[4 * i];
                    row[count + 1] = ((MeshPart)_part).ColorArray[4 * i + 1];
                    row[count + 2] = ((MeshPart)_part).ColorArray[4 * i + 2];
                    row[count + 3] = ((MeshPart)_part).ColorArray[4 * i + 3];
                }

                this.grdData.Rows.Add(row);
            }
        }

        private void CreateColumns()
        {
            // Clearing first lets FillGrid run again after a geometry change without duplicating
            // columns; optional groups are added in the order FillRows and Apply use.
            this.grdData.Columns.Clear();
            this.grdData.Columns.Add("index", "#");
            this.grdData.Columns.Add("x", "x");
            this.grdData.Columns.Add("y", "y");
            this.grdData.Columns.Add("z", "z");

            this.grdData.Columns.Add("nx", "nx");
            this.grdData.Columns.Add("ny", "ny");
            this.grdData.Columns.Add("nz", "nz");

            this.grdData.Columns.Add("tx0", "tx0");
            this.grdData.Columns.Add("ty0", "ty0");
            if (((MeshPart)_part).HasTextureCoordinate2)
            {
                this.grdData.Columns.Add("tx1", "tx1");
                this.grdData.Columns.Add("ty1", "ty1");
            }

            if (((MeshPart)_part).HasBoneWeight)
            {
                this.grdData.Columns.Add("bi1", "bi1");
                this.grdData.Columns.Add("bi2", "bi2");
                this.grdData.Columns.Add("bi3", "bi3");
                this.grdData.Columns.Add("bi4", "bi4");
                this.grdData.Columns.Add("bw1", "bw1");
                this.grdData.Columns.Add("bw2", "bw2");
                this.grdData.Columns.Add("bw3", "bw3");
                this.grdData.Columns.Add("bw4", "bw4");
            }

            if (((MeshPart)_part).HasColor)
            {
                this.grdData.Columns.Add("vcr", "vcr");
                this.grdData.Columns.Add("vcg", "vcg");
                this.grdData.Columns.Add("vcb", "vcb");
                this.grdData.Columns.Add("vca", "vca");
            }

            foreach (DataGridViewColumn col in this.grdData.Columns)
            {
                col.Width = 50;
            }

            // The index column is read-only because Apply never reads cell 0; row i always writes
            // vertex i.
            this.grdData.Columns[0].ReadOnly = true;
        }
        #endregion

        #region Event handlers

        private void VertexEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Undoes the constructor's registration with EventDistributor for every way the form
            // closes, including Cancel and the close in OnObjectChanged.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void tlstiCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without writing; only Apply copies grid cells into the part.
            this.Close();
        }

        private void tlstiApply_Click(object sender, System.EventArgs e)
        {
            // Rows map to vertices by position, and cells are read at the offsets FillRows wrote.
            // A cell holding text is converted with the current culture, matching the parsing in
            // CellValidating.
            for (int i = 0; i < this.grdData.RowCount; i++)
            {
                ((MeshPart)_part).PositionArray[3 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[1].Value);
                ((MeshPart)_part).PositionArray[3 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[2].Value);
                ((MeshPart)_part).PositionArray[3 * i + 2] = Convert.ToSingle(this.grdData.Rows[i].Cells[3].Value);

                ((MeshPart)_part).NormalArray[3 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[4].Value);
                ((MeshPart)_part).NormalArray[3 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[5].Value);
                ((MeshPart)_part).NormalArray[3 * i + 2] = Convert.ToSingle(this.grdData.Rows[i].Cells[6].Value);
                
                ((MeshPart)_part).TextureCoordinateArray[2 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[7].Value);
                ((MeshPart)_part).TextureCoordinateArray[2 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[8].Value);

                // Same running offset as FillRows, so each optional group is read from the cells
                // it was written to.
                int count = 9;
                if (((MeshPart)_part).HasTextureCoordinate2)
                {
                    ((MeshPart)_part).TextureCoordinate2Array[2 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[count].Value);
                    ((MeshPart)_part).TextureCoordinate2Array[2 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 1].Value);
                    count += 2;
                }

                // Bone indices are converted to integers and weights to floats; CellValidating
                // already requires the bi columns to hold integers.
                if (((MeshPart)_part).HasBoneWeight)
                {
                    ((MeshPart)_part).BoneIndexArray[4 * i] = Convert.ToInt32(this.grdData.Rows[i].Cells[count].Value);
                    ((MeshPart)_part).BoneIndexArray[4 * i + 1] = Convert.ToInt32(this.grdData.Rows[i].Cells[count + 1].Value);
                    ((MeshPart)_part).BoneIndexArray[4 * i + 2] = Convert.ToInt32(this.grdData.Rows[i].Cells[count + 2].Value);
                    ((MeshPart)_part).BoneIndexArray[4 * i + 3] = Convert.ToInt32(this.grdData.Rows[i].Cells[count + 3].Value);
                    ((MeshPart)_part).WeightArray[4 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 4].Value);
                    ((MeshPart)_part).WeightArray[4 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 5].Value);
                    ((MeshPart)_part).WeightArray[4 * i + 2] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 6].Value);
                    ((MeshPart)_part).WeightArray[4 * i + 3] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 7].Value);
                    count += 8;
                }

                if (((MeshPart)_part).HasColor)
                {
                    ((MeshPart)_part).ColorArray[4 * i] = Convert.ToSingle(this.grdData.Rows[i].Cells[count].Value);
                    ((MeshPart)_part).ColorArray[4 * i + 1] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 1].Value);
                    ((MeshPart)_part).ColorArray[4 * i + 2] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 2].Value);
                    ((MeshPart)_part).ColorArray[4 * i + 3] = Convert.ToSingle(this.grdData.Rows[i].Cells[count + 3].Value);
                }
            }

            // One change event is raised after every row is written, so listeners receive the
            // finished geometry.
            this.RaiseObjectChanged();
        }
        #endregion

        /// <summary>
        /// Every edited cell must parse as a float, and bone index cells as an integer. Cancelling the event keeps focus in the cell
        /// until the value is fixed, and the row's error text shows why. Parsing uses the current
        /// culture.
        /// </summary>
        private void grdData_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            float result = 0;
            int intResult = 0;
            // Bone index columns are found by the bi prefix set in CreateColumns and must pass
            // both parses, so 2 passes but 2.5 is rejected.
            if (!float.TryParse(e.FormattedValue.ToString(), out result) ||
                (this.grdData.Columns[e.ColumnIndex].Name.StartsWith("bi") && !int.TryParse(e.FormattedValue.ToString(), out intResult)))
            {
                e.Cancel = true;
                this.grdData.Rows[e.RowIndex].ErrorText = "Value not valid";
            }
            else
            {
                // Clearing the text removes an earlier error mark once the edited cell holds a
                // valid value.
                this.grdData.Rows[e.RowIndex].ErrorText = string.Empty;
            }
        }
        #region Dispose and disposing

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VertexEditor));
                this.grdData = new System.Windows.Forms.DataGridView();
                this.toolStrip1 = new System.Windows.Forms.ToolStrip();
                this.tlstiApply = new System.Windows.Forms.ToolStripButton();
                this.tlstiCancel = new System.Windows.Forms.ToolStripButton();
                ((System.ComponentModel.ISupportInitialize)(this.grdData)).BeginInit();
                this.toolStrip1.SuspendLayout();
                this.SuspendLayout();
                // 
                // grdData
                // 
                this.grdData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                this.grdData.Dock = System.Windows.Forms.DockStyle.Fill;
                this.grdData.Location = new System.Drawing.Point(0, 25);
                this.grdData.Name = "grdData";
                this.grdData.Size = new System.Drawing.Size(800, 425);
                this.grdData.TabIndex = 0;
                this.grdData.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.grdData_CellValidating);
                // 
                // toolStrip1
                // 
                this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiApply,
            this.tlstiCancel});
                this.toolStrip1.Location = new System.Drawing.Point(0, 0);
                this.toolStrip1.Name = "toolStrip1";
                this.toolStrip1.Size = new System.Drawing.Size(800, 25);
                this.toolStrip1.TabIndex = 1;
                this.toolStrip1.Text = "toolStrip1";
                // 
                // tlstiApply
                // 
                this.tlstiApply.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                this.tlstiApply.Image = ((System.Drawing.Image)(resources.GetObject("tlstiApply.Image")));
                this.tlstiApply.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.tlstiApply.Name = "tlstiApply";
                this.tlstiApply.Size = new System.Drawing.Size(58, 22);
                this.tlstiApply.Text = "Apply";
                this.tlstiApply.Click += new System.EventHandler(this.tlstiApply_Click);
                // 
                // tlstiCancel
                // 
                this.tlstiCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                this.tlstiCancel.Image = ((System.Drawing.Image)(resources.GetObject("tlstiCancel.Image")));
                this.tlstiCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.tlstiCancel.Name = "tlstiCancel";
                this.tlstiCancel.Size = new System.Drawing.Size(63, 22);
                this.tlstiCancel.Text = "Cancel";
                this.tlstiCancel.Click += new System.EventHandler(this.tlstiCancel_Click);
                // 
                // VertexEditor
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
                this.ClientSize = new System.Drawing.Size(800, 450);
                this.Controls.Add(this.grdData);
                this.Controls.Add(this.toolStrip1);
                this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
                this.Name = "VertexEditor";
                this.Text = "Vertex Editor";
                this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VertexEditor_FormClosing);
                ((System.ComponentModel.ISupportInitialize)(this.grdData)).EndInit();
                this.toolStrip1.ResumeLayout(false);
                this.toolStrip1.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();

            }
            #endregion
        }
}
