using System.Drawing;

namespace EvviRex.Object.Renderer;

partial class VisibilityConditionState
{
    private System.ComponentModel.IContainer? components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisibilityConditionState));
        toolStrip1 = new ToolStrip();
        toolStripLabel1 = new ToolStripLabel();
        cmdSelectAll = new ToolStripButton();
        cmdSelectNone = new ToolStripButton();
        toolStripSeparator1 = new ToolStripSeparator();
        toolStripLabel2 = new ToolStripLabel();
        txtFilter = new ToolStripTextBox();
        cmdClearFilter = new ToolStripButton();
        lstVisibilityCondition = new ListView();
        toolStrip1.SuspendLayout();
        SuspendLayout();
        // 
        // toolStrip1
        // 
        toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripLabel1, cmdSelectAll, cmdSelectNone, toolStripSeparator1, toolStripLabel2, txtFilter, cmdClearFilter });
        toolStrip1.Location = new Point(0, 0);
        toolStrip1.Name = "toolStrip1";
        toolStrip1.Size = new Size(370, 25);
        toolStrip1.TabIndex = 0;
        toolStrip1.Text = "toolStrip1";
        // 
        // toolStripLabel1
        // 
        toolStripLabel1.Name = "toolStripLabel1";
        toolStripLabel1.Size = new Size(41, 22);
        toolStripLabel1.Text = "Select:";
        // 
        // cmdSelectAll
        // 
        cmdSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Text;
        cmdSelectAll.Image = (Image)resources.GetObject("cmdSelectAll.Image");
        cmdSelectAll.ImageTransparentColor = Color.Magenta;
        cmdSelectAll.Name = "cmdSelectAll";
        cmdSelectAll.Size = new Size(25, 22);
        cmdSelectAll.Text = "All";
        cmdSelectAll.Click += cmdSelectAll_Click;
        // 
        // cmdSelectNone
        // 
        cmdSelectNone.DisplayStyle = ToolStripItemDisplayStyle.Text;
        cmdSelectNone.Image = (Image)resources.GetObject("cmdSelectNone.Image");
        cmdSelectNone.ImageTransparentColor = Color.Magenta;
        cmdSelectNone.Name = "cmdSelectNone";
        cmdSelectNone.Size = new Size(40, 22);
        cmdSelectNone.Text = "None";
        cmdSelectNone.Click += cmdSelectNone_Click;
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new Size(6, 25);
        // 
        // toolStripLabel2
        // 
        toolStripLabel2.Name = "toolStripLabel2";
        toolStripLabel2.Size = new Size(36, 22);
        toolStripLabel2.Text = "Filter:";
        // 
        // txtFilter
        // 
        txtFilter.Name = "txtFilter";
        txtFilter.Size = new Size(100, 25);
        txtFilter.TextChanged += txtFilter_TextChanged;
        // 
        // cmdClearFilter
        // 
        cmdClearFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
        cmdClearFilter.Image = (Image)resources.GetObject("cmdClearFilter.Image");
        cmdClearFilter.ImageTransparentColor = Color.Magenta;
        cmdClearFilter.Name = "cmdClearFilter";
        cmdClearFilter.Size = new Size(23, 22);
        cmdClearFilter.Text = "toolStripButton2";
        cmdClearFilter.Click += cmdClearFilter_Click;
        // 
        // lstVisibilityCondition
        // 
        lstVisibilityCondition.CheckBoxes = true;
        lstVisibilityCondition.Dock = DockStyle.Fill;
        lstVisibilityCondition.Location = new Point(0, 25);
        lstVisibilityCondition.Name = "lstVisibilityCondition";
        lstVisibilityCondition.Size = new Size(370, 425);
        lstVisibilityCondition.TabIndex = 1;
        lstVisibilityCondition.UseCompatibleStateImageBehavior = false;
        lstVisibilityCondition.View = View.List;
        lstVisibilityCondition.ItemChecked += lstVisibilityCondition_ItemChecked;
        // 
        // VisibilityConditionState
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(370, 450);
        Controls.Add(lstVisibilityCondition);
        Controls.Add(toolStrip1);
        Icon = (Icon)resources.GetObject("$this.Icon");
        Name = "VisibilityConditionState";
        Text = "Visibility Condition State";
        FormClosing += VisibilityConditionState_FormClosing;
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private ToolStripButton cmdClearFilter;
    private ToolStripTextBox txtFilter;
    private ToolStripLabel toolStripLabel2;
    private ToolStripButton cmdSelectNone;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton cmdSelectAll;
    private ToolStripLabel toolStripLabel1;
    private ListView lstVisibilityCondition;
    private ToolStrip toolStrip1;
}
