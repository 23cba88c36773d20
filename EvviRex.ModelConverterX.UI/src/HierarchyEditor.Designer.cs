using System.ComponentModel;
using System.Windows.Forms;
using EvviRex.Utils;
using BrightIdeasSoftware;
using EvviRex.ModelConverterX.UI.Properties;

namespace EvviRex.ModelConverterX.UI;

partial class HierarchyEditor
{
    private IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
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
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HierarchyEditor));
        splitContainer1 = new System.Windows.Forms.SplitContainer();
        lstSceneGraph = new TreeListView();
        tvwNode = new DropDownTreeView();
        toolStrip1 = new System.Windows.Forms.ToolStrip();
        chkHighlight = new ToolStripCheckBox();
        toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
        chkActiveLOD = new ToolStripCheckBox();
        toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        lblSearch = new System.Windows.Forms.ToolStripLabel();
        txtSearch = new System.Windows.Forms.ToolStripTextBox();
        cmdClearSearch = new System.Windows.Forms.ToolStripButton();
        toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        chkShowVertexDetails = new ToolStripCheckBox();
        toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        cmdRemove = new System.Windows.Forms.ToolStripButton();
        cmdIsolate = new System.Windows.Forms.ToolStripButton();
        mnuAnimation = new System.Windows.Forms.ContextMenuStrip(components);
        reverseAnimationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        editAnimationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        deleteAnimationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        copyAnimationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        mnuTransformation = new System.Windows.Forms.ContextMenuStrip(components);
        editTransformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        deleteTransformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        copyTransformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        mnuNode = new System.Windows.Forms.ContextMenuStrip(components);
        addChildNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        addTransformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        addAnimationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        addInvisibleBoxToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        flatShadeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        smoothShadeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        removeVertexColorsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        materialColorToVertexColorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        normalizeTextureCoordinatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        addSecondUVChannelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        removeUV2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        flipUV1VerticallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        flipUV2VerticallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        removeBoneWeightsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        editVerticesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        pasteAnimationTransformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        duplicateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
        splitContainer1.Panel1.SuspendLayout();
        splitContainer1.Panel2.SuspendLayout();
        splitContainer1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)lstSceneGraph).BeginInit();
        toolStrip1.SuspendLayout();
        mnuAnimation.SuspendLayout();
        mnuTransformation.SuspendLayout();
        mnuNode.SuspendLayout();
        SuspendLayout();
        // 
        // splitContainer1
        // 
        splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        splitContainer1.Location = new System.Drawing.Point(0, 25);
        splitContainer1.Name = "splitContainer1";
        // 
        // splitContainer1.Panel1
        // 
        splitContainer1.Panel1.Controls.Add(lstSceneGraph);
        // 
        // splitContainer1.Panel2
        // 
        splitContainer1.Panel2.Controls.Add(tvwNode);
        splitContainer1.Size = new System.Drawing.Size(701, 346);
        splitContainer1.SplitterDistance = 297;
        splitContainer1.TabIndex = 0;
        // 
        // lstSceneGraph
        // 
        lstSceneGraph.AllowDrop = true;
        lstSceneGraph.CellEditUseWholeCell = false;
        lstSceneGraph.Dock = System.Windows.Forms.DockStyle.Fill;
        lstSceneGraph.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        lstSceneGraph.HideSelection = false;
        lstSceneGraph.Location = new System.Drawing.Point(0, 0);
        lstSceneGraph.Name = "lstSceneGraph";
        lstSceneGraph.ShowGroups = false;
        lstSceneGraph.Size = new System.Drawing.Size(297, 346);
        lstSceneGraph.TabIndex = 0;
        lstSceneGraph.UseCompatibleStateImageBehavior = false;
        lstSceneGraph.View = System.Windows.Forms.View.Details;
        lstSceneGraph.VirtualMode = true;
        lstSceneGraph.ItemDrag += TvwSceneGraphItemDrag;
        lstSceneGraph.SelectedIndexChanged += LstSceneGraphSelectedIndexChanged;
        lstSceneGraph.DragDrop += TvwSceneGraphDragDrop;
        lstSceneGraph.DragEnter += TvwSceneGraphDragEnter;
        lstSceneGraph.DragOver += lstSceneGraph_DragOver;
        // 
        // tvwNode
        // 
        tvwNode.Dock = System.Windows.Forms.DockStyle.Fill;
        tvwNode.Location = new System.Drawing.Point(0, 0);
        tvwNode.Name = "tvwNode";
        tvwNode.ShowNodeToolTips = true;
        tvwNode.Size = new System.Drawing.Size(400, 346);
        tvwNode.TabIndex = 0;
        tvwNode.NodeMouseClick += TvwNodeNodeMouseClick;
        // 
        // toolStrip1
        // 
        toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            chkHighlight,
            toolStripLabel1,
            chkActiveLOD,
            toolStripSeparator2,
            lblSearch,
            txtSearch,
            cmdClearSearch,
            toolStripSeparator3,
            chkShowVertexDetails,
            toolStripSeparator1,
            cmdRemove,
            cmdIsolate});
        toolStrip1.Location = new System.Drawing.Point(0, 0);
        toolStrip1.Name = "toolStrip1";
        toolStrip1.Size = new System.Drawing.Size(701, 25);
        toolStrip1.TabIndex = 2;
        toolStrip1.Text = "toolStrip1";
        // 
        // chkHighlight
        // 
        chkHighlight.Checked = true;
        chkHighlight.Name = "chkHighlight";
        chkHighlight.Size = new System.Drawing.Size(122, 22);
        chkHighlight.Text = "Highlight selected";
        chkHighlight.CheckedChanged += chkHighlight_CheckedChanged;
        // 
        // toolStripLabel1
        // 
        toolStripLabel1.Name = "toolStripLabel1";
        toolStripLabel1.Size = new System.Drawing.Size(100, 22);
        toolStripLabel1.Text = "Only show active:";
        // 
        // chkActiveLOD
        // 
        chkActiveLOD.Checked = false;
        chkActiveLOD.Name = "chkActiveLOD";
        chkActiveLOD.Size = new System.Drawing.Size(49, 22);
        chkActiveLOD.Text = "LOD";
        chkActiveLOD.CheckedChanged += chkActiveLOD_CheckedChanged;
        // 
        // toolStripSeparator2
        // 
        toolStripSeparator2.Name = "toolStripSeparator2";
        toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
        // 
        // lblSearch
        // 
        lblSearch.Name = "lblSearch";
        lblSearch.Size = new System.Drawing.Size(0, 22);
        // 
        // txtSearch
        // 
        txtSearch.Name = "txtSearch";
        txtSearch.Size = new System.Drawing.Size(100, 25);
        txtSearch.TextChanged += TxtSearchTextChanged;
        // 
        // cmdClearSearch
        // 
        cmdClearSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        cmdClearSearch.Image = Resources.pencil_delete;
        cmdClearSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
        cmdClearSearch.Name = "cmdClearSearch";
        cmdClearSearch.Size = new System.Drawing.Size(23, 22);
        cmdClearSearch.Text = "Clear search";
        cmdClearSearch.Click += CmdClearSearchClick;
        // 
        // toolStripSeparator3
        // 
        toolStripSeparator3.Name = "toolStripSeparator3";
        toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
        // 
        // chkShowVertexDetails
        // 
        chkShowVertexDetails.Checked = false;
        chkShowVertexDetails.Name = "chkShowVertexDetails";
        chkShowVertexDetails.Size = new System.Drawing.Size(126, 22);
        chkShowVertexDetails.Text = "Show vertex details";
        chkShowVertexDetails.CheckedChanged += chkShowVertexDetails_CheckedChanged;
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        // 
        // cmdRemove
        // 
        cmdRemove.Image = Resources.delete;
        cmdRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
        cmdRemove.Name = "cmdRemove";
        cmdRemove.Size = new System.Drawing.Size(70, 22);
        cmdRemove.Text = "Remove";
        cmdRemove.Click += cmdRemove_Click;
        // 
        // cmdIsolate
        // 
        cmdIsolate.Image = Resources.shape_move_front;
        cmdIsolate.ImageTransparentColor = System.Drawing.Color.Magenta;
        cmdIsolate.Name = "cmdIsolate";
        cmdIsolate.Size = new System.Drawing.Size(61, 22);
        cmdIsolate.Text = "Isolate";
        cmdIsolate.Click += CmdIsolateClick;
        // 
        // mnuAnimation
        // 
        mnuAnimation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { reverseAnimationToolStripMenuItem, editAnimationToolStripMenuItem, deleteAnimationToolStripMenuItem, copyAnimationToolStripMenuItem });
        mnuAnimation.Name = "mnuAnimation";
        mnuAnimation.Size = new System.Drawing.Size(172, 92);
        // 
        // reverseAnimationToolStripMenuItem
        // 
        reverseAnimationToolStripMenuItem.Name = "reverseAnimationToolStripMenuItem";
        reverseAnimationToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        reverseAnimationToolStripMenuItem.Text = "Reverse animation";
        reverseAnimationToolStripMenuItem.Click += ReverseAnimationToolStripMenuItemClick;
        // 
        // editAnimationToolStripMenuItem
        // 
        editAnimationToolStripMenuItem.Name = "editAnimationToolStripMenuItem";
        editAnimationToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        editAnimationToolStripMenuItem.Text = "Edit animation...";
        editAnimationToolStripMenuItem.Click += EditAnimationToolStripMenuItemClick;
        // 
        // deleteAnimationToolStripMenuItem
        // 
        deleteAnimationToolStripMenuItem.Name = "deleteAnimationToolStripMenuItem";
        deleteAnimationToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        deleteAnimationToolStripMenuItem.Text = "Delete animation";
        deleteAnimationToolStripMenuItem.Click += DeleteAnimationToolStripMenuItemClick;
        // 
        // copyAnimationToolStripMenuItem
        // 
        copyAnimationToolStripMenuItem.Name = "copyAnimationToolStripMenuItem";
        copyAnimationToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        copyAnimationToolStripMenuItem.Text = "Copy animation";
        copyAnimationToolStripMenuItem.Click += copyAnimationToolStripMenuItem_Click;
        // 
        // mnuTransformation
        // 
        mnuTransformation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { editTransformationToolStripMenuItem, deleteTransformationToolStripMenuItem, copyTransformationToolStripMenuItem });
        mnuTransformation.Name = "mnuTransformation";
        mnuTransformation.Size = new System.Drawing.Size(190, 70);
        // 
        // editTransformationToolStripMenuItem
        // 
        editTransformationToolStripMenuItem.Name = "editTransformationToolStripMenuItem";
        editTransformationToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
        editTransformationToolStripMenuItem.Text = "Edit transformation...";
        editTransformationToolStripMenuItem.Click += EditTransformationToolStripMenuItemClick;
        // 
        // deleteTransformationToolStripMenuItem
        // 
        deleteTransformationToolStripMenuItem.Name = "deleteTransformationToolStripMenuItem";
        deleteTransformationToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
        deleteTransformationToolStripMenuItem.Text = "Delete transformation";
        deleteTransformationToolStripMenuItem.Click += DeleteTransformationToolStripMenuItemClick;
        // 
        // copyTransformationToolStripMenuItem
        // 
        copyTransformationToolStripMenuItem.Name = "copyTransformationToolStripMenuItem";
        copyTransformationToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
        copyTransformationToolStripMenuItem.Text = "Copy transformation";
        copyTransformationToolStripMenuItem.Click += copyTransformationToolStripMenuItem_Click;
        // 
        // mnuNode
        // 
        mnuNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { addChildNodeToolStripMenuItem, addTransformationToolStripMenuItem, addAnimationToolStripMenuItem1, addInvisibleBoxToolStripMenuItem1, flatShadeToolStripMenuItem1, smoothShadeToolStripMenuItem1, removeVertexColorsToolStripMenuItem1, materialColorToVertexColorsToolStripMenuItem, normalizeTextureCoordinatesToolStripMenuItem, addSecondUVChannelToolStripMenuItem, removeUV2ToolStripMenuItem, flipUV1VerticallyToolStripMenuItem, flipUV2VerticallyToolStripMenuItem, removeBoneWeightsToolStripMenuItem, editVerticesToolStripMenuItem, pasteAnimationTransformationToolStripMenuItem, duplicateToolStripMenuItem });
        mnuNode.Name = "mnuNode";
        mnuNode.Size = new System.Drawing.Size(250, 312);
        mnuNode.Opening += mnuNode_Opening;
        // 
        // addChildNodeToolStripMenuItem
        // 
        addChildNodeToolStripMenuItem.Name = "addChildNodeToolStripMenuItem";
        addChildNodeToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        addChildNodeToolStripMenuItem.Text = "Add child node";
        addChildNodeToolStripMenuItem.Click += addChildNodeToolStripMenuItem_Click;
        // 
        // addTransformationToolStripMenuItem
        // 
        addTransformationToolStripMenuItem.Name = "addTransformationToolStripMenuItem";
        addTransformationToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        addTransformationToolStripMenuItem.Text = "Add transformation";
        addTransformationToolStripMenuItem.Click += addTransformationToolStripMenuItem_Click;
        // 
        // addAnimationToolStripMenuItem1
        // 
        addAnimationToolStripMenuItem1.Name = "addAnimationToolStripMenuItem1";
        addAnimationToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
        addAnimationToolStripMenuItem1.Text = "Add animation";
        addAnimationToolStripMenuItem1.Click += addAnimationToolStripMenuItem1_Click;
        // 
        // addInvisibleBoxToolStripMenuItem1
        // 
        addInvisibleBoxToolStripMenuItem1.Name = "addInvisibleBoxToolStripMenuItem1";
        addInvisibleBoxToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
        addInvisibleBoxToolStripMenuItem1.Text = "Add invisible box...";
        addInvisibleBoxToolStripMenuItem1.Click += addInvisibleBoxToolStripMenuItem1_Click;
        // 
        // flatShadeToolStripMenuItem1
        // 
        flatShadeToolStripMenuItem1.Name = "flatShadeToolStripMenuItem1";
        flatShadeToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
        flatShadeToolStripMenuItem1.Text = "Flat shade";
        flatShadeToolStripMenuItem1.Click += flatShadeToolStripMenuItem_Click;
        // 
        // smoothShadeToolStripMenuItem1
        // 
        smoothShadeToolStripMenuItem1.Name = "smoothShadeToolStripMenuItem1";
        smoothShadeToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
        smoothShadeToolStripMenuItem1.Text = "Smooth shade";
        smoothShadeToolStripMenuItem1.Click += smoothShadeToolStripMenuItem_Click;
        // 
        // removeVertexColorsToolStripMenuItem1
        // 
        removeVertexColorsToolStripMenuItem1.Name = "removeVertexColorsToolStripMenuItem1";
        removeVertexColorsToolStripMenuItem1.Size = new System.Drawing.Size(249, 22);
        removeVertexColorsToolStripMenuItem1.Text = "Remove vertex colors";
        removeVertexColorsToolStripMenuItem1.Click += removeVertexColorsToolStripMenuItem_Click;
        // 
        // materialColorToVertexColorsToolStripMenuItem
        // 
        materialColorToVertexColorsToolStripMenuItem.Name = "materialColorToVertexColorsToolStripMenuItem";
        materialColorToVertexColorsToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        materialColorToVertexColorsToolStripMenuItem.Text = "Material color to vertex colors";
        materialColorToVertexColorsToolStripMenuItem.Click += materialColorToVertexColorsToolStripMenuItem_Click;
        // 
        // normalizeTextureCoordinatesToolStripMenuItem
        // 
        normalizeTextureCoordinatesToolStripMenuItem.Name = "normalizeTextureCoordinatesToolStripMenuItem";
        normalizeTextureCoordinatesToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        normalizeTextureCoordinatesToolStripMenuItem.Text = "Normalize texture coordinates";
        normalizeTextureCoordinatesToolStripMenuItem.Click += normalizeTextureCoordinatesToolStripMenuItem_Click;
        // 
        // addSecondUVChannelToolStripMenuItem
        // 
        addSecondUVChannelToolStripMenuItem.Name = "addSecondUVChannelToolStripMenuItem";
        addSecondUVChannelToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        addSecondUVChannelToolStripMenuItem.Text = "Add UV2";
        addSecondUVChannelToolStripMenuItem.Click += addSecondUVChannelToolStripMenuItem_Click;
        // 
        // removeUV2ToolStripMenuItem
        // 
        removeUV2ToolStripMenuItem.Name = "removeUV2ToolStripMenuItem";
        removeUV2ToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        removeUV2ToolStripMenuItem.Text = "Remove UV2";
        removeUV2ToolStripMenuItem.Click += removeUV2ToolStripMenuItem_Click;
        // 
        // flipUV1VerticallyToolStripMenuItem
        // 
        flipUV1VerticallyToolStripMenuItem.Name = "flipUV1VerticallyToolStripMenuItem";
        flipUV1VerticallyToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        flipUV1VerticallyToolStripMenuItem.Text = "Flip UV1 vertically";
        flipUV1VerticallyToolStripMenuItem.Click += flipUV1VerticallyToolStripMenuItem_Click;
        // 
        // flipUV2VerticallyToolStripMenuItem
        // 
        flipUV2VerticallyToolStripMenuItem.Name = "flipUV2VerticallyToolStripMenuItem";
        flipUV2VerticallyToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        flipUV2VerticallyToolStripMenuItem.Text = "Flip UV2 vertically";
        flipUV2VerticallyToolStripMenuItem.Click += flipUV2VerticallyToolStripMenuItem_Click;
        // 
        // removeBoneWeightsToolStripMenuItem
        // 
        removeBoneWeightsToolStripMenuItem.Name = "removeBoneWeightsToolStripMenuItem";
        removeBoneWeightsToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        removeBoneWeightsToolStripMenuItem.Text = "Remove bone weights";
        removeBoneWeightsToolStripMenuItem.Click += removeBoneWeightsToolStripMenuItem_Click;
        // 
        // editVerticesToolStripMenuItem
        // 
        editVerticesToolStripMenuItem.Name = "editVerticesToolStripMenuItem";
        editVerticesToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        editVerticesToolStripMenuItem.Text = "Edit vertices...";
        editVerticesToolStripMenuItem.Click += editVerticesToolStripMenuItem_Click;
        // 
        // pasteAnimationTransformationToolStripMenuItem
        // 
        pasteAnimationTransformationToolStripMenuItem.Name = "pasteAnimationTransformationToolStripMenuItem";
        pasteAnimationTransformationToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        pasteAnimationTransformationToolStripMenuItem.Text = "Paste animation / transformation";
        pasteAnimationTransformationToolStripMenuItem.Click += pasteAnimationTransformationToolStripMenuItem_Click;
        // 
        // duplicateToolStripMenuItem
        // 
        duplicateToolStripMenuItem.Name = "duplicateToolStripMenuItem";
        duplicateToolStripMenuItem.Size = new System.Drawing.Size(249, 22);
        duplicateToolStripMenuItem.Text = "Duplicate";
        duplicateToolStripMenuItem.Click += duplicateToolStripMenuItem_Click;
        // 
        // HierarchyEditor
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        ClientSize = new System.Drawing.Size(701, 371);
        Controls.Add(splitContainer1);
        Controls.Add(toolStrip1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Icon = ((System.Drawing.Icon)resources.GetObject("$this.Icon"));
        Name = "HierarchyEditor";
        Text = "Hierarchy Editor";
        FormClosing += HierarchyViewer_FormClosing;
        splitContainer1.Panel1.ResumeLayout(false);
        splitContainer1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
        splitContainer1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)lstSceneGraph).EndInit();
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        mnuAnimation.ResumeLayout(false);
        mnuTransformation.ResumeLayout(false);
        mnuNode.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    private ToolStripSeparator toolStripSeparator3;
    private ToolStripCheckBox chkShowVertexDetails;

    #endregion

    private SplitContainer splitContainer1;
    private DropDownTreeView tvwNode;
    private ToolStripMenuItem removeUV2ToolStripMenuItem;
    private ToolStripLabel toolStripLabel1;
    private ToolStripMenuItem flipUV1VerticallyToolStripMenuItem;
    private ToolStripMenuItem flipUV2VerticallyToolStripMenuItem;
    private ToolStripMenuItem removeBoneWeightsToolStripMenuItem;
    private ToolStripMenuItem editVerticesToolStripMenuItem;
    private ToolStripMenuItem addSecondUVChannelToolStripMenuItem;
    private ToolStripMenuItem materialColorToVertexColorsToolStripMenuItem;
    private ToolStripMenuItem normalizeTextureCoordinatesToolStripMenuItem;
    private ToolStripMenuItem copyAnimationToolStripMenuItem;
    private ToolStripMenuItem copyTransformationToolStripMenuItem;
    private ToolStripMenuItem pasteAnimationTransformationToolStripMenuItem;
    private ToolStripMenuItem duplicateToolStripMenuItem;
    private ToolStripMenuItem addTransformationToolStripMenuItem;
    private ToolStripMenuItem addAnimationToolStripMenuItem1;
    private ToolStripMenuItem addInvisibleBoxToolStripMenuItem1;
    private ToolStripMenuItem flatShadeToolStripMenuItem1;
    private ToolStripMenuItem smoothShadeToolStripMenuItem1;
    private ToolStripMenuItem removeVertexColorsToolStripMenuItem1;
    private ToolStrip toolStrip1;
    private ToolStripCheckBox chkHighlight;
    private ContextMenuStrip mnuNode;
    private ToolStripMenuItem addChildNodeToolStripMenuItem;
    private ToolStripButton cmdRemove;
    private TreeListView lstSceneGraph;
    private ToolStripCheckBox chkActiveLOD;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripLabel lblSearch;
    private ToolStripTextBox txtSearch;
    private ToolStripButton cmdIsolate;
    private ToolStripButton cmdClearSearch;
    private ContextMenuStrip mnuAnimation;
    private ToolStripMenuItem reverseAnimationToolStripMenuItem;
    private ToolStripMenuItem editAnimationToolStripMenuItem;
    private ContextMenuStrip mnuTransformation;
    private ToolStripMenuItem editTransformationToolStripMenuItem;
    private ToolStripMenuItem deleteAnimationToolStripMenuItem;
    private ToolStripMenuItem deleteTransformationToolStripMenuItem;
}
