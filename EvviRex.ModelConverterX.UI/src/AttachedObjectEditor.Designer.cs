using System.ComponentModel;

namespace EvviRex.ModelConverterX.UI
{
    partial class AttachedObjectEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip menuAdd;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddEffect;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddLight;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddLibraryObject;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddModel;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddPlatform;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddEmpty;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid grdProperty;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton cmdDuplicate;
        private System.Windows.Forms.ToolStripButton cmdRemove;
        private System.Windows.Forms.ToolStripButton cmdAutoPlatform;
        private System.Windows.Forms.ToolStripButton cmdRemoveAllPlatform;
        private System.Windows.Forms.ToolStripSplitButton cmdAdd;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ListBox lstObjects;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AttachedObjectEditor));
            this.menuAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemAddEmpty = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddEffect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddLight = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddLibraryObject = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddModel = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddPlatform = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdAdd = new System.Windows.Forms.ToolStripSplitButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lstObjects = new System.Windows.Forms.ListBox();
            this.grdProperty = new System.Windows.Forms.PropertyGrid();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdDuplicate = new System.Windows.Forms.ToolStripButton();
            this.cmdRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdAutoPlatform = new System.Windows.Forms.ToolStripButton();
            this.cmdRemoveAllPlatform = new System.Windows.Forms.ToolStripButton();
            this.menuAdd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuAdd
            // 
            this.menuAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemAddEmpty,
            this.menuItemAddEffect,
            this.menuItemAddLight,
            this.menuItemAddLibraryObject,
            this.menuItemAddModel,
            this.menuItemAddPlatform});
            this.menuAdd.Name = "menuAdd";
            this.menuAdd.OwnerItem = this.cmdAdd;
            this.menuAdd.Size = new System.Drawing.Size(190, 154);
            // 
            // menuItemAddEmpty
            // 
            this.menuItemAddEmpty.Name = "menuItemAddEmpty";
            this.menuItemAddEmpty.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddEmpty.Text = "Empty";
            this.menuItemAddEmpty.Click += new System.EventHandler(this.menuItemAddEmpty_Click);
            // 
            // menuItemAddEffect
            // 
            this.menuItemAddEffect.Name = "menuItemAddEffect";
            this.menuItemAddEffect.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddEffect.Text = "Effect";
            this.menuItemAddEffect.Click += new System.EventHandler(this.menuItemAddEffect_Click);
            // 
            // menuItemAddLight
            // 
            this.menuItemAddLight.Name = "menuItemAddLight";
            this.menuItemAddLight.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddLight.Text = "Light";
            this.menuItemAddLight.Click += new System.EventHandler(this.menuItemAddLight_Click);
            // 
            // menuItemAddLibraryObject
            // 
            this.menuItemAddLibraryObject.Name = "menuItemAddLibraryObject";
            this.menuItemAddLibraryObject.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddLibraryObject.Text = "LibraryObject";
            this.menuItemAddLibraryObject.Click += new System.EventHandler(this.menuItemAddLibraryObject_Click);
            // 
            // menuItemAddModel
            // 
            this.menuItemAddModel.Name = "menuItemAddModel";
            this.menuItemAddModel.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddModel.Text = "Model";
            this.menuItemAddModel.Click += new System.EventHandler(this.menuItemAddModel_Click);
            // 
            // menuItemAddPlatform
            // 
            this.menuItemAddPlatform.Name = "menuItemAddPlatform";
            this.menuItemAddPlatform.Size = new System.Drawing.Size(189, 30);
            this.menuItemAddPlatform.Text = "Platform";
            this.menuItemAddPlatform.Click += new System.EventHandler(this.menuItemAddPlatform_Click);
            // 
            // cmdAdd
            // 
            this.cmdAdd.DropDown = this.menuAdd;
            this.cmdAdd.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.add;
            this.cmdAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(78, 29);
            this.cmdAdd.Text = "Add";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 32);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lstObjects);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.grdProperty);
            this.splitContainer1.Size = new System.Drawing.Size(519, 245);
            this.splitContainer1.SplitterDistance = 179;
            this.splitContainer1.TabIndex = 14;
            // 
            // lstObjects
            // 
            this.lstObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstObjects.FormattingEnabled = true;
            this.lstObjects.Location = new System.Drawing.Point(0, 0);
            this.lstObjects.Name = "lstObjects";
            this.lstObjects.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstObjects.Size = new System.Drawing.Size(179, 245);
            this.lstObjects.TabIndex = 0;
            this.lstObjects.SelectedIndexChanged += new System.EventHandler(this.lstObjects_SelectedIndexChanged);
            // 
            // grdProperty
            // 
            this.grdProperty.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.grdProperty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdProperty.LineColor = System.Drawing.SystemColors.ControlDark;
            this.grdProperty.Location = new System.Drawing.Point(0, 0);
            this.grdProperty.Name = "grdProperty";
            this.grdProperty.Size = new System.Drawing.Size(336, 245);
            this.grdProperty.TabIndex = 2;
            this.grdProperty.ToolbarVisible = false;
            this.grdProperty.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.grdProperty_PropertyValueChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAdd,
            this.cmdDuplicate,
            this.cmdRemove,
            this.toolStripSeparator2,
            this.cmdAutoPlatform,
            this.cmdRemoveAllPlatform
            });
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(519, 32);
            this.toolStrip1.TabIndex = 15;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdDuplicate
            // 
            this.cmdDuplicate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdDuplicate.Name = "cmdDuplicate";
            this.cmdDuplicate.Size = new System.Drawing.Size(90, 29);
            this.cmdDuplicate.Text = "Duplicate";
            this.cmdDuplicate.Click += new System.EventHandler(this.cmdDuplicate_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.delete;
            this.cmdRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(96, 29);
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            // 
            // cmdAutoPlatform
            // 
            this.cmdAutoPlatform.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.package_add;
            this.cmdAutoPlatform.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAutoPlatform.Name = "cmdAutoPlatform";
            this.cmdAutoPlatform.Size = new System.Drawing.Size(157, 29);
            this.cmdAutoPlatform.Text = "Auto platform...";
            this.cmdAutoPlatform.Click += new System.EventHandler(this.cmdAutoPlatform_Click);
            // 
            // cmdRemoveAllPlatform
            // 
            this.cmdRemoveAllPlatform.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.stop;
            this.cmdRemoveAllPlatform.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveAllPlatform.Name = "cmdRemoveAllPlatform";
            this.cmdRemoveAllPlatform.Size = new System.Drawing.Size(200, 29);
            this.cmdRemoveAllPlatform.Text = "Remove all platforms";
            this.cmdRemoveAllPlatform.Click += new System.EventHandler(this.CmdRemoveAllPlatformClick);
            // 
            // AttachedObjectEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(519, 277);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttachedObjectEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Attached Object Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AttachedObjectEditor_FormClosing);
            this.menuAdd.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
