namespace EvviRex.Utils;

partial class SearchPathEditorForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.ListView lstSearchPath;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton tlstiAddPath;
    private System.Windows.Forms.ToolStripButton tlstiRemovePath;
    private System.Windows.Forms.ToolStripButton tlstiEditPath;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton tlstiCancel;
    private System.Windows.Forms.ToolStripButton tlstiOK;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton tlstiMoveDown;
    private System.Windows.Forms.ToolStripButton tlstiMoveUp;
    private System.Windows.Forms.ToolStripButton tlistNew;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchPathEditorForm));
        this.lstSearchPath = new System.Windows.Forms.ListView();
        this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        this.tlistNew = new System.Windows.Forms.ToolStripButton();
        this.tlstiAddPath = new System.Windows.Forms.ToolStripButton();
        this.tlstiRemovePath = new System.Windows.Forms.ToolStripButton();
        this.tlstiEditPath = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.tlstiMoveDown = new System.Windows.Forms.ToolStripButton();
        this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
        this.tlstiMoveUp = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.tlstiCancel = new System.Windows.Forms.ToolStripButton();
        this.tlstiOK = new System.Windows.Forms.ToolStripButton();
        this.toolStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // lstSearchPath
        // 
        this.lstSearchPath.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lstSearchPath.FullRowSelect = true;
        this.lstSearchPath.GridLines = true;
        this.lstSearchPath.LabelEdit = true;
        this.lstSearchPath.Location = new System.Drawing.Point(0, 25);
        this.lstSearchPath.MultiSelect = false;
        this.lstSearchPath.Name = "lstSearchPath";
        this.lstSearchPath.Size = new System.Drawing.Size(559, 222);
        this.lstSearchPath.TabIndex = 5;
        this.lstSearchPath.UseCompatibleStateImageBehavior = false;
        this.lstSearchPath.View = System.Windows.Forms.View.Details;
        this.lstSearchPath.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstSearchPath_AfterLabelEdit);
        this.lstSearchPath.SelectedIndexChanged += new System.EventHandler(this.lstSearchPath_SelectedIndexChanged);
        this.lstSearchPath.DoubleClick += new System.EventHandler(this.lstSearchPath_DoubleClick);
        // 
        // toolStrip1
        // 
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlistNew,
            this.tlstiAddPath,
            this.tlstiRemovePath,
            this.tlstiEditPath,
            this.toolStripSeparator2,
            this.tlstiMoveDown,
            this.toolStripLabel1,
            this.tlstiMoveUp,
            this.toolStripSeparator1,
            this.tlstiCancel,
            this.tlstiOK});
        this.toolStrip1.Location = new System.Drawing.Point(0, 0);
        this.toolStrip1.Name = "toolStrip1";
        this.toolStrip1.Size = new System.Drawing.Size(559, 25);
        this.toolStrip1.TabIndex = 9;
        this.toolStrip1.Text = "toolStrip1";
        // 
        // tlistNew
        // 
        this.tlistNew.Image = ((System.Drawing.Image)(resources.GetObject("tlistNew.Image")));
        this.tlistNew.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlistNew.Name = "tlistNew";
        this.tlistNew.Size = new System.Drawing.Size(81, 22);
        this.tlistNew.Text = "New entry";
        this.tlistNew.Click += new System.EventHandler(this.cmdNew_Click);
        // 
        // tlstiAddPath
        // 
        this.tlstiAddPath.Image = ((System.Drawing.Image)(resources.GetObject("tlstiAddPath.Image")));
        this.tlstiAddPath.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiAddPath.Name = "tlstiAddPath";
        this.tlstiAddPath.Size = new System.Drawing.Size(85, 22);
        this.tlstiAddPath.Text = "Add path...";
        this.tlstiAddPath.Click += new System.EventHandler(this.cmdAdd_Click);
        // 
        // tlstiRemovePath
        // 
        this.tlstiRemovePath.Image = ((System.Drawing.Image)(resources.GetObject("tlstiRemovePath.Image")));
        this.tlstiRemovePath.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiRemovePath.Name = "tlstiRemovePath";
        this.tlstiRemovePath.Size = new System.Drawing.Size(97, 22);
        this.tlstiRemovePath.Text = "Remove path";
        this.tlstiRemovePath.Click += new System.EventHandler(this.cmdRemove_Click);
        // 
        // tlstiEditPath
        // 
        this.tlstiEditPath.Image = ((System.Drawing.Image)(resources.GetObject("tlstiEditPath.Image")));
        this.tlstiEditPath.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiEditPath.Name = "tlstiEditPath";
        this.tlstiEditPath.Size = new System.Drawing.Size(74, 22);
        this.tlstiEditPath.Text = "Edit path";
        this.tlstiEditPath.Click += new System.EventHandler(this.TlstiEditPathClick);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
        // 
        // tlstiMoveDown
        // 
        this.tlstiMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tlstiMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("tlstiMoveDown.Image")));
        this.tlstiMoveDown.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiMoveDown.Name = "tlstiMoveDown";
        this.tlstiMoveDown.Size = new System.Drawing.Size(23, 22);
        this.tlstiMoveDown.Text = "Move down";
        this.tlstiMoveDown.Click += new System.EventHandler(this.cmdDown_Click);
        // 
        // toolStripLabel1
        // 
        this.toolStripLabel1.Name = "toolStripLabel1";
        this.toolStripLabel1.Size = new System.Drawing.Size(37, 22);
        this.toolStripLabel1.Text = "Move";
        // 
        // tlstiMoveUp
        // 
        this.tlstiMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.tlstiMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("tlstiMoveUp.Image")));
        this.tlstiMoveUp.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiMoveUp.Name = "tlstiMoveUp";
        this.tlstiMoveUp.Size = new System.Drawing.Size(23, 22);
        this.tlstiMoveUp.Text = "Move up";
        this.tlstiMoveUp.Click += new System.EventHandler(this.cmdUp_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        // 
        // tlstiCancel
        // 
        this.tlstiCancel.Image = ((System.Drawing.Image)(resources.GetObject("tlstiCancel.Image")));
        this.tlstiCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiCancel.Name = "tlstiCancel";
        this.tlstiCancel.Size = new System.Drawing.Size(63, 22);
        this.tlstiCancel.Text = "Cancel";
        this.tlstiCancel.Click += new System.EventHandler(this.cmdCancel_Click);
        // 
        // tlstiOK
        // 
        this.tlstiOK.Image = ((System.Drawing.Image)(resources.GetObject("tlstiOK.Image")));
        this.tlstiOK.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiOK.Name = "tlstiOK";
        this.tlstiOK.Size = new System.Drawing.Size(43, 22);
        this.tlstiOK.Text = "OK";
        this.tlstiOK.Click += new System.EventHandler(this.cmdOK_Click);
        // 
        // SearchPathEditorForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new System.Drawing.Size(559, 247);
        this.ControlBox = false;
        this.Controls.Add(this.lstSearchPath);
        this.Controls.Add(this.toolStrip1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.Text = "Search Path Editor";
        this.Load += new System.EventHandler(this.SearchPathEditorForm_Load);
        this.toolStrip1.ResumeLayout(false);
        this.toolStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
