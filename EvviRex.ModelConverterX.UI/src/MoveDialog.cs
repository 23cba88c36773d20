/*
 * A WinForms tool window that shifts the current object model by X, Y and Z offsets typed into
 * three numeric fields. Center and Snap to ground compute offsets from the model's bounding box
 * and write them into the fields, and Move reads the fields and moves the reference point and the
 * geometry. The dialog tracks the current model and scenery through EventDistributor callbacks,
 * and raises ObjectChanged after each move. It is registered in the constructor and unregistered
 * when the form closes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils.Error;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// Shifts the object relative to its reference point by the offsets in the three fields. Center
    /// and Snap to ground only fill the fields; Move applies them.
    /// </summary>
    public class MoveDialog : Utils.FormMemory, ITransmitObjectChanged, IReceiveObjectChanged, IReceiveSceneryChanged
    {

        #region private members

        /// <summary>
        /// The model every button acts on. It starts from the constructor argument and is replaced
        /// on each OnObjectChanged call.
        /// </summary>
        private ObjectModel _objectModel;
        /// <summary>
        /// Handed to RefPointMover on Move. It is replaced by OnSceneryChanged and becomes null
        /// when the new value is not a Scenery.
        /// </summary>
        private Scenery _scenery;
        private Button cmdSnapToGround;
        private Button cmdMove;
        private Button cmdClose;
        private NumericUpDown txtXMove;
        private NumericUpDown txtYMove;
        private NumericUpDown txtZMove;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button cmdCenter;
        private CheckBox chkIgnoreZ;
        private IContainer components = null;

        #endregion

        #region constructor

        /// <summary>
        /// Base values 219 and 245 are passed through to FormMemory.
        /// </summary>
        public MoveDialog(Scenery scenery, ObjectModel objectModel)
            : base(219, 245)
        {
            // The controls are built before the fields are set and before registration, so they
            // already exist once the dialog starts receiving change callbacks.
            InitializeComponent();

            _objectModel = objectModel;
            _scenery = scenery;

            // From here until FormClosing, the dialog follows object and scenery changes made
            // elsewhere.
            EventDistributor.Instance.RegisterComponent(this);
        }

        #endregion

        #region event handler

        #region button click
        private void cmdClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which ends the registration.
            Close();
        }

        private void cmdMove_Click(object sender, EventArgs e)
        {
            if (_objectModel == null) return;
           
            // The decimal field values become doubles for the move calls. Each field holds at most
            // three decimal places.
            double dx = Convert.ToDouble(this.txtXMove.Value);
            double dy = Convert.ToDouble(this.txtYMove.Value);
            double dz = Convert.ToDouble(this.txtZMove.Value);
            // The reference point moves by the negated offset and the geometry by twice the
            // offset. The model's net shift is only right if RefPointMover.Move also moves the
            // geometry by the same offset the reference point moves, so changing either call alone
            // alters the result. Example: dx = 1 gives -1 for the reference point and +2 for the
            // geometry.
            RefPointMover refPointMover = new RefPointMover(_scenery, _objectModel);
            refPointMover.Move(-dx, -dy, -dz);

            _objectModel.Move(2 * dx, 2 * dy, 2 * dz);

            // clear fields
            this.txtXMove.Value = 0;
            this.txtYMove.Value = 0;
            this.txtZMove.Value = 0;
            // Fields are reset before raising, so a second click does not repeat the move.
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Move object");
        }

        private void cmdCenter_Click(object sender, EventArgs e)
        {
            if (_objectModel == null) return;
            // The fields get the negated bounding-box centre, so Move brings the centre to the
            // origin. With "Ignore Z" checked the Z field keeps its current value.
            var objBox = _objectModel.GetBoundingBox(0, false);
            Geometry.Vector3D center = objBox.Center;

            this.txtXMove.Value = Convert.ToDecimal(-center.X);
            this.txtYMove.Value = Convert.ToDecimal(-center.Y);
            // Convert.ToDecimal can yield a value outside the fields' ±100000 range.
            // NumericUpDown.Value then throws ArgumentOutOfRangeException.
            if (!this.chkIgnoreZ.Checked) this.txtZMove.Value = Convert.ToDecimal(-center.Z);
        }

        private void cmdSnapToGround_Click(object sender, EventArgs e)
        {
            if (_objectModel == null) return;
            // Only Z is set, to the negated lowest point. Example: min Z of -2.5 gives 2.5,
            // placing the bottom at zero.
            var objBox = _objectModel.GetBoundingBox(0, false);

            Geometry.Vector3D min = objBox.Min;
            // X and Y keep their current values, so a Center followed by a Snap gives a combined
            // offset.
            this.txtZMove.Value = Convert.ToDecimal(-min.Z);
        }
        #endregion


		#region MoveDialog Form Closing
		private void MoveDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Ends the registration made in the constructor, so no further change callbacks reach
			// a closed dialog.
			EventDistributor.Instance.UnRegisterComponent(this);
		}
		#endregion

        #region EventDistributor
        #region ITransmitObjectChanged Members
        /// <summary>
        /// Raised only through RaiseObjectChanged, after a Move.
        /// </summary>
        public event ObjectChanged ObjectChanged;
		
		public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Non-ObjectModel senders, such as a cleared object, leave this null, and the buttons
            // then do nothing.
            _objectModel = obj as ObjectModel;
        }

		public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            // As with the object model, a sender that is not a Scenery clears the field.
            _scenery = scenery as Scenery;
        }
        #endregion

  
        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            // With no subscribers the change is not reported. Otherwise the dialog passes itself
            // as the sender.
            if (ObjectChanged != null)
                ObjectChanged(level, obj, this, changeDescription);
        }
		#endregion


        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The controls are released through the
            // base Form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each offset field is limited to ±100000 with three decimals. Ignore Z starts checked, so
        /// Center leaves Z alone unless the user clears it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MoveDialog));
            this.cmdMove = new Button();
            this.cmdClose = new Button();
            this.txtXMove = new NumericUpDown();
            this.txtYMove = new NumericUpDown();
            this.txtZMove = new NumericUpDown();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.cmdCenter = new Button();
            this.chkIgnoreZ = new CheckBox();
            this.cmdSnapToGround = new Button();
            ((ISupportInitialize)(this.txtXMove)).BeginInit();
            ((ISupportInitialize)(this.txtYMove)).BeginInit();
            ((ISupportInitialize)(this.txtZMove)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdMove
            // 
            this.cmdMove.Location = new System.Drawing.Point(13, 170);
            this.cmdMove.Margin = new Padding(4, 3, 4, 3);
            this.cmdMove.Name = "cmdMove";
            this.cmdMove.Size = new System.Drawing.Size(88, 27);
            this.cmdMove.TabIndex = 0;
            this.cmdMove.Text = "&Move";
            this.cmdMove.UseVisualStyleBackColor = true;
            this.cmdMove.Click += new EventHandler(this.cmdMove_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(107, 168);
            this.cmdClose.Margin = new Padding(4, 3, 4, 3);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(88, 27);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "&Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new EventHandler(this.cmdClose_Click);
            // 
            // txtXMove
            // 
            this.txtXMove.DecimalPlaces = 3;
            this.txtXMove.Location = new System.Drawing.Point(37, 14);
            this.txtXMove.Margin = new Padding(4, 3, 4, 3);
            this.txtXMove.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtXMove.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.txtXMove.Name = "txtXMove";
            this.txtXMove.Size = new System.Drawing.Size(158, 23);
            this.txtXMove.TabIndex = 3;
            // 
            // txtYMove
            // 
            this.txtYMove.DecimalPlaces = 3;
            this.txtYMove.Location = new System.Drawing.Point(37, 44);
            this.txtYMove.Margin = new Padding(4, 3, 4, 3);
            this.txtYMove.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtYMove.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.txtYMove.Name = "txtYMove";
            this.txtYMove.Size = new System.Drawing.Size(159, 23);
            this.txtYMove.TabIndex = 4;
            // 
            // txtZMove
            // 
            this.txtZMove.DecimalPlaces = 3;
            this.txtZMove.Location = new System.Drawing.Point(37, 74);
            this.txtZMove.Margin = new Padding(4, 3, 4, 3);
            this.txtZMove.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.txtZMove.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.txtZMove.Name = "txtZMove";
            this.txtZMove.Size = new System.Drawing.Size(159, 23);
            this.txtZMove.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 16);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 15);
            this.label1.TabIndex = 6;
            this.label1.Text = "X:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 46);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "Y:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 76);
            this.label3.Margin = new Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "Z:";
            // 
            // cmdCenter
            // 
            this.cmdCenter.Location = new System.Drawing.Point(14, 104);
            this.cmdCenter.Margin = new Padding(4, 3, 4, 3);
            this.cmdCenter.Name = "cmdCenter";
            this.cmdCenter.Size = new System.Drawing.Size(88, 27);
            this.cmdCenter.TabIndex = 9;
            this.cmdCenter.Text = "Cente&r";
            this.cmdCenter.UseVisualStyleBackColor = true;
            this.cmdCenter.Click += new EventHandler(this.cmdCenter_Click);
            // 
            // chkIgnoreZ
            // 
            this.chkIgnoreZ.AutoSize = true;
            this.chkIgnoreZ.Checked = true;
            this.chkIgnoreZ.CheckState = CheckState.Checked;
            this.chkIgnoreZ.Location = new System.Drawing.Point(108, 108);
            this.chkIgnoreZ.Margin = new Padding(4, 3, 4, 3);
            this.chkIgnoreZ.Name = "chkIgnoreZ";
            this.chkIgnoreZ.Size = new System.Drawing.Size(70, 19);
            this.chkIgnoreZ.TabIndex = 10;
            this.chkIgnoreZ.Text = "Ignore Z";
            this.chkIgnoreZ.UseVisualStyleBackColor = true;
            // 
            // cmdSnapToGround
            // 
            this.cmdSnapToGround.Location = new System.Drawing.Point(13, 137);
            this.cmdSnapToGround.Margin = new Padding(4, 3, 4, 3);
            this.cmdSnapToGround.Name = "cmdSnapToGround";
            this.cmdSnapToGround.Size = new System.Drawing.Size(181, 27);
            this.cmdSnapToGround.TabIndex = 11;
            this.cmdSnapToGround.Text = "&Snap to ground";
            this.cmdSnapToGround.UseVisualStyleBackColor = true;
            this.cmdSnapToGround.Click += new EventHandler(this.cmdSnapToGround_Click);
            // 
            // MoveDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(203, 206);
            this.Controls.Add(this.cmdSnapToGround);
            this.Controls.Add(this.chkIgnoreZ);
            this.Controls.Add(this.cmdCenter);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtZMove);
            this.Controls.Add(this.txtYMove);
            this.Controls.Add(this.txtXMove);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdMove);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "MoveDialog";
            this.Text = "Move";
            this.FormClosing += new FormClosingEventHandler(this.MoveDialog_FormClosing);
            ((ISupportInitialize)(this.txtXMove)).EndInit();
            ((ISupportInitialize)(this.txtYMove)).EndInit();
            ((ISupportInitialize)(this.txtZMove)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
