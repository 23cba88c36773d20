namespace EvviRex.Object.Renderer;

partial class Renderer3DControl
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Renderer3DControl));
        this.toolstripObjectHow = new System.Windows.Forms.ToolStrip();
        this.lblLod = new System.Windows.Forms.ToolStripLabel();
        this.cmbLod = new System.Windows.Forms.ToolStripComboBox();
        this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdWireframe = new System.Windows.Forms.ToolStripButton();
        this.cmdColoured = new System.Windows.Forms.ToolStripButton();
        this.cmdTextured = new System.Windows.Forms.ToolStripButton();
        this.cmdNightTexture = new System.Windows.Forms.ToolStripButton();
        this.cmdNormalInspect = new System.Windows.Forms.ToolStripButton();
        this.cmdInspectTexMap = new System.Windows.Forms.ToolStripButton();
        this.cmdInspectTexMap2 = new System.Windows.Forms.ToolStripButton();
        this.cmdTextureDistortion = new System.Windows.Forms.ToolStripButton();
        this.cmdBoneWeightInspect = new System.Windows.Forms.ToolStripButton();
        this.cmdComplexShader = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdReloadTextures = new System.Windows.Forms.ToolStripButton();
        this.lblLivery = new System.Windows.Forms.ToolStripLabel();
        this.cmbLivery = new System.Windows.Forms.ToolStripComboBox();
        this.lblTextureLayout = new System.Windows.Forms.ToolStripLabel();
        this.cmbTextureLayout = new System.Windows.Forms.ToolStripComboBox();
        this.cmdResetView = new System.Windows.Forms.ToolStripSplitButton();
        this.showEntireObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.defaultViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdViewMode = new System.Windows.Forms.ToolStripSplitButton();
        this.freeRotateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.leftToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.rightToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.frontToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.backToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.topToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.bottomToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdPreciseControl = new System.Windows.Forms.ToolStripButton();
        this.cmdAdjustLightDirection = new System.Windows.Forms.ToolStripButton();
        this.cmdCameraLight = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdPreviewOptions = new System.Windows.Forms.ToolStripButton();
        this.tmAnimBw = new System.Windows.Forms.Timer(this.components);
        this.tmAnimFw = new System.Windows.Forms.Timer(this.components);
        this.tmAnim = new System.Windows.Forms.Timer(this.components);
        this.toolstripAnimation = new System.Windows.Forms.ToolStrip();
        this.cmdAnimationPlay = new System.Windows.Forms.ToolStripButton();
        this.cmdAnimationBackward = new System.Windows.Forms.ToolStripButton();
        this.txtAnimationFrame = new System.Windows.Forms.ToolStripTextBox();
        this.cmdAnimationForward = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
        this.sldAnimation = new ToolStripTraceBarItem();
        this.lblViewMode = new System.Windows.Forms.ToolStripStatusLabel();
        this.toolstripLightDirection = new System.Windows.Forms.ToolStrip();
        this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
        this.sldLightAzimuth = new ToolStripTraceBarItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
        this.sldLightElevation = new ToolStripTraceBarItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripLabel6 = new System.Windows.Forms.ToolStripLabel();
        this.numDiffuseLightStrength = new EvviRex.Utils.ToolStripNumericUpDown();
        this.toolStripLabel7 = new System.Windows.Forms.ToolStripLabel();
        this.numAmbientLightStrength = new EvviRex.Utils.ToolStripNumericUpDown();
        this.previewControl = new OpenTK.GLControl.GLControl(new OpenTK.GLControl.GLControlSettings
        {
            RedBits = 8,
            GreenBits = 8,
            BlueBits = 8,
            AlphaBits = 8,
            DepthBits = 24,
            StencilBits = 0,
            NumberOfSamples = 8
        });
        this.toolstripObjectWhat = new System.Windows.Forms.ToolStrip();
        this.cmdShowGrid = new System.Windows.Forms.ToolStripButton();
        this.cmdShowNormals = new System.Windows.Forms.ToolStripButton();
        this.cmdShowAttachedObjects = new System.Windows.Forms.ToolStripButton();
        this.cmdShowParticleEffect = new System.Windows.Forms.ToolStripButton();
        this.cmdShowAttachedModel = new System.Windows.Forms.ToolStripButton();
        this.cmdShowBoundingBox = new System.Windows.Forms.ToolStripButton();
        this.cmdShowCrashBoxes = new System.Windows.Forms.ToolStripButton();
        this.cmdShowShadows = new System.Windows.Forms.ToolStripButton();
        this.cmdShowGround = new System.Windows.Forms.ToolStripButton();
        this.cmdShowBones = new System.Windows.Forms.ToolStripButton();
        this.cmdShowCFGPoints = new System.Windows.Forms.ToolStripButton();
        this.cmdShowSpotLights = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdVisibilityConditions = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdExternalRepresentation = new System.Windows.Forms.ToolStripButton();
        this.cmdInternalRepresentation = new System.Windows.Forms.ToolStripButton();
        this.cmdShadowRepresentation = new System.Windows.Forms.ToolStripButton();
        this.toolstripPreviewConfig = new System.Windows.Forms.ToolStrip();
        this.cmdNavigateMode = new System.Windows.Forms.ToolStripButton();
        this.cmdSelectMode = new System.Windows.Forms.ToolStripButton();
        this.cmdUpdateMode = new System.Windows.Forms.ToolStripButton();
        this.cmdAddLightMode = new System.Windows.Forms.ToolStripButton();
        this.cmdAddEffectMode = new System.Windows.Forms.ToolStripButton();
        this.toolstripObjectHow.SuspendLayout();
        this.toolstripAnimation.SuspendLayout();
        this.toolstripLightDirection.SuspendLayout();
        this.toolstripObjectWhat.SuspendLayout();
        this.toolstripPreviewConfig.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolstripObjectHow
        // 
        this.toolstripObjectHow.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.lblLod,
        this.cmbLod,
        this.toolStripSeparator16,
        this.cmdWireframe,
        this.cmdColoured,
        this.cmdTextured,
        this.cmdNightTexture,
        this.cmdNormalInspect,
        this.cmdInspectTexMap,
        this.cmdInspectTexMap2,
        this.cmdTextureDistortion,
        this.cmdBoneWeightInspect,
        this.cmdComplexShader,
        this.toolStripSeparator17,
        this.cmdReloadTextures,
        this.lblLivery,
        this.cmbLivery,
        this.lblTextureLayout,
        this.cmbTextureLayout});
        this.toolstripObjectHow.Location = new System.Drawing.Point(0, 0);
        this.toolstripObjectHow.Name = "toolstripObjectHow";
        this.toolstripObjectHow.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
        this.toolstripObjectHow.Size = new System.Drawing.Size(1163, 25);
        this.toolstripObjectHow.TabIndex = 11;
        // 
        // lblLod
        // 
        this.lblLod.Name = "lblLod";
        this.lblLod.Size = new System.Drawing.Size(30, 28);
        this.lblLod.Text = "LOD";
        // 
        // cmbLod
        // 
        this.cmbLod.Name = "cmbLod";
        this.cmbLod.Size = new System.Drawing.Size(110, 31);
        this.cmbLod.ToolTipText = "Set LOD to display in preview";
        this.cmbLod.SelectedIndexChanged += new System.EventHandler(this.CmbLodSelectedIndexChanged);
        // 
        // toolStripSeparator16
        // 
        this.toolStripSeparator16.Name = "toolStripSeparator16";
        this.toolStripSeparator16.Size = new System.Drawing.Size(6, 31);
        // 
        // cmdWireframe
        // 
        this.cmdWireframe.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdWireframe.Image = global::EvviRex.Object.Renderer.Properties.Resources.wireframe;
        this.cmdWireframe.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdWireframe.Name = "cmdWireframe";
        this.cmdWireframe.Size = new System.Drawing.Size(23, 22);
        this.cmdWireframe.Text = "Wireframe render mode";
        this.cmdWireframe.Click += new System.EventHandler(this.CmdWireframeClick);
        // 
        // cmdColoured
        // 
        this.cmdColoured.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdColoured.Image = global::EvviRex.Object.Renderer.Properties.Resources.coloured_cube;
        this.cmdColoured.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdColoured.Name = "cmdColoured";
        this.cmdColoured.Size = new System.Drawing.Size(23, 22);
        this.cmdColoured.Text = "Coloured render mode";
        this.cmdColoured.Click += new System.EventHandler(this.CmdColouredClick);
        // 
        // cmdTextured
        // 
        this.cmdTextured.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdTextured.Image = global::EvviRex.Object.Renderer.Properties.Resources.textured_cube;
        this.cmdTextured.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdTextured.Name = "cmdTextured";
        this.cmdTextured.Size = new System.Drawing.Size(23, 22);
        this.cmdTextured.Text = "Textured render mode";
        this.cmdTextured.Click += new System.EventHandler(this.CmdTexturedClick);
        // 
        // cmdNightTexture
        // 
        this.cmdNightTexture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdNightTexture.Image = global::EvviRex.Object.Renderer.Properties.Resources.moon;
        this.cmdNightTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdNightTexture.Name = "cmdNightTexture";
        this.cmdNightTexture.Size = new System.Drawing.Size(23, 22);
        this.cmdNightTexture.Text = "Texture night render mode";
        this.cmdNightTexture.Click += new System.EventHandler(this.CmdNightTexture_Click);
        // 
        // cmdNormalInspect
        // 
        this.cmdNormalInspect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdNormalInspect.Image = global::EvviRex.Object.Renderer.Properties.Resources.Vector;
        this.cmdNormalInspect.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdNormalInspect.Name = "cmdNormalInspect";
        this.cmdNormalInspect.Size = new System.Drawing.Size(23, 22);
        this.cmdNormalInspect.Text = "Inspect normals render mode";
        this.cmdNormalInspect.Click += new System.EventHandler(this.CmdNormalInspectClick);
        // 
        // cmdInspectTexMap
        // 
        this.cmdInspectTexMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdInspectTexMap.Image = ((System.Drawing.Image)(resources.GetObject("cmdInspectTexMap.Image")));
        this.cmdInspectTexMap.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdInspectTexMap.Name = "cmdInspectTexMap";
        this.cmdInspectTexMap.Size = new System.Drawing.Size(23, 22);
        this.cmdInspectTexMap.Text = "Inspect UV0 texture mapping render mode";
        this.cmdInspectTexMap.Click += new System.EventHandler(this.CmdInspectTexMapClick);
        // 
        // cmdInspectTexMap2
        // 
        this.cmdInspectTexMap2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdInspectTexMap2.Image = ((System.Drawing.Image)(resources.GetObject("cmdInspectTexMap2.Image")));
        this.cmdInspectTexMap2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdInspectTexMap2.Name = "cmdInspectTexMap2";
        this.cmdInspectTexMap2.Size = new System.Drawing.Size(23, 22);
        this.cmdInspectTexMap2.Text = "Inspect UV1 texture mapping render mode";
        this.cmdInspectTexMap2.Click += new System.EventHandler(this.CmdInspectTexMap2Click);
        // 
        // cmdTextureDistortion
        // 
        this.cmdTextureDistortion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdTextureDistortion.Image = ((System.Drawing.Image)(resources.GetObject("cmdTextureDistortion.Image")));
        this.cmdTextureDistortion.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdTextureDistortion.Name = "cmdTextureDistortion";
        this.cmdTextureDistortion.Size = new System.Drawing.Size(23, 22);
        this.cmdTextureDistortion.Text = "Texture distortion render mode";
        this.cmdTextureDistortion.Click += new System.EventHandler(this.CmdTextureDistortionClick);
        // 
        // cmdBoneWeightInspect
        // 
        this.cmdBoneWeightInspect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdBoneWeightInspect.Image = global::EvviRex.Object.Renderer.Properties.Resources.boneWeight;
        this.cmdBoneWeightInspect.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdBoneWeightInspect.Name = "cmdBoneWeightInspect";
        this.cmdBoneWeightInspect.Size = new System.Drawing.Size(23, 22);
        this.cmdBoneWeightInspect.Text = "Inspect bone weight render mode";
        this.cmdBoneWeightInspect.Click += new System.EventHandler(this.CmdBoneWeightRenderModeClick);
        // 
        // cmdComplexShader
        // 
        this.cmdComplexShader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdComplexShader.Image = global::EvviRex.Object.Renderer.Properties.Resources.teapot;
        this.cmdComplexShader.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdComplexShader.Name = "cmdComplexShader";
        this.cmdComplexShader.Size = new System.Drawing.Size(23, 22);
        this.cmdComplexShader.Text = "Use complex shader";
        this.cmdComplexShader.Click += new System.EventHandler(this.CmdComplexShaderClick);
        // 
        // toolStripSeparator17
        // 
        this.toolStripSeparator17.Name = "toolStripSeparator17";
        this.toolStripSeparator17.Size = new System.Drawing.Size(6, 31);
        // 
        // cmdReloadTextures
        // 
        this.cmdReloadTextures.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdReloadTextures.Image = global::EvviRex.Object.Renderer.Properties.Resources.arrow_refresh_small;
        this.cmdReloadTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdReloadTextures.Name = "cmdReloadTextures";
        this.cmdReloadTextures.Size = new System.Drawing.Size(23, 22);
        this.cmdReloadTextures.Text = "Reload textures";
        this.cmdReloadTextures.Click += new System.EventHandler(this.CmdReloadTexturesClick);
        // 
        // lblLivery
        // 
        this.lblLivery.Name = "lblLivery";
        this.lblLivery.Size = new System.Drawing.Size(38, 28);
        this.lblLivery.Text = "Livery";
        // 
        // cmbLivery
        // 
        this.cmbLivery.Name = "cmbLivery";
        this.cmbLivery.Size = new System.Drawing.Size(150, 31);
        this.cmbLivery.SelectedIndexChanged += new System.EventHandler(this.CmbLiverySelectedIndexChanged);
        // 
        // lblTextureLayout
        // 
        this.lblTextureLayout.Name = "lblTextureLayout";
        this.lblTextureLayout.Size = new System.Drawing.Size(64, 28);
        this.lblTextureLayout.Text = "PBR layout";
        // 
        // cmbTextureLayout
        // 
        this.cmbTextureLayout.Name = "cmbTextureLayout";
        this.cmbTextureLayout.Size = new System.Drawing.Size(80, 31);
        this.cmbTextureLayout.SelectedIndexChanged += new System.EventHandler(this.CmbTextureLayoutSelectedIndexChanged);
        // 
        // cmdResetView
        // 
        this.cmdResetView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdResetView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.showEntireObjectToolStripMenuItem,
        this.defaultViewToolStripMenuItem});
        this.cmdResetView.Image = ((System.Drawing.Image)(resources.GetObject("cmdResetView.Image")));
        this.cmdResetView.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdResetView.Name = "cmdResetView";
        this.cmdResetView.Size = new System.Drawing.Size(40, 28);
        this.cmdResetView.Text = "Reset view";
        this.cmdResetView.ButtonClick += new System.EventHandler(this.CmdResetViewClick);
        this.cmdResetView.Click += new System.EventHandler(this.CmdResetViewOnClick);
        // 
        // showEntireObjectToolStripMenuItem
        // 
        this.showEntireObjectToolStripMenuItem.Name = "showEntireObjectToolStripMenuItem";
        this.showEntireObjectToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
        this.showEntireObjectToolStripMenuItem.Text = "Show entire object";
        this.showEntireObjectToolStripMenuItem.Click += new System.EventHandler(this.CmdResetViewClick);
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
        this.toolStripSeparator15.Size = new System.Drawing.Size(6, 31);
        // 
        // toolStripSeparator14
        // 
        this.toolStripSeparator14.Name = "toolStripSeparator14";
        this.toolStripSeparator14.Size = new System.Drawing.Size(6, 31);
        // 
        // cmdViewMode
        // 
        this.cmdViewMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdViewMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.freeRotateToolStripMenuItem,
        this.leftToolStripMenuItem1,
        this.rightToolStripMenuItem1,
        this.frontToolStripMenuItem1,
        this.backToolStripMenuItem1,
        this.topToolStripMenuItem1,
        this.bottomToolStripMenuItem1});
        this.cmdViewMode.Image = global::EvviRex.Object.Renderer.Properties.Resources.camera_icon;
        this.cmdViewMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdViewMode.Name = "cmdViewMode";
        this.cmdViewMode.Size = new System.Drawing.Size(40, 28);
        this.cmdViewMode.Text = "Camera view mode";
        this.cmdViewMode.DropDownOpening += new System.EventHandler(this.CmdViewModeDropDownOpening);
        this.cmdViewMode.Click += new System.EventHandler(this.CmdViewModeOnClick);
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
        // cmdPreciseControl
        // 
        this.cmdPreciseControl.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdPreciseControl.Image = global::EvviRex.Object.Renderer.Properties.Resources.precise_control;
        this.cmdPreciseControl.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdPreciseControl.Name = "cmdPreciseControl";
        this.cmdPreciseControl.Size = new System.Drawing.Size(23, 22);
        this.cmdPreciseControl.Text = "Precise control";
        this.cmdPreciseControl.Click += new System.EventHandler(this.CmdPreciseControlClick);
        // 
        // cmdAdjustLightDirection
        // 
        this.cmdAdjustLightDirection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAdjustLightDirection.Image = global::EvviRex.Object.Renderer.Properties.Resources.fm1ic_place_light_distant;
        this.cmdAdjustLightDirection.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAdjustLightDirection.Name = "cmdAdjustLightDirection";
        this.cmdAdjustLightDirection.Size = new System.Drawing.Size(23, 22);
        this.cmdAdjustLightDirection.Text = "Adjust light direction";
        this.cmdAdjustLightDirection.Click += new System.EventHandler(this.CmdAdjustLightDirectionClick);
        // 
        // cmdCameraLight
        // 
        this.cmdCameraLight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdCameraLight.Image = ((System.Drawing.Image)(resources.GetObject("cmdCameraLight.Image")));
        this.cmdCameraLight.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdCameraLight.Name = "cmdCameraLight";
        this.cmdCameraLight.Size = new System.Drawing.Size(23, 22);
        this.cmdCameraLight.Text = "Light from camera";
        this.cmdCameraLight.Click += new System.EventHandler(this.CmdCameraLightClick);
        // 
        // toolStripSeparator7
        // 
        this.toolStripSeparator7.Name = "toolStripSeparator7";
        this.toolStripSeparator7.Size = new System.Drawing.Size(6, 31);
        // 
        // cmdPreviewOptions
        // 
        this.cmdPreviewOptions.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.cmdPreviewOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdPreviewOptions.Image = ((System.Drawing.Image)(resources.GetObject("cmdPreviewOptions.Image")));
        this.cmdPreviewOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdPreviewOptions.Name = "cmdPreviewOptions";
        this.cmdPreviewOptions.Size = new System.Drawing.Size(23, 22);
        this.cmdPreviewOptions.Text = "Preview options";
        this.cmdPreviewOptions.Click += new System.EventHandler(this.CmdPreviewOptionsClick);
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
        // toolstripAnimation
        // 
        this.toolstripAnimation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmdAnimationPlay,
        this.cmdAnimationBackward,
        this.txtAnimationFrame,
        this.cmdAnimationForward,
        this.toolStripSeparator18,
        this.sldAnimation});
        this.toolstripAnimation.Location = new System.Drawing.Point(0, 31);
        this.toolstripAnimation.Name = "toolstripAnimation";
        this.toolstripAnimation.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
        this.toolstripAnimation.Size = new System.Drawing.Size(1163, 25);
        this.toolstripAnimation.TabIndex = 13;
        this.toolstripAnimation.Text = "toolStrip1";
        // 
        // cmdAnimationPlay
        // 
        this.cmdAnimationPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAnimationPlay.Image = ((System.Drawing.Image)(resources.GetObject("cmdAnimationPlay.Image")));
        this.cmdAnimationPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAnimationPlay.Name = "cmdAnimationPlay";
        this.cmdAnimationPlay.Size = new System.Drawing.Size(28, 37);
        this.cmdAnimationPlay.Text = "toolStripButton1";
        this.cmdAnimationPlay.ToolTipText = "Play animation";
        this.cmdAnimationPlay.Click += new System.EventHandler(this.CmdAnimationPlayClick);
        // 
        // cmdAnimationBackward
        // 
        this.cmdAnimationBackward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAnimationBackward.Image = ((System.Drawing.Image)(resources.GetObject("cmdAnimationBackward.Image")));
        this.cmdAnimationBackward.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAnimationBackward.Name = "cmdAnimationBackward";
        this.cmdAnimationBackward.Size = new System.Drawing.Size(28, 37);
        this.cmdAnimationBackward.Text = "toolStripButton2";
        this.cmdAnimationBackward.ToolTipText = "Decrease animation frame";
        this.cmdAnimationBackward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CmdAnimationBackwardMouseDown);
        this.cmdAnimationBackward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CmdAnimationBackwardMouseUp);
        // 
        // txtAnimationFrame
        // 
        this.txtAnimationFrame.Name = "txtAnimationFrame";
        this.txtAnimationFrame.Size = new System.Drawing.Size(73, 40);
        this.txtAnimationFrame.Text = "0.0";
        this.txtAnimationFrame.ToolTipText = "Animation frame";
        this.txtAnimationFrame.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtAnimationFrameKeyPress);
        this.txtAnimationFrame.Validated += new System.EventHandler(this.TxtAnimationFrameValidated);
        // 
        // cmdAnimationForward
        // 
        this.cmdAnimationForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAnimationForward.Image = ((System.Drawing.Image)(resources.GetObject("cmdAnimationForward.Image")));
        this.cmdAnimationForward.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAnimationForward.Name = "cmdAnimationForward";
        this.cmdAnimationForward.Size = new System.Drawing.Size(28, 37);
        this.cmdAnimationForward.Text = "toolStripButton3";
        this.cmdAnimationForward.ToolTipText = "Increase animation frame";
        this.cmdAnimationForward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CmdAnimationForwardMouseDown);
        this.cmdAnimationForward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CmdAnimationForwardMouseUp);
        // 
        // toolStripSeparator18
        // 
        this.toolStripSeparator18.Name = "toolStripSeparator18";
        this.toolStripSeparator18.Size = new System.Drawing.Size(6, 40);
        // 
        // sldAnimation
        // 
        this.sldAnimation.Name = "sldAnimation";
        this.sldAnimation.Size = new System.Drawing.Size(600, 37);
        this.sldAnimation.Text = "toolStripTraceBarItem1";
        this.sldAnimation.Value = 0;
        this.sldAnimation.ValueChanged += new System.EventHandler(this.SldAnimationValueChanged);
        // 
        // lblViewMode
        // 
        this.lblViewMode.Name = "lblViewMode";
        this.lblViewMode.Size = new System.Drawing.Size(63, 26);
        this.lblViewMode.Text = "Free rotate";
        // 
        // toolstripLightDirection
        // 
        this.toolstripLightDirection.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.toolstripLightDirection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripLabel3,
        this.sldLightAzimuth,
        this.toolStripSeparator1,
        this.toolStripLabel4,
        this.sldLightElevation,
        this.toolStripSeparator2,
        this.toolStripLabel6,
        this.numDiffuseLightStrength,
        this.toolStripLabel7,
        this.numAmbientLightStrength});
        this.toolstripLightDirection.Location = new System.Drawing.Point(0, 561);
        this.toolstripLightDirection.Name = "toolstripLightDirection";
        this.toolstripLightDirection.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
        this.toolstripLightDirection.Size = new System.Drawing.Size(1163, 25);
        this.toolstripLightDirection.TabIndex = 20;
        this.toolstripLightDirection.Text = "toolStrip1";
        // 
        // toolStripLabel3
        // 
        this.toolStripLabel3.Name = "toolStripLabel3";
        this.toolStripLabel3.Size = new System.Drawing.Size(80, 37);
        this.toolStripLabel3.Text = "Light azimuth";
        // 
        // sldLightAzimuth
        // 
        this.sldLightAzimuth.Name = "sldLightAzimuth";
        this.sldLightAzimuth.Size = new System.Drawing.Size(300, 37);
        this.sldLightAzimuth.Text = "toolStripTraceBarItem1";
        this.sldLightAzimuth.Value = 0;
        this.sldLightAzimuth.ValueChanged += new System.EventHandler(this.sldLightAzimuth_ValueChanged);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(6, 40);
        // 
        // toolStripLabel4
        // 
        this.toolStripLabel4.Name = "toolStripLabel4";
        this.toolStripLabel4.Size = new System.Drawing.Size(85, 37);
        this.toolStripLabel4.Text = "Light elevation";
        // 
        // sldLightElevation
        // 
        this.sldLightElevation.Name = "sldLightElevation";
        this.sldLightElevation.Size = new System.Drawing.Size(300, 37);
        this.sldLightElevation.Text = "toolStripTraceBarItem2";
        this.sldLightElevation.Value = 0;
        this.sldLightElevation.ValueChanged += new System.EventHandler(this.sldLightElevation_ValueChanged);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(6, 40);
        // 
        // toolStripLabel6
        // 
        this.toolStripLabel6.Name = "toolStripLabel6";
        this.toolStripLabel6.Size = new System.Drawing.Size(121, 37);
        this.toolStripLabel6.Text = "Diffuse light strength:";
        // 
        // numDiffuseLightStrength
        // 
        this.numDiffuseLightStrength.Name = "numDiffuseLightStrength";
        this.numDiffuseLightStrength.Size = new System.Drawing.Size(41, 37);
        this.numDiffuseLightStrength.Text = "1";
        this.numDiffuseLightStrength.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.numDiffuseLightStrength.ValueChanged += new System.EventHandler(this.NumDiffuseLightStrengthValueChanged);
        // 
        // toolStripLabel7
        // 
        this.toolStripLabel7.Name = "toolStripLabel7";
        this.toolStripLabel7.Size = new System.Drawing.Size(130, 37);
        this.toolStripLabel7.Text = "Ambient light strength:";
        // 
        // numAmbientLightStrength
        // 
        this.numAmbientLightStrength.Name = "numAmbientLightStrength";
        this.numAmbientLightStrength.Size = new System.Drawing.Size(41, 37);
        this.numAmbientLightStrength.Text = "0";
        this.numAmbientLightStrength.Value = new decimal(new int[] {
        0,
        0,
        0,
        0});
        this.numAmbientLightStrength.ValueChanged += new System.EventHandler(this.NumAmbientLightStrengthValueChanged);
        // 
        // previewControl
        // 
        this.previewControl.API = OpenTK.Windowing.Common.ContextAPI.OpenGL;
        this.previewControl.APIVersion = new System.Version(3, 3, 0, 0);
        this.previewControl.BackColor = System.Drawing.Color.Black;
        this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.previewControl.Flags = OpenTK.Windowing.Common.ContextFlags.Default;
        this.previewControl.IsEventDriven = true;
        this.previewControl.Location = new System.Drawing.Point(0, 71);
        this.previewControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
        this.previewControl.Name = "previewControl";
        this.previewControl.Profile = OpenTK.Windowing.Common.ContextProfile.Compatability;
        this.previewControl.SharedContext = null;
        this.previewControl.Size = new System.Drawing.Size(1163, 490);
        this.previewControl.TabIndex = 21;
        this.previewControl.ClientSizeChanged += new System.EventHandler(this.previewControl_ClientSizeChanged);
        // 
        // toolstripObjectWhat
        // 
        this.toolstripObjectWhat.Dock = System.Windows.Forms.DockStyle.Left;
        this.toolstripObjectWhat.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmdShowGrid,
        this.cmdShowNormals,
        this.cmdShowAttachedObjects,
        this.cmdShowParticleEffect,
        this.cmdShowAttachedModel,
        this.cmdShowBoundingBox,
        this.cmdShowCrashBoxes,
        this.cmdShowShadows,
        this.cmdShowGround,
        this.cmdShowBones,
        this.cmdShowCFGPoints,
        this.cmdShowSpotLights,
        this.toolStripSeparator4,
        this.cmdVisibilityConditions,
        this.toolStripSeparator3,
        this.cmdExternalRepresentation,
        this.cmdInternalRepresentation,
        this.cmdShadowRepresentation});
        this.toolstripObjectWhat.Location = new System.Drawing.Point(0, 71);
        this.toolstripObjectWhat.Name = "toolstripObjectWhat";
        this.toolstripObjectWhat.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
        this.toolstripObjectWhat.Size = new System.Drawing.Size(25, 490);
        this.toolstripObjectWhat.TabIndex = 22;
        this.toolstripObjectWhat.Text = "toolstripPreviewWhat";
        this.toolstripObjectWhat.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
        // 
        // cmdShowGrid
        // 
        this.cmdShowGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowGrid.Image = global::EvviRex.Object.Renderer.Properties.Resources.grid;
        this.cmdShowGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowGrid.Name = "cmdShowGrid";
        this.cmdShowGrid.Size = new System.Drawing.Size(25, 28);
        this.cmdShowGrid.Text = "Display grid";
        this.cmdShowGrid.Click += new System.EventHandler(this.CmdShowGridClick);
        // 
        // cmdShowNormals
        // 
        this.cmdShowNormals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowNormals.Image = global::EvviRex.Object.Renderer.Properties.Resources.surfnormal;
        this.cmdShowNormals.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowNormals.Name = "cmdShowNormals";
        this.cmdShowNormals.Size = new System.Drawing.Size(25, 28);
        this.cmdShowNormals.Text = "Display &normals";
        this.cmdShowNormals.Click += new System.EventHandler(this.CmdShowNormalsClick);
        // 
        // cmdShowAttachedObjects
        // 
        this.cmdShowAttachedObjects.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowAttachedObjects.Image = global::EvviRex.Object.Renderer.Properties.Resources.attach;
        this.cmdShowAttachedObjects.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowAttachedObjects.Name = "cmdShowAttachedObjects";
        this.cmdShowAttachedObjects.Size = new System.Drawing.Size(25, 28);
        this.cmdShowAttachedObjects.Text = "Display attached objects";
        this.cmdShowAttachedObjects.Click += new System.EventHandler(this.CmdShowAttachedObjectsClick);
        // 
        // cmdShowParticleEffect
        // 
        this.cmdShowParticleEffect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowParticleEffect.Image = global::EvviRex.Object.Renderer.Properties.Resources.particulator;
        this.cmdShowParticleEffect.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowParticleEffect.Name = "cmdShowParticleEffect";
        this.cmdShowParticleEffect.Size = new System.Drawing.Size(25, 28);
        this.cmdShowParticleEffect.Text = "Show particle effects";
        this.cmdShowParticleEffect.Click += new System.EventHandler(this.CmdShowParticleEffectClick);
        // 
        // cmdShowAttachedModel
        // 
        this.cmdShowAttachedModel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowAttachedModel.Image = ((System.Drawing.Image)(resources.GetObject("cmdShowAttachedModel.Image")));
        this.cmdShowAttachedModel.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowAttachedModel.Name = "cmdShowAttachedModel";
        this.cmdShowAttachedModel.Size = new System.Drawing.Size(25, 28);
        this.cmdShowAttachedModel.Text = "Show attached models";
        this.cmdShowAttachedModel.Click += new System.EventHandler(this.CmdShowAttachedModelClick);
        // 
        // cmdShowBoundingBox
        // 
        this.cmdShowBoundingBox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowBoundingBox.Image = global::EvviRex.Object.Renderer.Properties.Resources.icon_main_wireframe;
        this.cmdShowBoundingBox.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowBoundingBox.Name = "cmdShowBoundingBox";
        this.cmdShowBoundingBox.Size = new System.Drawing.Size(25, 28);
        this.cmdShowBoundingBox.Text = "toolStripButton1";
        this.cmdShowBoundingBox.ToolTipText = "Display boundingbox";
        this.cmdShowBoundingBox.Click += new System.EventHandler(this.CmdShowBoundingBoxClick);
        // 
        // cmdShowCrashBoxes
        // 
        this.cmdShowCrashBoxes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowCrashBoxes.Image = global::EvviRex.Object.Renderer.Properties.Resources.Collision;
        this.cmdShowCrashBoxes.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowCrashBoxes.Name = "cmdShowCrashBoxes";
        this.cmdShowCrashBoxes.Size = new System.Drawing.Size(25, 28);
        this.cmdShowCrashBoxes.Text = "Display crash boxes";
        this.cmdShowCrashBoxes.Click += new System.EventHandler(this.CmdShowCrashBoxesClick);
        // 
        // cmdShowShadows
        // 
        this.cmdShowShadows.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowShadows.Image = ((System.Drawing.Image)(resources.GetObject("cmdShowShadows.Image")));
        this.cmdShowShadows.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowShadows.Name = "cmdShowShadows";
        this.cmdShowShadows.Size = new System.Drawing.Size(25, 28);
        this.cmdShowShadows.Text = "Display shadows";
        this.cmdShowShadows.Click += new System.EventHandler(this.CmdShowShadowsClick);
        // 
        // cmdShowGround
        // 
        this.cmdShowGround.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowGround.Image = global::EvviRex.Object.Renderer.Properties.Resources.ground;
        this.cmdShowGround.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowGround.Name = "cmdShowGround";
        this.cmdShowGround.Size = new System.Drawing.Size(25, 28);
        this.cmdShowGround.Text = "Display ground";
        this.cmdShowGround.Click += new System.EventHandler(this.CmdShowGroundClick);
        // 
        // cmdShowBones
        // 
        this.cmdShowBones.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowBones.Image = ((System.Drawing.Image)(resources.GetObject("cmdShowBones.Image")));
        this.cmdShowBones.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowBones.Name = "cmdShowBones";
        this.cmdShowBones.Size = new System.Drawing.Size(25, 28);
        this.cmdShowBones.Text = "Show bones";
        this.cmdShowBones.Click += new System.EventHandler(this.CmdShowBonesClick);
        // 
        // cmdShowCFGPoints
        // 
        this.cmdShowCFGPoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowCFGPoints.Image = global::EvviRex.Object.Renderer.Properties.Resources.plane;
        this.cmdShowCFGPoints.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowCFGPoints.Name = "cmdShowCFGPoints";
        this.cmdShowCFGPoints.Size = new System.Drawing.Size(25, 28);
        this.cmdShowCFGPoints.Text = "Show CFG points";
        this.cmdShowCFGPoints.Click += new System.EventHandler(this.CmdShowCfgPointsClick);
        // 
        // cmdShowSpotLights
        // 
        this.cmdShowSpotLights.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShowSpotLights.Image = ((System.Drawing.Image)(resources.GetObject("cmdShowSpotLights.Image")));
        this.cmdShowSpotLights.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShowSpotLights.Name = "cmdShowSpotLights";
        this.cmdShowSpotLights.Size = new System.Drawing.Size(25, 28);
        this.cmdShowSpotLights.Text = "Show spot lights";
        this.cmdShowSpotLights.Click += new System.EventHandler(this.CmdShowSpotLightsClick);
        // 
        // toolStripSeparator4
        // 
        this.toolStripSeparator4.Name = "toolStripSeparator4";
        this.toolStripSeparator4.Size = new System.Drawing.Size(25, 6);
        this.toolStripSeparator4.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
        // 
        // cmdVisibilityConditions
        // 
        this.cmdVisibilityConditions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdVisibilityConditions.Image = ((System.Drawing.Image)(resources.GetObject("cmdVisibilityConditions.Image")));
        this.cmdVisibilityConditions.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdVisibilityConditions.Name = "cmdVisibilityConditions";
        this.cmdVisibilityConditions.Size = new System.Drawing.Size(25, 28);
        this.cmdVisibilityConditions.Text = "Visibility conditions";
        this.cmdVisibilityConditions.Click += new System.EventHandler(this.CmdVisibilityConditionsClick);
        // 
        // toolStripSeparator3
        // 
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        this.toolStripSeparator3.Size = new System.Drawing.Size(25, 6);
        this.toolStripSeparator3.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
        // 
        // cmdExternalRepresentation
        // 
        this.cmdExternalRepresentation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdExternalRepresentation.Image = ((System.Drawing.Image)(resources.GetObject("cmdExternalRepresentation.Image")));
        this.cmdExternalRepresentation.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdExternalRepresentation.Name = "cmdExternalRepresentation";
        this.cmdExternalRepresentation.Size = new System.Drawing.Size(25, 28);
        this.cmdExternalRepresentation.Text = "Show external representation";
        this.cmdExternalRepresentation.Click += new System.EventHandler(this.CmdExternalRepresentationOnClick);
        // 
        // cmdInternalRepresentation
        // 
        this.cmdInternalRepresentation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdInternalRepresentation.Image = ((System.Drawing.Image)(resources.GetObject("cmdInternalRepresentation.Image")));
        this.cmdInternalRepresentation.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdInternalRepresentation.Name = "cmdInternalRepresentation";
        this.cmdInternalRepresentation.Size = new System.Drawing.Size(23, 22);
        this.cmdInternalRepresentation.Text = "Show internal representation";
        this.cmdInternalRepresentation.Click += new System.EventHandler(this.CmdInternalRepresentationOnClick);
        // 
        // cmdShadowRepresentation
        // 
        this.cmdShadowRepresentation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdShadowRepresentation.Image = ((System.Drawing.Image)(resources.GetObject("cmdShadowRepresentation.Image")));
        this.cmdShadowRepresentation.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdShadowRepresentation.Name = "cmdShadowRepresentation";
        this.cmdShadowRepresentation.Size = new System.Drawing.Size(23, 22);
        this.cmdShadowRepresentation.Text = "Show shadow representation";
        this.cmdShadowRepresentation.Click += new System.EventHandler(this.CmdShadowRepresentationOnClick);
        // 
        // toolstripPreviewConfig
        // 
        this.toolstripPreviewConfig.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.toolstripPreviewConfig.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmdResetView,
        this.toolStripSeparator15,
        this.lblViewMode,
        this.cmdViewMode,
        this.toolStripSeparator14,
        this.cmdPreciseControl,
        this.cmdNavigateMode,
        this.cmdSelectMode,
        this.cmdUpdateMode,
        this.cmdAddLightMode,
        this.cmdAddEffectMode,
        this.toolStripSeparator7,
        this.cmdAdjustLightDirection,
        this.cmdCameraLight,
        this.cmdPreviewOptions});
        this.toolstripPreviewConfig.Location = new System.Drawing.Point(0, 601);
        this.toolstripPreviewConfig.Name = "toolstripPreviewConfig";
        this.toolstripPreviewConfig.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
        this.toolstripPreviewConfig.Size = new System.Drawing.Size(1163, 25);
        this.toolstripPreviewConfig.TabIndex = 22;
        this.toolstripPreviewConfig.Text = "toolstripPreviewConfig";
        // 
        // cmdNavigateMode
        // 
        this.cmdNavigateMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdNavigateMode.Image = ((System.Drawing.Image)(resources.GetObject("cmdNavigateMode.Image")));
        this.cmdNavigateMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdNavigateMode.Name = "cmdNavigateMode";
        this.cmdNavigateMode.Size = new System.Drawing.Size(23, 22);
        this.cmdNavigateMode.Text = "Navigation mode";
        this.cmdNavigateMode.Click += new System.EventHandler(this.CmdNavigateModeClick);
        // 
        // cmdSelectMode
        // 
        this.cmdSelectMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdSelectMode.Image = ((System.Drawing.Image)(resources.GetObject("cmdSelectMode.Image")));
        this.cmdSelectMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdSelectMode.Name = "cmdSelectMode";
        this.cmdSelectMode.Size = new System.Drawing.Size(23, 22);
        this.cmdSelectMode.Text = "Select mode";
        this.cmdSelectMode.Click += new System.EventHandler(this.cmdSelectMode_Click);
        // 
        // cmdUpdateMode
        // 
        this.cmdUpdateMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdUpdateMode.Image = ((System.Drawing.Image)(resources.GetObject("cmdUpdateMode.Image")));
        this.cmdUpdateMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdUpdateMode.Name = "cmdUpdateMode";
        this.cmdUpdateMode.Size = new System.Drawing.Size(23, 22);
        this.cmdUpdateMode.Text = "Update mode";
        this.cmdUpdateMode.Click += new System.EventHandler(this.cmdUpdateMode_Click);
        // 
        // cmdAddLightMode
        // 
        this.cmdAddLightMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAddLightMode.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddLightMode.Image")));
        this.cmdAddLightMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAddLightMode.Name = "cmdAddLightMode";
        this.cmdAddLightMode.Size = new System.Drawing.Size(23, 22);
        this.cmdAddLightMode.Text = "Add light mode";
        this.cmdAddLightMode.Click += new System.EventHandler(this.cmdAddLightMode_Click);
        // 
        // cmdAddEffectMode
        // 
        this.cmdAddEffectMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdAddEffectMode.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddEffectMode.Image")));
        this.cmdAddEffectMode.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAddEffectMode.Name = "cmdAddEffectMode";
        this.cmdAddEffectMode.Size = new System.Drawing.Size(23, 22);
        this.cmdAddEffectMode.Text = "Add effect mode";
        this.cmdAddEffectMode.Click += new System.EventHandler(this.cmdAddEffectMode_Click);
        // 
        // Renderer3DControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.toolstripObjectWhat);
        this.Controls.Add(this.previewControl);
        this.Controls.Add(this.toolstripLightDirection);
        this.Controls.Add(this.toolstripPreviewConfig);
        this.Controls.Add(this.toolstripAnimation);
        this.Controls.Add(this.toolstripObjectHow);
        this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.Name = "Renderer3DControl";
        this.Size = new System.Drawing.Size(1163, 632);
        this.toolstripObjectHow.ResumeLayout(false);
        this.toolstripObjectHow.PerformLayout();
        this.toolstripAnimation.ResumeLayout(false);
        this.toolstripAnimation.PerformLayout();
        this.toolstripLightDirection.ResumeLayout(false);
        this.toolstripLightDirection.PerformLayout();
        this.toolstripObjectWhat.ResumeLayout(false);
        this.toolstripObjectWhat.PerformLayout();
        this.toolstripPreviewConfig.ResumeLayout(false);
        this.toolstripPreviewConfig.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.ToolStripButton cmdTextureDistortion;
    private OpenTK.GLControl.GLControl previewControl;
    private System.Windows.Forms.ToolStrip toolstripObjectHow;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
    private System.Windows.Forms.ToolStripSplitButton cmdViewMode;
    private System.Windows.Forms.ToolStripMenuItem freeRotateToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem frontToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem backToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem topToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
    private System.Windows.Forms.ToolStripLabel lblLod;
    private System.Windows.Forms.ToolStripComboBox cmbLod;
    private System.Windows.Forms.ToolStripLabel lblLivery;
    private System.Windows.Forms.ToolStripComboBox cmbLivery;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.Timer tmAnimBw;
    private System.Windows.Forms.Timer tmAnimFw;
    private System.Windows.Forms.Timer tmAnim;
    private System.Windows.Forms.ToolStrip toolstripAnimation;
    private ToolStripTraceBarItem sldAnimation;
    private System.Windows.Forms.ToolStripButton cmdAnimationPlay;
    private System.Windows.Forms.ToolStripButton cmdAnimationBackward;
    private System.Windows.Forms.ToolStripTextBox txtAnimationFrame;
    private System.Windows.Forms.ToolStripButton cmdAnimationForward;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
    private System.Windows.Forms.ToolStripButton cmdWireframe;
    private System.Windows.Forms.ToolStripButton cmdColoured;
    private System.Windows.Forms.ToolStripButton cmdTextured;
    private System.Windows.Forms.ToolStripButton cmdNightTexture;
    private System.Windows.Forms.ToolStripButton cmdNormalInspect;
    private System.Windows.Forms.ToolStripButton cmdInspectTexMap;
    private System.Windows.Forms.ToolStripButton cmdInspectTexMap2;
    private System.Windows.Forms.ToolStripStatusLabel lblViewMode;
    private System.Windows.Forms.ToolStripSplitButton cmdResetView;
    private System.Windows.Forms.ToolStripMenuItem showEntireObjectToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem defaultViewToolStripMenuItem;
    private System.Windows.Forms.ToolStripButton cmdPreciseControl;
    private System.Windows.Forms.ToolStripButton cmdAdjustLightDirection;
    private System.Windows.Forms.ToolStrip toolstripLightDirection;
    private System.Windows.Forms.ToolStripLabel toolStripLabel3;
    private ToolStripTraceBarItem sldLightAzimuth;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripLabel toolStripLabel4;
    private ToolStripTraceBarItem sldLightElevation;
    private System.Windows.Forms.ToolStripButton cmdReloadTextures;
    private System.Windows.Forms.ToolStripButton cmdComplexShader;
    private System.Windows.Forms.ToolStripButton cmdBoneWeightInspect;
    private System.Windows.Forms.ToolStripButton cmdCameraLight;
    private System.Windows.Forms.ToolStripLabel lblTextureLayout;
    private System.Windows.Forms.ToolStripComboBox cmbTextureLayout;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripLabel toolStripLabel6;
    private EvviRex.Utils.ToolStripNumericUpDown numDiffuseLightStrength;
    private System.Windows.Forms.ToolStripLabel toolStripLabel7;
    private EvviRex.Utils.ToolStripNumericUpDown numAmbientLightStrength;
    private System.Windows.Forms.ToolStrip toolstripObjectWhat;
    private System.Windows.Forms.ToolStrip toolstripPreviewConfig;
    private System.Windows.Forms.ToolStripButton cmdShowGrid;
    private System.Windows.Forms.ToolStripButton cmdShowNormals;
    private System.Windows.Forms.ToolStripButton cmdShowAttachedObjects;
    private System.Windows.Forms.ToolStripButton cmdShowParticleEffect;
    private System.Windows.Forms.ToolStripButton cmdShowAttachedModel;
    private System.Windows.Forms.ToolStripButton cmdShowBoundingBox;
    private System.Windows.Forms.ToolStripButton cmdShowCrashBoxes;
    private System.Windows.Forms.ToolStripButton cmdShowShadows;
    private System.Windows.Forms.ToolStripButton cmdShowGround;
    private System.Windows.Forms.ToolStripButton cmdShowBones;
    private System.Windows.Forms.ToolStripButton cmdShowCFGPoints;
    private System.Windows.Forms.ToolStripButton cmdShowSpotLights;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripButton cmdVisibilityConditions;
    private System.Windows.Forms.ToolStripButton cmdPreviewOptions;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton cmdExternalRepresentation;
    private System.Windows.Forms.ToolStripButton cmdInternalRepresentation;
    private System.Windows.Forms.ToolStripButton cmdShadowRepresentation;
    private System.Windows.Forms.ToolStripButton cmdNavigateMode;
    private System.Windows.Forms.ToolStripButton cmdSelectMode;
    private System.Windows.Forms.ToolStripButton cmdUpdateMode;
    private System.Windows.Forms.ToolStripButton cmdAddLightMode;
    private System.Windows.Forms.ToolStripButton cmdAddEffectMode;
}
