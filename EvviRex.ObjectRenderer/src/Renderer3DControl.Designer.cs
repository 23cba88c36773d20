namespace EvviRex.ObjectRenderer {
    partial class Renderer3DControl {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Renderer3DControl));
            this.tlstView = new System.Windows.Forms.ToolStrip();
            this.tlstiResetView = new System.Windows.Forms.ToolStripSplitButton();
            this.showEntireObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiShowGrid = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowNormals = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowAttachedObjects = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowParticleEffect = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowBoundingBox = new System.Windows.Forms.ToolStripButton();
            this.tstiShowCrashBoxes = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowShadows = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowGround = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowBones = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowCFGPoints = new System.Windows.Forms.ToolStripButton();
            this.tlstiShowSpotLights = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiViewMode = new System.Windows.Forms.ToolStripSplitButton();
            this.freeRotateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leftToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.rightToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.frontToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.backToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.topToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tlstiWireframe = new System.Windows.Forms.ToolStripButton();
            this.tlstiColoured = new System.Windows.Forms.ToolStripButton();
            this.tlstiTextured = new System.Windows.Forms.ToolStripButton();
            this.tlstiNightTexture = new System.Windows.Forms.ToolStripButton();
            this.tlstiNormalInspect = new System.Windows.Forms.ToolStripButton();
            this.tlstiInspectTexMap = new System.Windows.Forms.ToolStripButton();
            this.tlistBoneWeightInspect = new System.Windows.Forms.ToolStripButton();
            this.tlstiAdjustLightDirection = new System.Windows.Forms.ToolStripButton();
            this.tlstiCameraLight = new System.Windows.Forms.ToolStripButton();
            this.tlstiReloadTextures = new System.Windows.Forms.ToolStripButton();
            this.tlstiComplexShader = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.tlstiLODs = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.tlstiLiveries = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel5 = new System.Windows.Forms.ToolStripLabel();
            this.tlstiPBRLayout = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tmAnimBw = new System.Windows.Forms.Timer(this.components);
            this.tmAnimFw = new System.Windows.Forms.Timer(this.components);
            this.tmAnim = new System.Windows.Forms.Timer(this.components);
            this.tlstAnimation = new System.Windows.Forms.ToolStrip();
            this.tlstiAnimationPlay = new System.Windows.Forms.ToolStripButton();
            this.tlstiAnimationBackward = new System.Windows.Forms.ToolStripButton();
            this.tlstiAnimationFrame = new System.Windows.Forms.ToolStripTextBox();
            this.tlstiAnimationForward = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiAnimSlider = new EvviRex.ObjectRenderer.ToolStripTraceBarItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblViewMode = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlstLightDirection = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.sldLightAzimuth = new EvviRex.ObjectRenderer.ToolStripTraceBarItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.sldLightElevation = new EvviRex.ObjectRenderer.ToolStripTraceBarItem();
            this.previewControl = new OpenTK.GLControl(new OpenTK.Graphics.GraphicsMode(new OpenTK.Graphics.ColorFormat(8, 8, 8, 8), 24, 0, 8));
            this.tlstView.SuspendLayout();
            this.tlstAnimation.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tlstLightDirection.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlstView
            // 
            this.tlstView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiResetView,
            this.toolStripSeparator15,
            this.tlstiShowGrid,
            this.tlstiShowNormals,
            this.tlstiShowAttachedObjects,
            this.tlstiShowParticleEffect,
            this.tlstiShowBoundingBox,
            this.tstiShowCrashBoxes,
            this.tlstiShowShadows,
            this.tlstiShowGround,
            this.tlstiShowBones,
            this.tlstiShowCFGPoints,
            this.tlstiShowSpotLights,
            this.toolStripSeparator14,
            this.tlstiViewMode,
            this.tlstiWireframe,
            this.tlstiColoured,
            this.tlstiTextured,
            this.tlstiNightTexture,
            this.tlstiNormalInspect,
            this.tlstiInspectTexMap,
            this.tlistBoneWeightInspect,
            this.tlstiAdjustLightDirection,
            this.tlstiCameraLight,
            this.tlstiReloadTextures,
            this.tlstiComplexShader,
            this.toolStripSeparator16,
            this.toolStripLabel1,
            this.tlstiLODs,
            this.toolStripLabel2,
            this.tlstiLiveries,
            this.toolStripLabel5,
            this.tlstiPBRLayout,
            this.toolStripSeparator7});
            this.tlstView.Location = new System.Drawing.Point(0, 0);
            this.tlstView.Name = "tlstView";
            this.tlstView.Size = new System.Drawing.Size(1100, 25);
            this.tlstView.TabIndex = 11;
            // 
            // tlstiResetView
            // 
            this.tlstiResetView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiResetView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showEntireObjectToolStripMenuItem,
            this.defaultViewToolStripMenuItem});
            this.tlstiResetView.Image = global::EvviRex.ObjectRenderer.Properties.Resources.view_fullscreen;
            this.tlstiResetView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiResetView.Name = "tlstiResetView";
            this.tlstiResetView.Size = new System.Drawing.Size(32, 22);
            this.tlstiResetView.Text = "Reset view";
            this.tlstiResetView.ButtonClick += new System.EventHandler(this.tlstiResetView_Click);
            // 
            // showEntireObjectToolStripMenuItem
            // 
            this.showEntireObjectToolStripMenuItem.Name = "showEntireObjectToolStripMenuItem";
            this.showEntireObjectToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.showEntireObjectToolStripMenuItem.Text = "Show entire object";
            this.showEntireObjectToolStripMenuItem.Click += new System.EventHandler(this.tlstiResetView_Click);
            // 
            // defaultViewToolStripMenuItem
            // 
            this.defaultViewToolStripMenuItem.Name = "defaultViewToolStripMenuItem";
            this.defaultViewToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.defaultViewToolStripMenuItem.Text = "Default view";
            this.defaultViewToolStripMenuItem.Click += new System.EventHandler(this.defaultViewToolStripMenuItem_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiShowGrid
            // 
            this.tlstiShowGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowGrid.Image = global::EvviRex.ObjectRenderer.Properties.Resources.grid;
            this.tlstiShowGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowGrid.Name = "tlstiShowGrid";
            this.tlstiShowGrid.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowGrid.Text = "Display grid";
            this.tlstiShowGrid.Click += new System.EventHandler(this.tlstiShowGrid_Click);
            // 
            // tlstiShowNormals
            // 
            this.tlstiShowNormals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowNormals.Image = global::EvviRex.ObjectRenderer.Properties.Resources.surfnormal;
            this.tlstiShowNormals.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowNormals.Name = "tlstiShowNormals";
            this.tlstiShowNormals.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowNormals.Text = "Display &normals";
            this.tlstiShowNormals.Click += new System.EventHandler(this.tlstiShowNormals_Click);
            // 
            // tlstiShowAttachedObjects
            // 
            this.tlstiShowAttachedObjects.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowAttachedObjects.Image = global::EvviRex.ObjectRenderer.Properties.Resources.attach;
            this.tlstiShowAttachedObjects.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowAttachedObjects.Name = "tlstiShowAttachedObjects";
            this.tlstiShowAttachedObjects.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowAttachedObjects.Text = "Display attached objects";
            this.tlstiShowAttachedObjects.Click += new System.EventHandler(this.tlstiShowAttachedObjects_Click);
            // tlstiShowParticleEffect
            // 
            this.tlstiShowParticleEffect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowParticleEffect.Image = global::EvviRex.ObjectRenderer.Properties.Resources.particulator;
            this.tlstiShowParticleEffect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowParticleEffect.Name = "tlstiShowParticleEffect";
            this.tlstiShowParticleEffect.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowParticleEffect.Text = "Show particle effects";
            this.tlstiShowParticleEffect.Click += new System.EventHandler(this.tlstiShowParticleEffect_Click);
            // 
            // tlstiShowBoundingBox
            // 
            this.tlstiShowBoundingBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowBoundingBox.Image = global::EvviRex.ObjectRenderer.Properties.Resources.icon_main_wireframe;
            this.tlstiShowBoundingBox.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowBoundingBox.Name = "tlstiShowBoundingBox";
            this.tlstiShowBoundingBox.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowBoundingBox.Text = "toolStripButton1";
            this.tlstiShowBoundingBox.ToolTipText = "Display boundingbox";
            this.tlstiShowBoundingBox.Click += new System.EventHandler(this.tlstiShowBoundingBox_Click);
            // 
            // tstiShowCrashBoxes
            // 
            this.tstiShowCrashBoxes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tstiShowCrashBoxes.Image = (global::EvviRex.ObjectRenderer.Properties.Resources.Collision);
            this.tstiShowCrashBoxes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tstiShowCrashBoxes.Name = "tstiShowCrashBoxes";
            this.tstiShowCrashBoxes.Size = new System.Drawing.Size(23, 22);
            this.tstiShowCrashBoxes.Text = "Display crash boxes";
            this.tstiShowCrashBoxes.Click += new System.EventHandler(this.tstiShowCrashBoxes_Click);
            // 
            // tlstiShowShadows
            // 
            this.tlstiShowShadows.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowShadows.Image = global::EvviRex.ObjectRenderer.Properties.Resources.box_shadow;
            this.tlstiShowShadows.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowShadows.Name = "tlstiShowShadows";
            this.tlstiShowShadows.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowShadows.Text = "Display shadows";
            this.tlstiShowShadows.Click += new System.EventHandler(this.tlstiShowShadows_Click);
            // 
            // tlstiShowGround
            // 
            this.tlstiShowGround.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowGround.Image = (global::EvviRex.ObjectRenderer.Properties.Resources.ground);
            this.tlstiShowGround.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowGround.Name = "tlstiShowGround";
            this.tlstiShowGround.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowGround.Text = "Display ground";
            this.tlstiShowGround.Click += new System.EventHandler(this.tlstiShowGround_Click);
            // 
            // tlstiShowBones
            // 
            this.tlstiShowBones.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowBones.Image = (global::EvviRex.ObjectRenderer.Properties.Resources.Skeleton_icon);
            this.tlstiShowBones.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowBones.Name = "tlstiShowBones";
            this.tlstiShowBones.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowBones.Text = "Show bones";
            this.tlstiShowBones.Click += new System.EventHandler(this.TlstiShowBonesClick);
            // 
            // tlstiShowCFGPoints
            // 
            this.tlstiShowCFGPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowCFGPoints.Image = (global::EvviRex.ObjectRenderer.Properties.Resources.plane);
            this.tlstiShowCFGPoints.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowCFGPoints.Name = "tlstiShowCFGPoints";
            this.tlstiShowCFGPoints.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowCFGPoints.Text = "Show CFG points";
            this.tlstiShowCFGPoints.Click += new System.EventHandler(this.TlstiShowCFGPointsClick);
            // 
            // tlstiShowSpotLights
            // 
            this.tlstiShowSpotLights.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiShowSpotLights.Image = ((System.Drawing.Image)(resources.GetObject("tlstiShowSpotLights.Image")));
            this.tlstiShowSpotLights.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiShowSpotLights.Name = "tlstiShowSpotLights";
            this.tlstiShowSpotLights.Size = new System.Drawing.Size(23, 22);
            this.tlstiShowSpotLights.Text = "Show spot lights";
            this.tlstiShowSpotLights.Click += new System.EventHandler(this.TlstiShowSpotLightsClick);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiViewMode
            // 
            this.tlstiViewMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiViewMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.freeRotateToolStripMenuItem,
            this.leftToolStripMenuItem1,
            this.rightToolStripMenuItem1,
            this.frontToolStripMenuItem1,
            this.backToolStripMenuItem1,
            this.topToolStripMenuItem1,
            this.bottomToolStripMenuItem1});
            this.tlstiViewMode.Image = global::EvviRex.ObjectRenderer.Properties.Resources.camera_icon;
            this.tlstiViewMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiViewMode.Name = "tlstiViewMode";
            this.tlstiViewMode.Size = new System.Drawing.Size(32, 22);
            this.tlstiViewMode.Text = "Camera view mode";
            this.tlstiViewMode.DropDownOpening += new System.EventHandler(this.tlstiViewMode_DropDownOpening);
            // 
            // freeRotateToolStripMenuItem
            // 
            this.freeRotateToolStripMenuItem.Name = "freeRotateToolStripMenuItem";
            this.freeRotateToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.freeRotateToolStripMenuItem.Text = "Free rotate";
            this.freeRotateToolStripMenuItem.Click += new System.EventHandler(this.freeRotateToolStripMenuItem_Click);
            // 
            // leftToolStripMenuItem1
            // 
            this.leftToolStripMenuItem1.Name = "leftToolStripMenuItem1";
            this.leftToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.leftToolStripMenuItem1.Text = "Left";
            this.leftToolStripMenuItem1.Click += new System.EventHandler(this.leftToolStripMenuItem1_Click);
            // 
            // rightToolStripMenuItem1
            // 
            this.rightToolStripMenuItem1.Name = "rightToolStripMenuItem1";
            this.rightToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.rightToolStripMenuItem1.Text = "Right";
            this.rightToolStripMenuItem1.Click += new System.EventHandler(this.rightToolStripMenuItem1_Click);
            // 
            // frontToolStripMenuItem1
            // 
            this.frontToolStripMenuItem1.Name = "frontToolStripMenuItem1";
            this.frontToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.frontToolStripMenuItem1.Text = "Front";
            this.frontToolStripMenuItem1.Click += new System.EventHandler(this.frontToolStripMenuItem1_Click);
            // 
            // backToolStripMenuItem1
            // 
            this.backToolStripMenuItem1.Name = "backToolStripMenuItem1";
            this.backToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.backToolStripMenuItem1.Text = "Back";
            this.backToolStripMenuItem1.Click += new System.EventHandler(this.backToolStripMenuItem1_Click);
            // 
            // topToolStripMenuItem1
            // 
            this.topToolStripMenuItem1.Name = "topToolStripMenuItem1";
            this.topToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.topToolStripMenuItem1.Text = "Top";
            this.topToolStripMenuItem1.Click += new System.EventHandler(this.topToolStripMenuItem1_Click);
            // 
            // bottomToolStripMenuItem1
            // 
            this.bottomToolStripMenuItem1.Name = "bottomToolStripMenuItem1";
            this.bottomToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.bottomToolStripMenuItem1.Text = "Bottom";
            this.bottomToolStripMenuItem1.Click += new System.EventHandler(this.bottomToolStripMenuItem1_Click);
            // 
            // tlstiWireframe
            // 
            this.tlstiWireframe.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiWireframe.Image = global::EvviRex.ObjectRenderer.Properties.Resources.wireframe;
            this.tlstiWireframe.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiWireframe.Name = "tlstiWireframe";
            this.tlstiWireframe.Size = new System.Drawing.Size(23, 22);
            this.tlstiWireframe.Text = "Wireframe render mode";
            this.tlstiWireframe.Click += new System.EventHandler(this.tlstiWireframe_Click);
            // 
            // tlstiColoured
            // 
            this.tlstiColoured.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiColoured.Image = global::EvviRex.ObjectRenderer.Properties.Resources.coloured_cube;
            this.tlstiColoured.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiColoured.Name = "tlstiColoured";
            this.tlstiColoured.Size = new System.Drawing.Size(23, 22);
            this.tlstiColoured.Text = "Coloured render mode";
            this.tlstiColoured.Click += new System.EventHandler(this.tlstiColoured_Click);
            // 
            // tlstiTextured
            // 
            this.tlstiTextured.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiTextured.Image = global::EvviRex.ObjectRenderer.Properties.Resources.textured_cube;
            this.tlstiTextured.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiTextured.Name = "tlstiTextured";
            this.tlstiTextured.Size = new System.Drawing.Size(23, 22);
            this.tlstiTextured.Text = "Textured render mode";
            this.tlstiTextured.Click += new System.EventHandler(this.tlstiTextured_Click);
            // 
            // tlstiNightTexture
            // 
            this.tlstiNightTexture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiNightTexture.Image = global::EvviRex.ObjectRenderer.Properties.Resources.moon;
            this.tlstiNightTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiNightTexture.Name = "tlstiNightTexture";
            this.tlstiNightTexture.Size = new System.Drawing.Size(23, 22);
            this.tlstiNightTexture.Text = "Texture night render mode";
            this.tlstiNightTexture.Click += new System.EventHandler(this.tlistNightTexture_Click);
            // 
            // tlstiNormalInspect
            // 
            this.tlstiNormalInspect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiNormalInspect.Image = global::EvviRex.ObjectRenderer.Properties.Resources.Vector;
            this.tlstiNormalInspect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiNormalInspect.Name = "tlstiNormalInspect";
            this.tlstiNormalInspect.Size = new System.Drawing.Size(23, 22);
            this.tlstiNormalInspect.Text = "Inspect normals render mode";
            this.tlstiNormalInspect.Click += new System.EventHandler(this.tlstiNormalInspect_Click);
            // 
            // tlstiInspectTexMap
            // 
            this.tlstiInspectTexMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiInspectTexMap.Image = global::EvviRex.ObjectRenderer.Properties.Resources.texture;
            this.tlstiInspectTexMap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiInspectTexMap.Name = "tlstiInspectTexMap";
            this.tlstiInspectTexMap.Size = new System.Drawing.Size(23, 22);
            this.tlstiInspectTexMap.Text = "Inspect texture mapping render mode";
            this.tlstiInspectTexMap.Click += new System.EventHandler(this.tlstiInspectTexMap_Click);
            // tlistBoneWeightInspect
            // 
            this.tlistBoneWeightInspect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlistBoneWeightInspect.Image = EvviRex.ObjectRenderer.Properties.Resources.boneWeight;
            this.tlistBoneWeightInspect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlistBoneWeightInspect.Name = "tlistBoneWeightInspect";
            this.tlistBoneWeightInspect.Size = new System.Drawing.Size(23, 22);
            this.tlistBoneWeightInspect.Text = "Inspect bone weight render mode";
            this.tlistBoneWeightInspect.Click += new System.EventHandler(this.TlistBoneWeightRenderModeClick);
            // 
            // tlstiAdjustLightDirection
            // 
            this.tlstiAdjustLightDirection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiAdjustLightDirection.Image = global::EvviRex.ObjectRenderer.Properties.Resources.fm1ic_place_light_distant;
            this.tlstiAdjustLightDirection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAdjustLightDirection.Name = "tlstiAdjustLightDirection";
            this.tlstiAdjustLightDirection.Size = new System.Drawing.Size(23, 22);
            this.tlstiAdjustLightDirection.Text = "Adjust light direction";
            this.tlstiAdjustLightDirection.Click += new System.EventHandler(this.tlstiAdjustLightDirection_Click);
            // 
            // tlstiCameraLight
            // 
            this.tlstiCameraLight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiCameraLight.Image = ((System.Drawing.Image)(resources.GetObject("tlstiCameraLight.Image")));
            this.tlstiCameraLight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiCameraLight.Name = "tlstiCameraLight";
            this.tlstiCameraLight.Size = new System.Drawing.Size(23, 22);
            this.tlstiCameraLight.Text = "Light from camera";
            this.tlstiCameraLight.Click += new System.EventHandler(this.tlstiCameraLight_Click);
            // 
            // tlstiReloadTextures
            // 
            this.tlstiReloadTextures.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiReloadTextures.Image = global::EvviRex.ObjectRenderer.Properties.Resources.arrow_refresh_small;
            this.tlstiReloadTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiReloadTextures.Name = "tlstiReloadTextures";
            this.tlstiReloadTextures.Size = new System.Drawing.Size(23, 22);
            this.tlstiReloadTextures.Text = "Reload textures";
            this.tlstiReloadTextures.Click += new System.EventHandler(this.tlstiReloadTextures_Click);
            // 
            // tlstiComplexShader
            // 
            this.tlstiComplexShader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiComplexShader.Image = global::EvviRex.ObjectRenderer.Properties.Resources.teapot;
            this.tlstiComplexShader.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiComplexShader.Name = "tlstiComplexShader";
            this.tlstiComplexShader.Size = new System.Drawing.Size(23, 22);
            this.tlstiComplexShader.Text = "Use complex shader";
            this.tlstiComplexShader.Click += new System.EventHandler(this.TlstiComplexShaderClick);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(30, 22);
            this.toolStripLabel1.Text = "LOD";
            // 
            // tlstiLODs
            // 
            this.tlstiLODs.Name = "tlstiLODs";
            this.tlstiLODs.Size = new System.Drawing.Size(75, 25);
            this.tlstiLODs.ToolTipText = "Set LOD to display in preview";
            this.tlstiLODs.SelectedIndexChanged += new System.EventHandler(this.tlstiLODs_SelectedIndexChanged);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(38, 22);
            this.toolStripLabel2.Text = "Livery";
            // 
            // tlstiLiveries
            // 
            this.tlstiLiveries.Name = "tlstiLiveries";
            this.tlstiLiveries.Size = new System.Drawing.Size(150, 25);
            this.tlstiLiveries.SelectedIndexChanged += new System.EventHandler(this.tlstiLiveries_SelectedIndexChanged);
            // 
            // toolStripLabel5
            // 
            this.toolStripLabel5.Name = "toolStripLabel5";
            this.toolStripLabel5.Size = new System.Drawing.Size(64, 22);
            this.toolStripLabel5.Text = "PBR layout";
            // 
            // tlstiPBRLayout
            // 
            this.tlstiPBRLayout.Name = "tlstiPBRLayout";
            this.tlstiPBRLayout.Size = new System.Drawing.Size(80, 25);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // tmAnimBw
            // 
            this.tmAnimBw.Interval = 50;
            this.tmAnimBw.Tick += new System.EventHandler(this.tmAnimBw_Tick);
            // 
            // tmAnimFw
            // 
            this.tmAnimFw.Interval = 50;
            this.tmAnimFw.Tick += new System.EventHandler(this.tmAnimFw_Tick);
            // 
            // tmAnim
            // 
            this.tmAnim.Enabled = true;
            this.tmAnim.Interval = 50;
            this.tmAnim.Tick += new System.EventHandler(this.tmAnim_Tick);
            // 
            // tlstAnimation
            // 
            this.tlstAnimation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiAnimationPlay,
            this.tlstiAnimationBackward,
            this.tlstiAnimationFrame,
            this.tlstiAnimationForward,
            this.toolStripSeparator18,
            this.tlstiAnimSlider});
            this.tlstAnimation.Location = new System.Drawing.Point(0, 25);
            this.tlstAnimation.Name = "tlstAnimation";
            this.tlstAnimation.Size = new System.Drawing.Size(1100, 28);
            this.tlstAnimation.TabIndex = 13;
            this.tlstAnimation.Text = "toolStrip1";
            // 
            // tlstiAnimationPlay
            // 
            this.tlstiAnimationPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiAnimationPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAnimationPlay.Name = "tlstiAnimationPlay";
            this.tlstiAnimationPlay.Size = new System.Drawing.Size(23, 25);
            this.tlstiAnimationPlay.Text = "toolStripButton1";
            this.tlstiAnimationPlay.ToolTipText = "Play animation";
            this.tlstiAnimationPlay.Click += new System.EventHandler(this.tlstiAnimationPlay_Click);
            // 
            // tlstiAnimationBackward
            // 
            this.tlstiAnimationBackward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiAnimationBackward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAnimationBackward.Name = "tlstiAnimationBackward";
            this.tlstiAnimationBackward.Size = new System.Drawing.Size(23, 25);
            this.tlstiAnimationBackward.Text = "toolStripButton2";
            this.tlstiAnimationBackward.ToolTipText = "Decrease animation frame";
            this.tlstiAnimationBackward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlstiAnimationBackward_MouseDown);
            this.tlstiAnimationBackward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tlstiAnimationBackward_MouseUp);
            // 
            // tlstiAnimationFrame
            // 
            this.tlstiAnimationFrame.Name = "tlstiAnimationFrame";
            this.tlstiAnimationFrame.Size = new System.Drawing.Size(50, 28);
            this.tlstiAnimationFrame.Text = "0.0";
            this.tlstiAnimationFrame.ToolTipText = "Animation frame";
            this.tlstiAnimationFrame.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tlstiAnimationFrame_KeyPress);
            // 
            // tlstiAnimationForward
            // 
            this.tlstiAnimationForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlstiAnimationForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAnimationForward.Name = "tlstiAnimationForward";
            this.tlstiAnimationForward.Size = new System.Drawing.Size(23, 25);
            this.tlstiAnimationForward.Text = "toolStripButton3";
            this.tlstiAnimationForward.ToolTipText = "Increase animation frame";
            this.tlstiAnimationForward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlstiAnimationForward_MouseDown);
            this.tlstiAnimationForward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tlstiAnimationForward_MouseUp);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            this.toolStripSeparator18.Size = new System.Drawing.Size(6, 28);
            // 
            // tlstiAnimSlider
            // 
            this.tlstiAnimSlider.Name = "tlstiAnimSlider";
            this.tlstiAnimSlider.Size = new System.Drawing.Size(400, 25);
            this.tlstiAnimSlider.Text = "toolStripTraceBarItem1";
            this.tlstiAnimSlider.Value = 0;
            this.tlstiAnimSlider.ValueChanged += new System.EventHandler(this.tlstiAnimSlider_ValueChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblViewMode});
            this.statusStrip1.Location = new System.Drawing.Point(0, 518);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1100, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 15;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblViewMode
            // 
            this.lblViewMode.Name = "lblViewMode";
            this.lblViewMode.Size = new System.Drawing.Size(63, 17);
            this.lblViewMode.Text = "Free rotate";
            // 
            // tlstLightDirection
            // 
            this.tlstLightDirection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel3,
            this.sldLightAzimuth,
            this.toolStripSeparator1,
            this.toolStripLabel4,
            this.sldLightElevation});
            this.tlstLightDirection.Location = new System.Drawing.Point(0, 53);
            this.tlstLightDirection.Name = "tlstLightDirection";
            this.tlstLightDirection.Size = new System.Drawing.Size(1100, 28);
            this.tlstLightDirection.TabIndex = 20;
            this.tlstLightDirection.Text = "toolStrip1";
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(80, 25);
            this.toolStripLabel3.Text = "Light azimuth";
            // 
            // sldLightAzimuth
            // 
            this.sldLightAzimuth.Name = "sldLightAzimuth";
            this.sldLightAzimuth.Size = new System.Drawing.Size(200, 25);
            this.sldLightAzimuth.Text = "toolStripTraceBarItem1";
            this.sldLightAzimuth.Value = 0;
            this.sldLightAzimuth.ValueChanged += new System.EventHandler(this.sldLightAzimuth_ValueChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(85, 25);
            this.toolStripLabel4.Text = "Light elevation";
            // 
            // sldLightElevation
            // 
            this.sldLightElevation.Name = "sldLightElevation";
            this.sldLightElevation.Size = new System.Drawing.Size(200, 25);
            this.sldLightElevation.Text = "toolStripTraceBarItem2";
            this.sldLightElevation.Value = 0;
            this.sldLightElevation.ValueChanged += new System.EventHandler(this.sldLightElevation_ValueChanged);
            // 
            // previewControl
            // 
            this.previewControl.BackColor = System.Drawing.Color.Black;
            this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewControl.Location = new System.Drawing.Point(0, 81);
            this.previewControl.Name = "previewControl";
            this.previewControl.Size = new System.Drawing.Size(1100, 437);
            this.previewControl.TabIndex = 21;
            this.previewControl.VSync = false;
            // 
            // Renderer3DControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.previewControl);
            this.Controls.Add(this.tlstLightDirection);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tlstAnimation);
            this.Controls.Add(this.tlstView);
            this.Name = "Renderer3DControl";
            this.Size = new System.Drawing.Size(1100, 540);
            this.tlstView.ResumeLayout(false);
            this.tlstView.PerformLayout();
            this.tlstAnimation.ResumeLayout(false);
            this.tlstAnimation.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tlstLightDirection.ResumeLayout(false);
            this.tlstLightDirection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip tlstView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripButton tlstiShowGrid;
        private System.Windows.Forms.ToolStripButton tlstiShowNormals;
        private System.Windows.Forms.ToolStripButton tlstiShowAttachedObjects;
        private System.Windows.Forms.ToolStripButton tlstiShowBoundingBox;
        private System.Windows.Forms.ToolStripButton tstiShowCrashBoxes;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripSplitButton tlstiViewMode;
        private System.Windows.Forms.ToolStripMenuItem freeRotateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem frontToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem backToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem topToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox tlstiLODs;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripComboBox tlstiLiveries;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.Timer tmAnimBw;
        private System.Windows.Forms.Timer tmAnimFw;
        private System.Windows.Forms.Timer tmAnim;
        private System.Windows.Forms.ToolStripButton tlstiShowParticleEffect;
        private System.Windows.Forms.ToolStrip tlstAnimation;
        private ToolStripTraceBarItem tlstiAnimSlider;
        private System.Windows.Forms.ToolStripButton tlstiAnimationPlay;
        private System.Windows.Forms.ToolStripButton tlstiAnimationBackward;
        private System.Windows.Forms.ToolStripTextBox tlstiAnimationFrame;
        private System.Windows.Forms.ToolStripButton tlstiAnimationForward;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripButton tlstiShowShadows;
        private System.Windows.Forms.ToolStripButton tlstiWireframe;
        private System.Windows.Forms.ToolStripButton tlstiColoured;
        private System.Windows.Forms.ToolStripButton tlstiTextured;
        private System.Windows.Forms.ToolStripButton tlstiNightTexture;
        private System.Windows.Forms.ToolStripButton tlstiNormalInspect;
        private System.Windows.Forms.ToolStripButton tlstiInspectTexMap;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblViewMode;
        private System.Windows.Forms.ToolStripSplitButton tlstiResetView;
        private System.Windows.Forms.ToolStripMenuItem showEntireObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton tlstiAdjustLightDirection;
        private System.Windows.Forms.ToolStrip tlstLightDirection;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private ToolStripTraceBarItem sldLightAzimuth;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private ToolStripTraceBarItem sldLightElevation;
        private System.Windows.Forms.ToolStripButton tlstiShowGround;
        private System.Windows.Forms.ToolStripButton tlstiReloadTextures;
        private System.Windows.Forms.ToolStripButton tlstiComplexShader;
        private System.Windows.Forms.ToolStripButton tlstiShowBones;
        private System.Windows.Forms.ToolStripButton tlistBoneWeightInspect;
        private System.Windows.Forms.ToolStripButton tlstiShowCFGPoints;
        private System.Windows.Forms.ToolStripButton tlstiShowSpotLights;
        private System.Windows.Forms.ToolStripButton tlstiCameraLight;
        private System.Windows.Forms.ToolStripLabel toolStripLabel5;
        private System.Windows.Forms.ToolStripComboBox tlstiPBRLayout;
        private OpenTK.GLControl previewControl;
    }
}
