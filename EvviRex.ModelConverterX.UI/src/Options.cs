/*
 * Edits the converter's settings in a tabbed dialog. Each of the six tabs has a load method that
 * copies values from static settings wrappers into its controls, and a store method that copies
 * them back. The constructor and the Restore defaults button both go through the same load path.
 * The form keeps no settings of its own between those copies: the controls are the only working
 * copy until OK runs every store method and closes the window. Browse buttons open file or folder
 * dialogs whose result replaces a text box's text. Two Edit buttons pass a text box's text to a
 * separate editor form and take the edited text back when that editor closes with OK.
 */
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.Object.Writer;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// Options form class
    /// </summary>
    public class Options : FormMemory
    {
        #region Fields

        /// <summary>
        /// The components
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        /// <summary>
        /// The num empty animation threshold
        /// </summary>
        private NumericUpDown numEmptyAnimationThreshold;
        /// <summary>
        /// The label42
        /// </summary>
        private Label label42;
        /// <summary>
        /// The num empty animation threshold vector
        /// </summary>
        private NumericUpDown numEmptyAnimationThresholdVector;
        /// <summary>
        /// The label43
        /// </summary>
        private Label label43;
        /// <summary>
        /// The group box19
        /// </summary>
        private GroupBox groupBox19;
        /// <summary>
        /// The chk disable redist check
        /// </summary>
        private CheckBox chkDisableRedistCheck;
        /// <summary>
        /// The group box20
        /// </summary>
        private GroupBox groupBox20;
        /// <summary>
        /// The CHK PNG DDS equivalence
        /// </summary>
        private CheckBox chkPngDdsEquivalence;
        /// <summary>
        /// The group box18
        /// </summary>
        private GroupBox groupBox18;
        /// <summary>
        /// The label40
        /// </summary>
        private Label label40;
        /// <summary>
        /// The CMD aero fly converter
        /// </summary>
        private Button cmdAeroFlyConverter;
        /// <summary>
        /// The TXT aero fly converter
        /// </summary>
        private TextBox txtAeroFlyConverter;
        /// <summary>
        /// The label41
        /// </summary>
        private Label label41;
        /// <summary>
        /// The CMD shp2vec
        /// </summary>
        private Button cmdShp2Vec;
        /// <summary>
        /// The TXT shp2vec
        /// </summary>
        private TextBox txtShp2Vec;
        /// <summary>
        /// The group box17
        /// </summary>
        private GroupBox groupBox17;
        /// <summary>
        /// The group box16
        /// </summary>
        private GroupBox groupBox16;
        /// <summary>
        /// The label38
        /// </summary>
        private Label label38;
        /// <summary>
        /// The CMD MSFS24 package tool
        /// </summary>
        private Button cmdMsfs24PackageTool;
        /// <summary>
        /// The TXT MSFS24 package tool
        /// </summary>
        private TextBox txtMsfs24PackageTool;
        /// <summary>
        /// The label39
        /// </summary>
        private Label label39;
        /// <summary>
        /// The CMD MSFS20 package tool
        /// </summary>
        private Button cmdMsfs20PackageTool;
        /// <summary>
        /// The TXT MSFS20 package tool
        /// </summary>
        private TextBox txtMsfs20PackageTool;
        /// <summary>
        /// The group box15
        /// </summary>
        private GroupBox groupBox15;
        /// <summary>
        /// The label33
        /// </summary>
        private Label label33;
        /// <summary>
        /// The CMD P3DV44 BGL comp
        /// </summary>
        private Button cmdP3dv44BglComp;
        /// <summary>
        /// The TXT P3DV44 BGL comp
        /// </summary>
        private TextBox txtP3dv44BglComp;
        /// <summary>
        /// The label34
        /// </summary>
        private Label label34;
        /// <summary>
        /// The CMD P3DV4 BGL comp
        /// </summary>
        private Button cmdP3dv4BglComp;
        /// <summary>
        /// The TXT P3DV4 BGL comp
        /// </summary>
        private TextBox txtP3dv4BglComp;
        /// <summary>
        /// The label35
        /// </summary>
        private Label label35;
        /// <summary>
        /// The CMD P3DV2 BGL comp
        /// </summary>
        private Button cmdP3dv2BglComp;
        /// <summary>
        /// The TXT P3DV2 BGL comp
        /// </summary>
        private TextBox txtP3dv2BglComp;
        /// <summary>
        /// The label36
        /// </summary>
        private Label label36;
        /// <summary>
        /// The CMD FSX BGL comp
        /// </summary>
        private Button cmdFsxBglComp;
        /// <summary>
        /// The TXT FSX BGL comp
        /// </summary>
        private TextBox txtFsxBglComp;
        /// <summary>
        /// The label37
        /// </summary>
        private Label label37;
        /// <summary>
        /// The CMD FS2004 BGL comp
        /// </summary>
        private Button cmdFs2004BglComp;
        /// <summary>
        /// The TXT FS2004 BGL comp
        /// </summary>
        private TextBox txtFs2004BglComp;
        /// <summary>
        /// The group box14
        /// </summary>
        private GroupBox groupBox14;
        /// <summary>
        /// The label32
        /// </summary>
        private Label label32;
        /// <summary>
        /// The CMD P3DV44 x to MDL
        /// </summary>
        private Button cmdP3dv44XtoMdl;
        /// <summary>
        /// The TXT P3DV44 x to MDL
        /// </summary>
        private TextBox txtP3dv44XtoMdl;
        /// <summary>
        /// The label30
        /// </summary>
        private Label label30;
        /// <summary>
        /// The CMD P3DV4 x to MDL
        /// </summary>
        private Button cmdP3dv4XtoMdl;
        /// <summary>
        /// The TXT P3DV4 x to MDL
        /// </summary>
        private TextBox txtP3dv4XtoMdl;
        /// <summary>
        /// The label31
        /// </summary>
        private Label label31;
        /// <summary>
        /// The CMD P3DV2 x to MDL
        /// </summary>
        private Button cmdP3dv2XtoMdl;
        /// <summary>
        /// The TXT P3DV2 x to MDL
        /// </summary>
        private TextBox txtP3dv2XtoMdl;
        /// <summary>
        /// The label28
        /// </summary>
        private Label label28;
        /// <summary>
        /// The CMD FSX x to MDL
        /// </summary>
        private Button cmdFsxXtoMdl;
        /// <summary>
        /// The TXT FSX x to MDL
        /// </summary>
        private TextBox txtFsxXtoMdl;
        /// <summary>
        /// The label29
        /// </summary>
        private Label label29;
        /// <summary>
        /// The CMD FS2004 make MDL
        /// </summary>
        private Button cmdFs2004MakeMdl;
        /// <summary>
        /// The TXT FS2004 make MDL
        /// </summary>
        private TextBox txtFs2004MakeMdl;
        /// <summary>
        /// The group box13
        /// </summary>
        private GroupBox groupBox13;
        /// <summary>
        /// The num alpha threshold
        /// </summary>
        private NumericUpDown numAlphaThreshold;
        /// <summary>
        /// The label27
        /// </summary>
        private Label label27;
        /// <summary>
        /// The CHK Black white DXT1
        /// </summary>
        private CheckBox chkBlackWhiteDxt1;
        /// <summary>
        /// The CHK include white alpha
        /// </summary>
        private CheckBox chkIncludeWhiteAlpha;
        /// <summary>
        /// The CMB texture writer origin
        /// </summary>
        private ComboBox cmbTextureWriterOrigin;
        /// <summary>
        /// The group box12
        /// </summary>
        private GroupBox groupBox12;
        /// <summary>
        /// The label25
        /// </summary>
        private Label label25;
        /// <summary>
        /// The label26
        /// </summary>
        private Label label26;
        /// <summary>
        /// The CMB default format
        /// </summary>
        private ComboBox cmbDefaultFormat;
        /// <summary>
        /// The chk compress
        /// </summary>
        private CheckBox chkCompress;
        /// <summary>
        /// The chk add mip map
        /// </summary>
        private CheckBox chkAddMipMap;
        /// <summary>
        /// The label24
        /// </summary>
        private Label label24;
        /// <summary>
        /// The TXT search path
        /// </summary>
        private TextBox txtSearchPath;
        /// <summary>
        /// The CMD search path
        /// </summary>
        private Button cmdSearchPath;
        /// <summary>
        /// The CMB texture reader origin
        /// </summary>
        private ComboBox cmbTextureReaderOrigin;
        /// <summary>
        /// The label23
        /// </summary>
        private Label label23;
        /// <summary>
        /// The CHK debug output
        /// </summary>
        private CheckBox chkDebugOutput;
        /// <summary>
        /// The CHK BMP DDS equivalence
        /// </summary>
        private CheckBox chkBmpDdsEquivalence;
        /// <summary>
        /// The group box11
        /// </summary>
        private GroupBox groupBox11;
        /// <summary>
        /// The group box10
        /// </summary>
        private GroupBox groupBox10;
        /// <summary>
        /// The CHK remove dublicate extensions
        /// </summary>
        private CheckBox chkRemoveDoplicateExtensions;
        /// <summary>
        /// The group box9
        /// </summary>
        private GroupBox groupBox9;
        /// <summary>
        /// The CHK emissive texture white color
        /// </summary>
        private CheckBox chkEmissiveTextureWhiteColor;
        /// <summary>
        /// The TXT bump suffix
        /// </summary>
        private TextBox txtBumpSuffix;
        /// <summary>
        /// The label13
        /// </summary>
        private Label label13;
        /// <summary>
        /// The TXT emissive texture
        /// </summary>
        private TextBox txtEmissiveTexture;
        /// <summary>
        /// The label14
        /// </summary>
        private Label label14;
        /// <summary>
        /// The TXT fresnel suffix
        /// </summary>
        private TextBox txtFresnelSuffix;
        /// <summary>
        /// The label15
        /// </summary>
        private Label label15;
        /// <summary>
        /// The TXT metallic suffix
        /// </summary>
        private TextBox txtMetallicSuffix;
        /// <summary>
        /// The label16
        /// </summary>
        private Label label16;
        /// <summary>
        /// The TXT specular suffix
        /// </summary>
        private TextBox txtSpecularSuffix;
        /// <summary>
        /// The label17
        /// </summary>
        private Label label17;
        /// <summary>
        /// The TXT hard winter suffix
        /// </summary>
        private TextBox txtHardWinterSuffix;
        /// <summary>
        /// The label18
        /// </summary>
        private Label label18;
        /// <summary>
        /// The TXT winter suffix
        /// </summary>
        private TextBox txtWinterSuffix;
        /// <summary>
        /// The label19
        /// </summary>
        private Label label19;
        /// <summary>
        /// The TXT fall suffix
        /// </summary>
        private TextBox txtFallSuffix;
        /// <summary>
        /// The label20
        /// </summary>
        private Label label20;
        /// <summary>
        /// The TXT summer suffix
        /// </summary>
        private TextBox txtSummerSuffix;
        /// <summary>
        /// The label21
        /// </summary>
        private Label label21;
        /// <summary>
        /// The TXT spring suffix
        /// </summary>
        private TextBox txtSpringSuffix;
        /// <summary>
        /// The label22
        /// </summary>
        private Label label22;
        /// <summary>
        /// The group box8
        /// </summary>
        private GroupBox groupBox8;
        /// <summary>
        /// The label12
        /// </summary>
        private Label label12;
        /// <summary>
        /// The TXT detail suffix
        /// </summary>
        private TextBox txtDetailSuffix;
        /// <summary>
        /// The group box7
        /// </summary>
        private GroupBox groupBox7;
        /// <summary>
        /// The CHK display material name
        /// </summary>
        private CheckBox chkDisplayMaterialName;
        /// <summary>
        /// The label11
        /// </summary>
        private Label label11;
        /// <summary>
        /// The TXT season
        /// </summary>
        private TextBox txtSeason;
        /// <summary>
        /// The CMD season
        /// </summary>
        private Button cmdSeason;
        /// <summary>
        /// The tab object
        /// </summary>
        private TabPage tabObject;
        /// <summary>
        /// The label10
        /// </summary>
        private Label label10;
        /// <summary>
        /// The CMB image complexity
        /// </summary>
        private ComboBox cmbImageComplexity;
        /// <summary>
        /// The group box6
        /// </summary>
        private GroupBox groupBox6;
        /// <summary>
        /// The num default lod
        /// </summary>
        private NumericUpDown numDefaultLod;
        /// <summary>
        /// The label7
        /// </summary>
        private Label label7;
        /// <summary>
        /// The num lod FOV
        /// </summary>
        private NumericUpDown numLodFov;
        /// <summary>
        /// The label8
        /// </summary>
        private Label label8;
        /// <summary>
        /// The label9
        /// </summary>
        private Label label9;
        /// <summary>
        /// The CMB resolution
        /// </summary>
        private ComboBox cmbResolution;
        /// <summary>
        /// The num smooth split dot threshold
        /// </summary>
        private NumericUpDown numSmoothSplitDotThreshold;
        /// <summary>
        /// The label6
        /// </summary>
        private Label label6;
        /// <summary>
        /// The num smooth angle threshold
        /// </summary>
        private NumericUpDown numSmoothAngleThreshold;
        /// <summary>
        /// The label5
        /// </summary>
        private Label label5;
        /// <summary>
        /// The group box5
        /// </summary>
        private GroupBox groupBox5;
        /// <summary>
        /// The CHK disable optimize
        /// </summary>
        private CheckBox chkDisableOptimize;
        /// <summary>
        /// The label4
        /// </summary>
        private Label label4;
        /// <summary>
        /// The num small triangle limit
        /// </summary>
        private NumericUpDown numSmallTriangleLimit;
        /// <summary>
        /// The CHK remove mirror
        /// </summary>
        private CheckBox chkRemoveMirror;
        /// <summary>
        /// The CHK preserve names
        /// </summary>
        private CheckBox chkPreserveNames;
        /// <summary>
        /// The group box4
        /// </summary>
        private GroupBox groupBox4;
        /// <summary>
        /// The CHK model part
        /// </summary>
        private CheckBox chkModelPart;
        /// <summary>
        /// The group box3
        /// </summary>
        private GroupBox groupBox3;
        /// <summary>
        /// The CMD make MDL parts XML
        /// </summary>
        private Button cmdMakeMdlPartsXml;
        /// <summary>
        /// The TXT make MDL parts XML
        /// </summary>
        private TextBox txtMakeMdlPartsXml;
        /// <summary>
        /// The label2
        /// </summary>
        private Label label2;
        /// <summary>
        /// The label3
        /// </summary>
        private Label label3;
        /// <summary>
        /// The CMD model definition XML
        /// </summary>
        private Button cmdModelDefXml;
        /// <summary>
        /// The TXT model definition XML
        /// </summary>
        private TextBox txtModelDefXml;
        /// <summary>
        /// The group box2
        /// </summary>
        private GroupBox groupBox2;
        /// <summary>
        /// The CHK update check
        /// </summary>
        private CheckBox chkUpdateCheck;
        /// <summary>
        /// The CHK update only stable
        /// </summary>
        private CheckBox chkUpdateOnlyStable;
        /// <summary>
        /// The group box1
        /// </summary>
        private GroupBox groupBox1;
        /// <summary>
        /// The CHK undo enabled
        /// </summary>
        private CheckBox chkUndoEnabled;
        /// <summary>
        /// The label1
        /// </summary>
        private Label label1;
        /// <summary>
        /// The num undo memory
        /// </summary>
        private NumericUpDown numUndoMemory;
        /// <summary>
        /// The tab application
        /// </summary>
        private TabPage tabApplication;
        /// <summary>
        /// The CMD FS2004
        /// </summary>
        private Button cmdFs2004;
        /// <summary>
        /// The CMD FSX
        /// </summary>
        private Button cmdFsx;
        /// <summary>
        /// The CMD P3d1
        /// </summary>
        private Button cmdP3d1;
        /// <summary>
        /// The CMD P3d4
        /// </summary>
        private Button cmdP3d4;
        /// <summary>
        /// The CMD P3d3
        /// </summary>
        private Button cmdP3d3;
        /// <summary>
        /// The CMD P3d2
        /// </summary>
        private Button cmdP3d2;
        /// <summary>
        /// The CMD MSFS20
        /// </summary>
        private Button cmdMsfs20;
        /// <summary>
        /// The CMD P3d6
        /// </summary>
        private Button cmdP3d6;
        /// <summary>
        /// The CMD P3d5
        /// </summary>
        private Button cmdP3d5;
        /// <summary>
        /// The CMD MSFS24
        /// </summary>
        private Button cmdMsfs24;
        /// <summary>
        /// The TXT FS2004
        /// </summary>
        private TextBox txtFs2004;
        /// <summary>
        /// The TXT FSX
        /// </summary>
        private TextBox txtFsx;
        /// <summary>
        /// The TXT P3d2
        /// </summary>
        private TextBox txtP3d2;
        /// <summary>
        /// The TXT P3d1
        /// </summary>
        private TextBox txtP3d1;
        /// <summary>
        /// The TXT P3d4
        /// </summary>
        private TextBox txtP3d4;
        /// <summary>
        /// The TXT P3d3
        /// </summary>
        private TextBox txtP3d3;
        /// <summary>
        /// The TXT P3d6
        /// </summary>
        private TextBox txtP3d6;
        /// <summary>
        /// The TXT P3d5
        /// </summary>
        private TextBox txtP3d5;
        /// <summary>
        /// The TXT MSFS24
        /// </summary>
        private TextBox txtMsfs24;
        /// <summary>
        /// The TXT MSFS20
        /// </summary>
        private TextBox txtMsfs20;
        /// <summary>
        /// The opt MSFS20
        /// </summary>
        private RadioButton optMsfs20;
        /// <summary>
        /// The opt MSFS24
        /// </summary>
        private RadioButton optMsfs24;
        /// <summary>
        /// The opt P3d2
        /// </summary>
        private RadioButton optP3d2;
        /// <summary>
        /// The opt P3d4
        /// </summary>
        private RadioButton optP3d4;
        /// <summary>
        /// The opt P3d3
        /// </summary>
        private RadioButton optP3d3;
        /// <summary>
        /// The opt P3d6
        /// </summary>
        private RadioButton optP3d6;
        /// <summary>
        /// The opt P3d5
        /// </summary>
        private RadioButton optP3d5;
        /// <summary>
        /// The opt FSX
        /// </summary>
        private RadioButton optFsx;
        /// <summary>
        /// The opt P3d1
        /// </summary>
        private RadioButton optP3d1;
        /// <summary>
        /// The opt FS2004
        /// </summary>
        private RadioButton optFs2004;
        /// <summary>
        /// The tab textures
        /// </summary>
        private TabPage tabTextures;
        /// <summary>
        /// The tab simulators
        /// </summary>
        private TabPage tabSimulators;
        /// <summary>
        /// The tab options
        /// </summary>
        private TabControl tabOptions;
        /// <summary>
        /// The tab SDK
        /// </summary>
        private TabPage tabSdk;
        /// <summary>
        /// The tab processing
        /// </summary>
        private TabPage tabProcessing;
        /// <summary>
        /// The tool strip1
        /// </summary>
        private ToolStrip toolStrip1;
        /// <summary>
        /// The TLSTI restore default
        /// </summary>
        private ToolStripButton tlstiRestoreDefault;
        /// <summary>
        /// The TLSTI cancel
        /// </summary>
        private ToolStripButton tlstiCancel;
        /// <summary>
        /// The TLSTI ok
        /// </summary>
        private ToolStripButton tlstiOk;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        public Options()
        {
            // Builds every control first; the later steps read tabOptions and the combo boxes,
            // which are null until the designer code has run.
            InitializeComponent();

            // Runs before the settings are loaded, so the scroll sizes come from the designer
            // layout and not from any text later put into the controls.
            SetTabPageAutoScroll();

            // The combo boxes are filled before InitSettings because setting SelectedItem on a
            // combo with no data source selects nothing and the stored value would be lost from
            // view.
            InitComboBoxes();

            // Loads the current stored values into the controls; the same method is reused after a
            // restore of defaults.
            InitSettings();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sets the tab page automatic scroll.
        /// </summary>
        private void SetTabPageAutoScroll()
        {
            // Each page keeps its designed size as a scroll minimum, so when the form is shrunk
            // (the minimum height is 300) the page scrolls instead of clipping the group boxes.
            foreach (TabPage tabPage in tabOptions.TabPages)
            {
                // Turns on scroll bars for the page; they appear once the page is smaller than the
                // minimum size set next. The form's client area is 586 by 759 with a 25-pixel tool
                // strip docked at the bottom, which leaves the tab control 734 high and each page
                // 706 high by design. Shrinking the form towards its 300 outer height therefore
                // leaves most of that 706 reachable only by scrolling.
                tabPage.AutoScroll = true;
                // DisplayRectangle is read once at construction; controls added later outside this
                // area would not be reachable by scrolling.
                tabPage.AutoScrollMinSize = new Size(tabPage.DisplayRectangle.Width, tabPage.DisplayRectangle.Height);
            }
        }
        /// <summary>
        /// Initializes the combo boxes.
        /// </summary>
        private void InitComboBoxes()
        {
            // Each combo lists every value of its enum, so SelectedItem holds a boxed enum value
            // that the Store methods cast straight back to the same enum type.
            this.cmbImageComplexity.DataSource = Enum.GetValues(typeof(ImageComplexity));
            // The resolution enum is nested inside ScreenResolution, hence the full name. Binding
            // a non-empty array moves a combo to its first entry, so until InitSettings runs each
            // combo shows the first value of its enum.
            this.cmbResolution.DataSource = Enum.GetValues(typeof(EvviRex.Object.DataModel.ScreenResolution.ScreenResolutionValues));
            // Reader and writer origin get separate arrays from separate GetValues calls, so
            // moving one selection does not move the other through a shared binding.
            this.cmbTextureReaderOrigin.DataSource = Enum.GetValues(typeof(Interfaces.Interfaces.TextureOrigin));
            // The writer combo lists the same TextureOrigin values as the reader combo above it.
            // Its selection feeds TextureOriginWrite, while the reader combo's selection feeds
            // TextureOriginRead.
            this.cmbTextureWriterOrigin.DataSource = Enum.GetValues(typeof(Interfaces.Interfaces.TextureOrigin));
            // The default format combo carries TextureFormatWrite values. InitTextures selects the
            // stored DefaultType among them, and StoreTextures writes the selection back to that
            // same property.
            this.cmbDefaultFormat.DataSource = Enum.GetValues(typeof(Interfaces.Interfaces.TextureFormatWrite));            
        }
        /// <summary>
        /// Initializes the settings.
        /// </summary>
        private void InitSettings()
        {
            // Fills the tabs from the settings wrappers; the order does not matter because each
            // step writes only its own controls.
            InitApplication();
            // Every value the Object tab shows comes from ObjectModel3DSettingsWrapper, so
            // resetting that one wrapper changes all of them.
            InitObject();
            // The Processing tab reads from three stores: ObjectModel3DSettingsWrapper,
            // ObjectProcessorSettingsWrapper and TextureSettingsWrapper.
            InitProcessing();
            // The Textures tab reads from the same three wrappers as the Processing tab, so a
            // single store can back controls on both tabs.
            InitTextures();
            // Besides copying the ten path boxes, this step picks one radio button through
            // SetPreferredVersion.
            InitSimulators();
            // Fills the SDK tab's sixteen path boxes exactly as stored; nothing checks that those
            // files exist.
            InitSdk();
        }
        /// <summary>
        /// Stores the settings.
        /// </summary>
        private void StoreSettings()
        {
            // Writes every tab back to its settings store; this runs only from OK, so Cancel and
            // closing the window leave the stored settings untouched.
            StoreApplication();
            // Writes to three stores, not only the UI settings: ModelConverterXUISettings,
            // ObjectModel3DSettingsWrapper and UtilsSettingsWrapper.
            StoreObject();
            StoreProcessing();
            StoreTextures();
            // The simulator tab's store method is named StoreSimulation rather than
            // StoreSimulators, but it is the counterpart of InitSimulators.
            StoreSimulation();
            // Splits its writes. The two XML paths go to FsUtilsSettingsWrapper, and the compiler
            // and tool paths go to ObjectWriterSettingsWrapper.
            StoreSdk();
        }
        /// <summary>
        /// Initializes the application.
        /// </summary>
        private void InitApplication()
        {
            // One-to-one copy: the box is checked exactly when EnableUndo is true. The label next
            // to the undo memory control reads MB, so a value of 512 means 512 MB.
            chkUndoEnabled.Checked = ModelConverterXUISettings.Default.EnableUndo;
            // NumericUpDown throws when Value is set outside Minimum..Maximum, so a stored undo
            // memory above 32768 or below 0 makes the constructor fail.
            numUndoMemory.Value = Convert.ToDecimal(ModelConverterXUISettings.Default.MaximumUndoMemory);
            // Unlike the stable-only box beside it, this box is not inverted: checked means
            // CheckForUpdateAtStartUp is true.
            chkUpdateCheck.Checked = ModelConverterXUISettings.Default.CheckForUpdateAtStartUp;
            // The check box shows the inverse of the stored flag: checked means unstable updates
            // are not wanted.
            chkUpdateOnlyStable.Checked = !ModelConverterXUISettings.Default.CheckForUpdateUnstable;
            // This check box sits on the Application tab but is backed by the object model
            // settings, not by the UI settings.
            chkDisplayMaterialName.Checked = ObjectModel3DSettingsWrapper.UseMaterialName;
            // Checked means the redistributable check is disabled, a direct copy of the stored
            // flag. The flag lives in UtilsSettingsWrapper, which Restore defaults resets as well.
            chkDisableRedistCheck.Checked = UtilsSettingsWrapper.DisableRedistributableCheck;
        }
        /// <summary>
        /// Stores the application.
        /// </summary>
        private void StoreApplication()
        {
            // Mirrors InitApplication line for line. A new setting needs both a load line there
            // and a store line here, or it will not survive a round trip through the form.
            ModelConverterXUISettings.Default.EnableUndo = chkUndoEnabled.Checked;
            // Convert.ToInt32 rounds the decimal, but the control has no decimal places, so the
            // value is already whole.
            ModelConverterXUISettings.Default.MaximumUndoMemory = Convert.ToInt32(numUndoMemory.Value);
            // Worked example with the next line: if both update boxes are checked,
            // CheckForUpdateAtStartUp becomes true and CheckForUpdateUnstable becomes false.
            ModelConverterXUISettings.Default.CheckForUpdateAtStartUp = chkUpdateCheck.Checked;
            // Stored inverted again so a load followed by a store gives back the same flag.
            ModelConverterXUISettings.Default.CheckForUpdateUnstable = !chkUpdateOnlyStable.Checked;
            // Goes back through the object model wrapper even though the box sits on the
            // Application tab. Restore defaults therefore changes it through
            // ObjectModel3DSettingsWrapper.Reset.
            ObjectModel3DSettingsWrapper.UseMaterialName = chkDisplayMaterialName.Checked;
            // Unlike the stable-updates flag, this one is stored uninverted: checked writes true.
            UtilsSettingsWrapper.DisableRedistributableCheck = chkDisableRedistCheck.Checked;
        }
        /// <summary>
        /// Initializes the object.
        /// </summary>
        private void InitObject()
        {
            // The control range is 1 to 2000; a stored default LOD outside it throws here.
            numDefaultLod.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.DefaultLod);
            // If the stored value is not one of the listed enum values the combo shows no
            // selection, and StoreObject then keeps the old setting.
            this.cmbImageComplexity.SelectedItem = ObjectModel3DSettingsWrapper.DefaultImageComplexity;
            // The designer makes the season box read-only. Apart from this load and Restore
            // defaults, it changes only through the Edit button and SeasonsEditorForm.
            txtSeason.Text = ObjectModel3DSettingsWrapper.DefaultSeason;
        }
        /// <summary>
        /// Stores the object.
        /// </summary>
        private void StoreObject()
        {
            // The LOD control steps by 10 between 1 and 2000. From 1 the up arrow gives 11, 21 and
            // so on, and from 1995 it stops at 2000. Convert.ToInt32 then turns the whole-number
            // decimal into the stored int.
            ObjectModel3DSettingsWrapper.DefaultLod = Convert.ToInt32(numDefaultLod.Value);
            // Whatever string the season editor last returned is stored unchanged; nothing here
            // parses or checks it.
            ObjectModel3DSettingsWrapper.DefaultSeason = txtSeason.Text;
            // SelectedItem is null when nothing is selected, and casting null to a value-type enum
            // would throw, so the old setting is kept in that case.
            if (this.cmbImageComplexity.SelectedItem != null)
            {
                // Unboxes the selected item, which is one of the boxed ImageComplexity values
                // bound in InitComboBoxes.
                ObjectModel3DSettingsWrapper.DefaultImageComplexity = (ImageComplexity)this.cmbImageComplexity.SelectedItem;
            }
        }
        /// <summary>
        /// Initializes the processing.
        /// </summary>
        private void InitProcessing()
        {
            // The four scenegraph boxes copy ObjectModel3DSettingsWrapper flags one to one, and
            // none is inverted.
            chkModelPart.Checked = ObjectModel3DSettingsWrapper.CollapseModelParts;
            chkPreserveNames.Checked = ObjectModel3DSettingsWrapper.PreserveNodeNames;
            chkRemoveMirror.Checked = ObjectModel3DSettingsWrapper.RemoveMirrorTransform;
            // Checked here means optimization is off, because the stored flag is DisableOptimize
            // itself.
            chkDisableOptimize.Checked = ObjectModel3DSettingsWrapper.DisableOptimize;
            // The control allows 0 to 100 with 12 decimal places; a stored value outside that
            // range throws, and decimal keeps only those places of the double.
            numSmallTriangleLimit.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.SmallTriangleThreshold);
            // Both empty animation controls use the default range 0 to 100 with 6 decimals, so a
            // stored threshold finer than 0.000001 shows as 0 and is saved back as 0 on OK.
            numEmptyAnimationThreshold.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.EmptyAnimationThreshold);
            // Convert.ToDecimal throws OverflowException for NaN, infinity or a double beyond
            // decimal's range. A stored value like that stops the form from opening, as it would
            // at every numeric load in this method.
            numEmptyAnimationThresholdVector.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.EmptyAnimationThresholdVector);
            // The angle control allows 0 to 360 whole degrees; a fractional stored angle is
            // rounded for display and saved back rounded.
            numSmoothAngleThreshold.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.SmoothShadingThresholdAngle);
            // This control allows 0 to 1 in steps of 0.01 with 3 decimal places, which fits a dot
            // product threshold; a negative stored value throws.
            numSmoothSplitDotThreshold.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.SplitSmoothPolygonsThreshold);
            // The field of view control allows 1 to 2000 in steps of 10.
            numLodFov.Value = Convert.ToDecimal(ObjectModel3DSettingsWrapper.LodFov);
            // Like the other combos, an unmatched stored resolution leaves the selection empty and
            // StoreProcessing then keeps the old value.
            this.cmbResolution.SelectedItem = ObjectModel3DSettingsWrapper.LodResolution;
            // This tab's only value from ObjectProcessorSettingsWrapper; StoreProcessing writes it
            // back to the same wrapper.
            chkEmissiveTextureWhiteColor.Checked = ObjectProcessorSettingsWrapper.EmissiveTextureWhiteColor;
            // The alpha threshold control allows 0 to 255 whole values.
            numAlphaThreshold.Value = Convert.ToDecimal(TextureSettingsWrapper.AlphaDetectionThreshold);
        }
        /// <summary>
        /// Stores the processing.
        /// </summary>
        private void StoreProcessing()
        {
            // Reverses InitProcessing field for field; the check boxes need no conversion.
            ObjectModel3DSettingsWrapper.CollapseModelParts = chkModelPart.Checked;
            ObjectModel3DSettingsWrapper.PreserveNodeNames = chkPreserveNames.Checked;
            ObjectModel3DSettingsWrapper.RemoveMirrorTransform = chkRemoveMirror.Checked;
            ObjectModel3DSettingsWrapper.DisableOptimize = chkDisableOptimize.Checked;
            // Every numeric setting is written back as a double, even those whose control allows
            // only whole numbers.
            ObjectModel3DSettingsWrapper.SmallTriangleThreshold = Convert.ToDouble(numSmallTriangleLimit.Value);
            ObjectModel3DSettingsWrapper.EmptyAnimationThreshold = Convert.ToDouble(numEmptyAnimationThreshold.Value);
            ObjectModel3DSettingsWrapper.EmptyAnimationThresholdVector = Convert.ToDouble(numEmptyAnimationThresholdVector.Value);
            // Whatever the control holds lies in its 0 to 360 range, so the stored angle always
            // falls within that range.
            ObjectModel3DSettingsWrapper.SmoothShadingThresholdAngle = Convert.ToDouble(numSmoothAngleThreshold.Value);
            // The dot threshold written here is always between 0 and 1, the control's range,
            // however it was set.
            ObjectModel3DSettingsWrapper.SplitSmoothPolygonsThreshold = Convert.ToDouble(numSmoothSplitDotThreshold.Value);
            // LodFov is written as a double, although the control only accepts values from 1 to
            // 2000.
            ObjectModel3DSettingsWrapper.LodFov = Convert.ToDouble(numLodFov.Value);
            // Null when nothing is selected; the cast would throw, so the stored resolution is
            // left as it was.
            if (this.cmbResolution.SelectedItem != null)
            {
                // Unboxes the bound ScreenResolutionValues item that InitProcessing selected by
                // matching the stored LodResolution.
                ObjectModel3DSettingsWrapper.LodResolution = (ScreenResolution.ScreenResolutionValues)this.cmbResolution.SelectedItem;
            }
            // Returns the emissive flag to ObjectProcessorSettingsWrapper, the wrapper
            // InitProcessing read it from.
            ObjectProcessorSettingsWrapper.EmissiveTextureWhiteColor = chkEmissiveTextureWhiteColor.Checked;
            // The stored alpha threshold is an int; the control has no decimal places, so the
            // rounding does nothing.
            TextureSettingsWrapper.AlphaDetectionThreshold = Convert.ToInt32(numAlphaThreshold.Value);
        }
        /// <summary>
        /// Initializes the textures.
        /// </summary>
        private void InitTextures()
        {
            // Each suffix box is free text. An empty or repeated suffix is shown and stored just
            // as typed; nothing in this form checks it.
            txtSpringSuffix.Text = ObjectModel3DSettingsWrapper.SpringTextureSuffix;
            txtSummerSuffix.Text = ObjectModel3DSettingsWrapper.SummerTextureSuffix;
            // The "fall" controls map to the Autumn setting name.
            txtFallSuffix.Text = ObjectModel3DSettingsWrapper.AutumnTextureSuffix;
            txtWinterSuffix.Text = ObjectModel3DSettingsWrapper.WinterTextureSuffix;
            txtHardWinterSuffix.Text = ObjectModel3DSettingsWrapper.HardWinterTextureSuffix;
            // Bump, detail and the suffixes below come from ObjectProcessorSettingsWrapper. The
            // five season suffixes above belong to ObjectModel3DSettingsWrapper.
            txtBumpSuffix.Text = ObjectProcessorSettingsWrapper.BumpTextureSuffix;
            txtDetailSuffix.Text = ObjectProcessorSettingsWrapper.DetailTextureSuffix;
            // The "emissive" text box is backed by the night texture suffix setting.
            txtEmissiveTexture.Text = ObjectProcessorSettingsWrapper.NightTextureSuffix;
            txtFresnelSuffix.Text = ObjectProcessorSettingsWrapper.FresnelTextureSuffix;
            txtMetallicSuffix.Text = ObjectProcessorSettingsWrapper.MetallicTextureSuffix;
            txtSpecularSuffix.Text = ObjectProcessorSettingsWrapper.SpecularTextureSuffix;
            // One-to-one copy of the texture converter flag; checked means
            // TextureConverterRemoveDuplicateExtensions is true.
            chkRemoveDoplicateExtensions.Checked = ObjectProcessorSettingsWrapper.TextureConverterRemoveDuplicateExtensions;
            // BMP and PNG equivalence are two separate flags with separate boxes, so both can be
            // on at the same time.
            chkBmpDdsEquivalence.Checked = TextureSettingsWrapper.BMPDDSEquivalence;
            chkPngDdsEquivalence.Checked = TextureSettingsWrapper.PNGDDSEquivalence;
            // Sits in the texture reader group and copies the TextureSearchDebugOutput flag
            // directly.
            chkDebugOutput.Checked = TextureSettingsWrapper.TextureSearchDebugOutput;
            // Selects the bound TextureOrigin item equal to the stored read origin. Boxed enum
            // items compare by value, so the match does not depend on which boxed instance is
            // stored.
            this.cmbTextureReaderOrigin.SelectedItem = TextureSettingsWrapper.TextureOriginRead;
            // This text box is editable directly as well as through the search path editor;
            // whatever text is in it on OK is stored unchanged.
            txtSearchPath.Text = TextureSettingsWrapper.TextureSearchPath;
            // The four writer check boxes from here on map straight onto TextureSettingsWrapper
            // flags, and none is inverted.
            chkAddMipMap.Checked = TextureSettingsWrapper.AddMipMap;
            chkCompress.Checked = TextureSettingsWrapper.CompressTexture;
            chkIncludeWhiteAlpha.Checked = TextureSettingsWrapper.IncludeWhiteAlpha;
            chkBlackWhiteDxt1.Checked = TextureSettingsWrapper.BlackWhiteAlphaAsDxt1;
            // Chosen independently of the reader origin above; the two combos can show different
            // origins.
            this.cmbTextureWriterOrigin.SelectedItem = TextureSettingsWrapper.TextureOriginWrite;
            this.cmbDefaultFormat.SelectedItem = TextureSettingsWrapper.DefaultType;
        }
        /// <summary>
        /// Stores the textures.
        /// </summary>
        private void StoreTextures()
        {
            // Reverses InitTextures line for line. Text goes back without trimming, so leading or
            // trailing spaces in a suffix are stored too.
            ObjectModel3DSettingsWrapper.SpringTextureSuffix = txtSpringSuffix.Text;
            ObjectModel3DSettingsWrapper.SummerTextureSuffix = txtSummerSuffix.Text;
            ObjectModel3DSettingsWrapper.AutumnTextureSuffix = txtFallSuffix.Text;
            ObjectModel3DSettingsWrapper.WinterTextureSuffix = txtWinterSuffix.Text;
            ObjectModel3DSettingsWrapper.HardWinterTextureSuffix = txtHardWinterSuffix.Text;
            ObjectProcessorSettingsWrapper.BumpTextureSuffix = txtBumpSuffix.Text;
            ObjectProcessorSettingsWrapper.DetailTextureSuffix = txtDetailSuffix.Text;
            ObjectProcessorSettingsWrapper.NightTextureSuffix = txtEmissiveTexture.Text;
            ObjectProcessorSettingsWrapper.FresnelTextureSuffix = txtFresnelSuffix.Text;
            ObjectProcessorSettingsWrapper.MetallicTextureSuffix = txtMetallicSuffix.Text;
            ObjectProcessorSettingsWrapper.SpecularTextureSuffix = txtSpecularSuffix.Text;
            // Stores the duplicate-extension flag back into ObjectProcessorSettingsWrapper, where
            // InitTextures read it.
            ObjectProcessorSettingsWrapper.TextureConverterRemoveDuplicateExtensions = chkRemoveDoplicateExtensions.Checked;
            TextureSettingsWrapper.BMPDDSEquivalence = chkBmpDdsEquivalence.Checked;
            TextureSettingsWrapper.PNGDDSEquivalence = chkPngDdsEquivalence.Checked;
            TextureSettingsWrapper.TextureSearchDebugOutput = chkDebugOutput.Checked;

            // Null when nothing is selected; casting null to the enum would throw.
            if (this.cmbTextureReaderOrigin.SelectedItem != null)
            {
                // Unboxes the TextureOrigin item chosen in the reader combo.
                TextureSettingsWrapper.TextureOriginRead = (Interfaces.Interfaces.TextureOrigin)this.cmbTextureReaderOrigin.SelectedItem;
            }
            TextureSettingsWrapper.TextureSearchPath = txtSearchPath.Text;
            TextureSettingsWrapper.AddMipMap = chkAddMipMap.Checked;
            TextureSettingsWrapper.CompressTexture = chkCompress.Checked;
            TextureSettingsWrapper.IncludeWhiteAlpha = chkIncludeWhiteAlpha.Checked;
            TextureSettingsWrapper.BlackWhiteAlphaAsDxt1 = chkBlackWhiteDxt1.Checked;

            // Same null guard as for the reader origin: with no selection, the stored
            // TextureOriginWrite stays as it was.
            if (this.cmbTextureWriterOrigin.SelectedItem != null)
            {
                // Unboxes the writer origin; it is written to TextureOriginWrite, separate from
                // the read origin above.
                TextureSettingsWrapper.TextureOriginWrite = (Interfaces.Interfaces.TextureOrigin)this.cmbTextureWriterOrigin.SelectedItem;
            }

            // Null when nothing is selected, in which case the stored default format is kept.
            if (this.cmbDefaultFormat.SelectedItem != null)
            {
                // Unboxes the bound TextureFormatWrite value into DefaultType.
                TextureSettingsWrapper.DefaultType = (Interfaces.Interfaces.TextureFormatWrite)this.cmbDefaultFormat.SelectedItem;
            }
        }
        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        private void InitSimulators()
        {
            // The simulator path boxes are editable, so a typed path is loaded and later stored
            // without any check that the folder exists.
            txtFs2004.Text = FsUtilsSettingsWrapper.Fs2004Path;
            txtFsx.Text = FsUtilsSettingsWrapper.FsxPath;
            // The Prepar3D v1 row uses the unversioned P3DPath property; later versions use
            // P3Dv2Path through P3Dv6Path.
            txtP3d1.Text = FsUtilsSettingsWrapper.P3DPath;
            txtP3d2.Text = FsUtilsSettingsWrapper.P3Dv2Path;
            txtP3d3.Text = FsUtilsSettingsWrapper.P3Dv3Path;
            txtP3d4.Text = FsUtilsSettingsWrapper.P3Dv4Path;
            txtP3d5.Text = FsUtilsSettingsWrapper.P3Dv5Path;
            txtP3d6.Text = FsUtilsSettingsWrapper.P3Dv6Path;
            // The two MSFS rows follow the Prepar3D rows, in the same top-to-bottom order as their
            // radio buttons.
            txtMsfs20.Text = FsUtilsSettingsWrapper.Msfs2020Path;
            txtMsfs24.Text = FsUtilsSettingsWrapper.Msfs2024Path;
            // The preferred version is shown by checking one radio button; all of them sit in the
            // same group box, so checking one clears the rest.
            this.SetPreferredVersion(FsUtilsSettingsWrapper.PreferredFsVersion);
        }
        /// <summary>
        /// Sets the preferred version.
        /// </summary>
        /// <param name="version">The version.</param>
        private void SetPreferredVersion(FsVersion version)
        {
            // A version with no case here changes nothing, so the designer default, FS2004, stays
            // checked.
            switch (version)
            {
                // This switch and GetPreferredVersion must list the same ten pairs of version and
                // button. A version with a case here but no branch there would show correctly but
                // be saved as the enum's zero value.
                case FsVersion.FS2004:
                    optFs2004.Checked = true;
                    break;
                case FsVersion.FSX:
                    optFsx.Checked = true;
                    break;
                // Plain Prepar3D, with no version number, maps to the button captioned Prepar3D
                // v1.
                case FsVersion.Prepar3D:
                    optP3d1.Checked = true;
                    break;
                case FsVersion.Prepar3Dv2:
                    optP3d2.Checked = true;
                    break;
                case FsVersion.Prepar3Dv3:
                    optP3d3.Checked = true;
                    break;
                case FsVersion.Prepar3Dv4:
                    optP3d4.Checked = true;
                    break;
                case FsVersion.Prepar3Dv5:
                    optP3d5.Checked = true;
                    break;
                case FsVersion.Prepar3Dv6:
                    optP3d6.Checked = true;
                    break;
                // MSFS 2020 and 2024 each have their own button and path box, just like the
                // Prepar3D versions.
                case FsVersion.MSFS2020:
                    optMsfs20.Checked = true;
                    break;
                case FsVersion.MSFS2024:
                    optMsfs24.Checked = true;
                    break;
            }
        }
        /// <summary>
        /// Stores the simulation.
        /// </summary>
        private void StoreSimulation()
        {
            // Writes each path box back unchanged, exactly as it appears on screen.
            FsUtilsSettingsWrapper.Fs2004Path = txtFs2004.Text;
            FsUtilsSettingsWrapper.FsxPath = txtFsx.Text;
            // txtP3d1 goes to the unversioned P3DPath, as in InitSimulators.
            FsUtilsSettingsWrapper.P3DPath = txtP3d1.Text;
            FsUtilsSettingsWrapper.P3Dv2Path = txtP3d2.Text;
            FsUtilsSettingsWrapper.P3Dv3Path = txtP3d3.Text;
            FsUtilsSettingsWrapper.P3Dv4Path = txtP3d4.Text;
            FsUtilsSettingsWrapper.P3Dv5Path = txtP3d5.Text;
            FsUtilsSettingsWrapper.P3Dv6Path = txtP3d6.Text;
            FsUtilsSettingsWrapper.Msfs2020Path = txtMsfs20.Text;
            FsUtilsSettingsWrapper.Msfs2024Path = txtMsfs24.Text;
            
            // Read back from the radio buttons, so the saved version is always one of the ten
            // listed here or the enum default.
            FsUtilsSettingsWrapper.PreferredFsVersion = this.GetPreferredVersion();
        }
        /// <summary>
        /// Gets the preferred version.
        /// </summary>
        /// <returns>FsVersion.</returns>
        private FsVersion GetPreferredVersion()
        {
            // Checked in the same order as the buttons; since they share one group box at most one
            // is checked and the order does not change the result.
            if (optFs2004.Checked)
            {
                // Worked example: if optP3d4 is the only checked button, the first five tests fail
                // and Prepar3Dv4 is returned.
                return FsVersion.FS2004;
            }
            else if (optFsx.Checked)
            {
                return FsVersion.FSX;
            }
            else if (optP3d1.Checked)
            {
                return FsVersion.Prepar3D;
            }
            else if (optP3d2.Checked)
            {
                return FsVersion.Prepar3Dv2;
            }
            else if (optP3d3.Checked)
            {
                return FsVersion.Prepar3Dv3;
            }
            else if (optP3d4.Checked)
            {
                return FsVersion.Prepar3Dv4;
            }
            else if (optP3d5.Checked)
            {
                return FsVersion.Prepar3Dv5;
            }
            else if (optP3d6.Checked)
            {
                return FsVersion.Prepar3Dv6;
            }
            else if (optMsfs20.Checked)
            {
                return FsVersion.MSFS2020;
            }
            else if (optMsfs24.Checked)
            {
                // The last named case; MSFS2024 is returned only when none of the nine buttons
                // above is checked.
                return FsVersion.MSFS2024;
            }
            else
            {
                // Reached only if no button is checked; returns the enum's zero value, whatever
                // member that is.
                return default(FsVersion);
            }
        }
        /// <summary>
        /// Initializes the SDK.
        /// </summary>
        private void InitSdk()
        {
            // The two XML paths come from FsUtilsSettingsWrapper. Every compiler and tool path
            // below comes from ObjectWriterSettingsWrapper.
            txtMakeMdlPartsXml.Text = FsUtilsSettingsWrapper.MakeMdlPartsPath;
            txtModelDefXml.Text = FsUtilsSettingsWrapper.ModelDefPath;
            // The FS2004 row uses MakeMDL. The FSX and Prepar3D rows below use XtoMDL, each with
            // its own path property.
            txtFs2004MakeMdl.Text = ObjectWriterSettingsWrapper.MakeMDLPath;
            txtFsxXtoMdl.Text = ObjectWriterSettingsWrapper.FSX_XtoMDLPath;
            txtP3dv2XtoMdl.Text = ObjectWriterSettingsWrapper.P3Dv2_XtoMDLPath;
            txtP3dv4XtoMdl.Text = ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath;
            // Prepar3D v4.4 has an XtoMDL path separate from the v4 one, and the BGLComp rows
            // repeat that split.
            txtP3dv44XtoMdl.Text = ObjectWriterSettingsWrapper.P3Dv44_XtoMDLPath;
            txtFs2004BglComp.Text = ObjectWriterSettingsWrapper.FS2004_BGLCompPath;
            txtFsxBglComp.Text = ObjectWriterSettingsWrapper.FSX_BGLCompPath;
            txtP3dv2BglComp.Text = ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath;
            txtP3dv4BglComp.Text = ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath;
            txtP3dv44BglComp.Text = ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath;
            txtMsfs20PackageTool.Text = ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath;
            txtMsfs24PackageTool.Text = ObjectWriterSettingsWrapper.Msfs2024FsPackageToolPath;
            // The property name is read exactly as written in ObjectWriterSettingsWrapper.
            txtShp2Vec.Text = ObjectWriterSettingsWrapper.shp2vecPath;
            txtAeroFlyConverter.Text = ObjectWriterSettingsWrapper.AeroFlyContentConverterPath;
        }
        /// <summary>
        /// Stores the SDK.
        /// </summary>
        private void StoreSdk()
        {
            // Reverses InitSdk. Paths are written as typed or picked, with no check that the file
            // exists or is an executable.
            FsUtilsSettingsWrapper.MakeMdlPartsPath = txtMakeMdlPartsXml.Text;
            FsUtilsSettingsWrapper.ModelDefPath = txtModelDefXml.Text;
            ObjectWriterSettingsWrapper.MakeMDLPath = txtFs2004MakeMdl.Text;
            ObjectWriterSettingsWrapper.FSX_XtoMDLPath = txtFsxXtoMdl.Text;
            ObjectWriterSettingsWrapper.P3Dv2_XtoMDLPath = txtP3dv2XtoMdl.Text;
            ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath = txtP3dv4XtoMdl.Text;
            ObjectWriterSettingsWrapper.P3Dv44_XtoMDLPath = txtP3dv44XtoMdl.Text;
            ObjectWriterSettingsWrapper.FS2004_BGLCompPath = txtFs2004BglComp.Text;
            ObjectWriterSettingsWrapper.FSX_BGLCompPath = txtFsxBglComp.Text;
            ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath = txtP3dv2BglComp.Text;
            ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath = txtP3dv4BglComp.Text;
            ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath = txtP3dv44BglComp.Text;
            ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath = txtMsfs20PackageTool.Text;
            ObjectWriterSettingsWrapper.Msfs2024FsPackageToolPath = txtMsfs24PackageTool.Text;
            ObjectWriterSettingsWrapper.shp2vecPath = txtShp2Vec.Text;
            ObjectWriterSettingsWrapper.AeroFlyContentConverterPath = txtAeroFlyConverter.Text;
        }
        /// <summary>
        /// Handles the Click event of the cmdFs2004 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmdFs2004_Click(object sender, EventArgs e)
        {
            // Each simulator button opens a folder picker that writes into its matching text box.
            SelectFolder(txtFs2004);
        }
        /// <summary>
        /// Handles the Click event of the cmdFsx control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmdFsx_Click(object sender, EventArgs e)
        {
            // Same folder picker as the FS2004 handler, here writing into the FSX path box.
            SelectFolder(txtFsx);
        }

        /// <summary>
        /// Each Prepar3D and MSFS handler below follows the same pattern and is wired to its own
        /// button's Click in InitializeComponent.
        /// </summary>
        private void cmdP3d1_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d1);
        }

        private void cmdP3d2_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d2);
        }

        private void cmdP3d3_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d3);
        }

        private void cmdP3d4_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d4);
        }

        private void cmdP3d5_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d5);
        }

        private void cmdP3d6_Click(object sender, EventArgs e)
        {
            SelectFolder(txtP3d6);
        }

        private void cmdMsfs20_Click(object sender, EventArgs e)
        {
            SelectFolder(txtMsfs20);
        }

        private void cmdMsfs24_Click(object sender, EventArgs e)
        {
            SelectFolder(txtMsfs24);
        }

        /// <summary>
        /// Shared by all file buttons; the text box is updated only when the dialog ends with OK,
        /// so Cancel keeps the typed path.
        /// </summary>
        private static void SelectFile(TextBox textBox, String filter)
        {
            // The dialog is never disposed here.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            // Path.GetDirectoryName throws on an empty string in some runtimes, so empty text
            // skips it; it returns null for a root path, which is skipped too.
            if (!String.IsNullOrEmpty(textBox.Text))
            {
                // For a path such as C:\Tools\tool.exe this returns C:\Tools, which becomes the
                // dialog's starting folder.
                String? folder = Path.GetDirectoryName(textBox.Text);
                // GetDirectoryName returns null for a root such as C:\; in that case the dialog
                // picks its own starting folder.
                if (folder != null)
                {
                    openFileDialog1.InitialDirectory = folder;
                }
            }
            // Setting FileName as well selects the current file in the start folder; with empty
            // text the name box starts blank.
            openFileDialog1.FileName = textBox.Text;
            // The filter is pairs of description and pattern joined by a bar, as in XML
            // files|*.xml. A string with an unpaired part makes the Filter setter throw
            // ArgumentException.
            openFileDialog1.Filter = filter;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // FileName holds the full path of the chosen file, so after OK the box holds an
                // absolute path.
                textBox.Text = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Works like SelectFile but for folders; the start folder is the parent of the current
        /// path and the current path is then selected inside it.
        /// </summary>
        private static void SelectFolder(TextBox textBox)
        {
            // A new dialog is created for each click, so nothing from an earlier pick carries over
            // except the text box's own text.
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();

            if (!String.IsNullOrEmpty(textBox.Text))
            {
                // For a stored folder such as C:\Sim this gives C:\, so the picker opens one level
                // up with the folder itself selected.
                String? folder = Path.GetDirectoryName(textBox.Text);
                // GetDirectoryName returns null for a root such as C:\, so a root stored as a
                // simulator folder skips this step.
                if (folder != null)
                {
                    folderBrowserDialog1.SelectedPath = folder;
                }
            }

            // SelectedPath takes over from InitialDirectory when both are set and the path exists.
            folderBrowserDialog1.SelectedPath = textBox.Text;
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // SelectedPath is the full path of the chosen folder and replaces the box's text
                // outright.
                textBox.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void cmdMakeMdlPartsXml_Click(object sender, EventArgs e)
        {
            // Both XML pickers use the same XML-only filter; the chosen file lands in the matching
            // text box.
            SelectFile(txtMakeMdlPartsXml, "XML files|*.xml");
        }
        /// <summary>
        /// Named in a different style from the other handlers. InitializeComponent wires it to
        /// cmdModelDefXml.Click, so a rename must update that line too.
        /// </summary>
        private void CmdModelDefXmlClick(object sender, EventArgs e)
        {
            SelectFile(txtModelDefXml, "XML files|*.xml");
        }
        /// <summary>
        /// After the reset, SetPreferredVersion checks a button only if the default version has a
        /// case. Otherwise the button checked before the reset stays checked, and that is the
        /// version OK saves.
        /// </summary>
        private void tlstiRestoreDefault_Click(object sender, EventArgs e)
        {
            // Resets the stores first and then reloads the controls from them, so the form shows
            // the defaults straight away.
            Options.ResetSettings();
            // The defaults are already in the stores at this point; Cancel afterwards does not
            // bring the earlier values back.
            this.InitSettings();
        }
        /// <summary>
        /// Resets more stores than this form edits, the object reader settings among them, so those
        /// are reset as well.
        /// </summary>
        private static void ResetSettings()
        {
            // The UI settings are reset through Default, the others through their static wrappers.
            ModelConverterXUISettings.Default.Reset();
            // Resets the object model wrapper. It backs the Object tab, most of the Processing
            // tab, the season suffixes and the material name box.
            ObjectModel3DSettingsWrapper.Reset();
            ObjectProcessorSettingsWrapper.Reset();
            // FsUtilsSettingsWrapper backs the simulator paths, the preferred version and the two
            // XML paths on the SDK tab.
            FsUtilsSettingsWrapper.Reset();
            TextureSettingsWrapper.Reset();
            // ObjectWriterSettingsWrapper backs every compiler and tool path on the SDK tab except
            // the two XML paths.
            ObjectWriterSettingsWrapper.Reset();
            ObjectReaderSettingsWrapper.Reset();
            // UtilsSettingsWrapper backs the redistributable check box on the Application tab.
            UtilsSettingsWrapper.Reset();
        }

        private void tlstiCancel_Click(object sender, EventArgs e)
        {
            // Closes without storing, so edits in the controls are dropped.
            this.Close();
        }

        /// <summary>
        /// If any store step throws, Close is never reached and the form stays open.
        /// </summary>
        private void tlstiOk_Click(object sender, EventArgs e)
        {
            // Stores before closing so the controls are still alive when their values are read.
            this.StoreSettings();
            // Closing runs only after every store method has finished.
            this.Close();
        }
        /// <summary>
        /// Handles the Click event of the cmdSeason control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmdSeason_Click(object sender, EventArgs e)
        {
            // The editor starts from the current text, and the text changes only on OK.
            SeasonsEditorForm seasonsEditorForm = new SeasonsEditorForm
            {
                SeasonSetting = txtSeason.Text
            };
            // The editor's result replaces the read-only season box's text, which StoreObject
            // writes to DefaultSeason on OK.
            if (seasonsEditorForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtSeason.Text = seasonsEditorForm.SeasonSetting;
            }
        }

        /// <summary>
        /// Handles the Click event of the cmdSearchPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cmdSearchPath_Click(object sender, EventArgs e)
        {
            // The editor starts from the current text, and the text changes only on OK.
            SearchPathEditorForm searchPathEditorForm = new SearchPathEditorForm
            {
                SearchPath = this.txtSearchPath.Text,
            };
            // The edited search path reaches TextureSearchPath only when the Options form's own OK
            // runs StoreTextures.
            if (searchPathEditorForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtSearchPath.Text = searchPathEditorForm.SearchPath;
            }
        }

        private void cmdFs2004MakeMdl_Click(object sender, EventArgs e)
        {
            // Every compiler and tool picker filters on .exe files.
            SelectFile(txtFs2004MakeMdl, "Application|*.exe");
        }

        /// <summary>
        /// Same executable picker, here for the FSX XtoMDL path.
        /// </summary>
        private void cmdFsxXtoMdl_Click(object sender, EventArgs e)
        {
            SelectFile(txtFsxXtoMdl, "Application|*.exe");
        }

        private void cmdP3dv2XtoMdl_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv2XtoMdl, "Application|*.exe");
        }

        private void cmdP3dv4XtoMdl_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv4XtoMdl, "Application|*.exe");
        }

        private void cmdP3dv44XtoMdl_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv44XtoMdl, "Application|*.exe");
        }

        /// <summary>
        /// The BGLComp handlers mirror the XtoMDL ones, one handler per text box in the BGL
        /// compilers group.
        /// </summary>
        private void cmdFs2004BglComp_Click(object sender, EventArgs e)
        {
            SelectFile(txtFs2004BglComp, "Application|*.exe");
        }

        private void cmdFsxBglComp_Click(object sender, EventArgs e)
        {
            SelectFile(txtFsxBglComp, "Application|*.exe");
        }

        private void cmdP3dv2BglComp_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv2BglComp, "Application|*.exe");
        }

        private void cmdP3dv4BglComp_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv4BglComp, "Application|*.exe");
        }

        private void cmdP3dv44BglComp_Click(object sender, EventArgs e)
        {
            SelectFile(txtP3dv44BglComp, "Application|*.exe");
        }

        /// <summary>
        /// The two MSFS package tool pickers each fill their own box in the MSFS compilers group.
        /// </summary>
        private void cmdMsfs20PackageTool_Click(object sender, EventArgs e)
        {
            SelectFile(txtMsfs20PackageTool, "Application|*.exe");
        }

        private void cmdMsfs24PackageTool_Click(object sender, EventArgs e)
        {
            SelectFile(txtMsfs24PackageTool, "Application|*.exe");
        }

        /// <summary>
        /// Picks the shp2vec executable for the terrain compilers group.
        /// </summary>
        private void cmdShp2Vec_Click(object sender, EventArgs e)
        {
            SelectFile(txtShp2Vec, "Application|*.exe");
        }

        /// <summary>
        /// Picks the converter tool for the AeroFly group, with the same executable filter as the
        /// other tools.
        /// </summary>
        private void cmdAeroFlyConverter_Click(object sender, EventArgs e)
        {
            SelectFile(txtAeroFlyConverter, "Application|*.exe");
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds components that need it; the controls
            // themselves are disposed by base.Dispose through the form's Controls collection.
            if (disposing && (components != null))
            {
                // components is disposed only when disposing is true, that is, when the call comes
                // through Dispose rather than from a finalizer.
                components.Dispose();
            }
            // Runs in both cases, so the form's own resources are released whether or not
            // components was set.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlstiRestoreDefault = new System.Windows.Forms.ToolStripButton();
            this.tlstiOk = new System.Windows.Forms.ToolStripButton();
            this.tlstiCancel = new System.Windows.Forms.ToolStripButton();
            this.tabOptions = new System.Windows.Forms.TabControl();
            this.tabApplication = new System.Windows.Forms.TabPage();
            this.groupBox19 = new System.Windows.Forms.GroupBox();
            this.chkDisableRedistCheck = new System.Windows.Forms.CheckBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.chkDisplayMaterialName = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkUpdateOnlyStable = new System.Windows.Forms.CheckBox();
            this.chkUpdateCheck = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numUndoMemory = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.chkUndoEnabled = new System.Windows.Forms.CheckBox();
            this.tabObject = new System.Windows.Forms.TabPage();
            this.cmdSeason = new System.Windows.Forms.Button();
            this.txtSeason = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbImageComplexity = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.numDefaultLod = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.tabProcessing = new System.Windows.Forms.TabPage();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.numAlphaThreshold = new System.Windows.Forms.NumericUpDown();
            this.label27 = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.chkEmissiveTextureWhiteColor = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.cmbResolution = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.numLodFov = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.numSmoothSplitDotThreshold = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numSmoothAngleThreshold = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.numSmallTriangleLimit = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.chkDisableOptimize = new System.Windows.Forms.CheckBox();
            this.chkRemoveMirror = new System.Windows.Forms.CheckBox();
            this.chkPreserveNames = new System.Windows.Forms.CheckBox();
            this.chkModelPart = new System.Windows.Forms.CheckBox();
            this.tabTextures = new System.Windows.Forms.TabPage();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.chkBlackWhiteDxt1 = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.cmbTextureWriterOrigin = new System.Windows.Forms.ComboBox();
            this.chkIncludeWhiteAlpha = new System.Windows.Forms.CheckBox();
            this.label26 = new System.Windows.Forms.Label();
            this.cmbDefaultFormat = new System.Windows.Forms.ComboBox();
            this.chkCompress = new System.Windows.Forms.CheckBox();
            this.chkAddMipMap = new System.Windows.Forms.CheckBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.chkPngDdsEquivalence = new System.Windows.Forms.CheckBox();
            this.cmdSearchPath = new System.Windows.Forms.Button();
            this.txtSearchPath = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.cmbTextureReaderOrigin = new System.Windows.Forms.ComboBox();
            this.chkDebugOutput = new System.Windows.Forms.CheckBox();
            this.chkBmpDdsEquivalence = new System.Windows.Forms.CheckBox();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.chkRemoveDoplicateExtensions = new System.Windows.Forms.CheckBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.txtHardWinterSuffix = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtWinterSuffix = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtFallSuffix = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtSummerSuffix = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txtSpringSuffix = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.txtSpecularSuffix = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtMetallicSuffix = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtFresnelSuffix = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtEmissiveTexture = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtDetailSuffix = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtBumpSuffix = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tabSimulators = new System.Windows.Forms.TabPage();
            this.groupBox20 = new System.Windows.Forms.GroupBox();
            this.cmdMsfs24 = new System.Windows.Forms.Button();
            this.cmdMsfs20 = new System.Windows.Forms.Button();
            this.cmdP3d6 = new System.Windows.Forms.Button();
            this.cmdP3d5 = new System.Windows.Forms.Button();
            this.cmdP3d4 = new System.Windows.Forms.Button();
            this.cmdP3d3 = new System.Windows.Forms.Button();
            this.cmdP3d2 = new System.Windows.Forms.Button();
            this.cmdP3d1 = new System.Windows.Forms.Button();
            this.cmdFsx = new System.Windows.Forms.Button();
            this.cmdFs2004 = new System.Windows.Forms.Button();
            this.txtMsfs24 = new System.Windows.Forms.TextBox();
            this.txtMsfs20 = new System.Windows.Forms.TextBox();
            this.txtP3d6 = new System.Windows.Forms.TextBox();
            this.txtP3d5 = new System.Windows.Forms.TextBox();
            this.txtP3d4 = new System.Windows.Forms.TextBox();
            this.txtP3d3 = new System.Windows.Forms.TextBox();
            this.txtP3d2 = new System.Windows.Forms.TextBox();
            this.txtP3d1 = new System.Windows.Forms.TextBox();
            this.txtFsx = new System.Windows.Forms.TextBox();
            this.txtFs2004 = new System.Windows.Forms.TextBox();
            this.optMsfs24 = new System.Windows.Forms.RadioButton();
            this.optMsfs20 = new System.Windows.Forms.RadioButton();
            this.optP3d6 = new System.Windows.Forms.RadioButton();
            this.optP3d5 = new System.Windows.Forms.RadioButton();
            this.optP3d4 = new System.Windows.Forms.RadioButton();
            this.optP3d3 = new System.Windows.Forms.RadioButton();
            this.optP3d2 = new System.Windows.Forms.RadioButton();
            this.optP3d1 = new System.Windows.Forms.RadioButton();
            this.optFsx = new System.Windows.Forms.RadioButton();
            this.optFs2004 = new System.Windows.Forms.RadioButton();
            this.tabSdk = new System.Windows.Forms.TabPage();
            this.groupBox18 = new System.Windows.Forms.GroupBox();
            this.label40 = new System.Windows.Forms.Label();
            this.cmdAeroFlyConverter = new System.Windows.Forms.Button();
            this.txtAeroFlyConverter = new System.Windows.Forms.TextBox();
            this.groupBox17 = new System.Windows.Forms.GroupBox();
            this.label41 = new System.Windows.Forms.Label();
            this.cmdShp2Vec = new System.Windows.Forms.Button();
            this.txtShp2Vec = new System.Windows.Forms.TextBox();
            this.groupBox16 = new System.Windows.Forms.GroupBox();
            this.label38 = new System.Windows.Forms.Label();
            this.cmdMsfs24PackageTool = new System.Windows.Forms.Button();
            this.txtMsfs24PackageTool = new System.Windows.Forms.TextBox();
            this.label39 = new System.Windows.Forms.Label();
            this.cmdMsfs20PackageTool = new System.Windows.Forms.Button();
            this.txtMsfs20PackageTool = new System.Windows.Forms.TextBox();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.label33 = new System.Windows.Forms.Label();
            this.cmdP3dv44BglComp = new System.Windows.Forms.Button();
            this.txtP3dv44BglComp = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.cmdP3dv4BglComp = new System.Windows.Forms.Button();
            this.txtP3dv4BglComp = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.cmdP3dv2BglComp = new System.Windows.Forms.Button();
            this.txtP3dv2BglComp = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.cmdFsxBglComp = new System.Windows.Forms.Button();
            this.txtFsxBglComp = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.cmdFs2004BglComp = new System.Windows.Forms.Button();
            this.txtFs2004BglComp = new System.Windows.Forms.TextBox();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.label32 = new System.Windows.Forms.Label();
            this.cmdP3dv44XtoMdl = new System.Windows.Forms.Button();
            this.txtP3dv44XtoMdl = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.cmdP3dv4XtoMdl = new System.Windows.Forms.Button();
            this.txtP3dv4XtoMdl = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.cmdP3dv2XtoMdl = new System.Windows.Forms.Button();
            this.txtP3dv2XtoMdl = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.cmdFsxXtoMdl = new System.Windows.Forms.Button();
            this.txtFsxXtoMdl = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.cmdFs2004MakeMdl = new System.Windows.Forms.Button();
            this.txtFs2004MakeMdl = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmdModelDefXml = new System.Windows.Forms.Button();
            this.txtModelDefXml = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdMakeMdlPartsXml = new System.Windows.Forms.Button();
            this.txtMakeMdlPartsXml = new System.Windows.Forms.TextBox();
            this.numEmptyAnimationThreshold = new System.Windows.Forms.NumericUpDown();
            this.label42 = new System.Windows.Forms.Label();
            this.numEmptyAnimationThresholdVector = new System.Windows.Forms.NumericUpDown();
            this.label43 = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.tabOptions.SuspendLayout();
            this.tabApplication.SuspendLayout();
            this.groupBox19.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUndoMemory)).BeginInit();
            this.tabObject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDefaultLod)).BeginInit();
            this.tabProcessing.SuspendLayout();
            this.groupBox13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAlphaThreshold)).BeginInit();
            this.groupBox9.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLodFov)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmoothSplitDotThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmoothAngleThreshold)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmallTriangleLimit)).BeginInit();
            this.tabTextures.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.tabSimulators.SuspendLayout();
            this.groupBox20.SuspendLayout();
            this.tabSdk.SuspendLayout();
            this.groupBox18.SuspendLayout();
            this.groupBox17.SuspendLayout();
            this.groupBox16.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEmptyAnimationThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEmptyAnimationThresholdVector)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiRestoreDefault,
            this.tlstiOk,
            this.tlstiCancel});
            this.toolStrip1.Location = new System.Drawing.Point(0, 734);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(586, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tlstiRestoreDefault
            // 
            this.tlstiRestoreDefault.Image = ((System.Drawing.Image)(resources.GetObject("tlstiRestoreDefault.Image")));
            this.tlstiRestoreDefault.Name = "tlstiRestoreDefault";
            this.tlstiRestoreDefault.Size = new System.Drawing.Size(111, 22);
            this.tlstiRestoreDefault.Text = "Restore defaults";
            this.tlstiRestoreDefault.Click += new System.EventHandler(this.tlstiRestoreDefault_Click);
            // 
            // tlstiOk
            // 
            this.tlstiOk.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tlstiOk.Image = ((System.Drawing.Image)(resources.GetObject("tlstiOk.Image")));
            this.tlstiOk.Name = "tlstiOk";
            this.tlstiOk.Size = new System.Drawing.Size(43, 22);
            this.tlstiOk.Text = "OK";
            this.tlstiOk.Click += new System.EventHandler(this.tlstiOk_Click);
            // 
            // tlstiCancel
            // 
            this.tlstiCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tlstiCancel.Image = ((System.Drawing.Image)(resources.GetObject("tlstiCancel.Image")));
            this.tlstiCancel.Name = "tlstiCancel";
            this.tlstiCancel.Size = new System.Drawing.Size(63, 22);
            this.tlstiCancel.Text = "Cancel";
            this.tlstiCancel.Click += new System.EventHandler(this.tlstiCancel_Click);
            // 
            // tabOptions
            // 
            this.tabOptions.Controls.Add(this.tabApplication);
            this.tabOptions.Controls.Add(this.tabObject);
            this.tabOptions.Controls.Add(this.tabProcessing);
            this.tabOptions.Controls.Add(this.tabTextures);
            this.tabOptions.Controls.Add(this.tabSimulators);
            this.tabOptions.Controls.Add(this.tabSdk);
            this.tabOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabOptions.Location = new System.Drawing.Point(0, 0);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.SelectedIndex = 0;
            this.tabOptions.Size = new System.Drawing.Size(586, 734);
            this.tabOptions.TabIndex = 1;
            // 
            // tabApplication
            // 
            this.tabApplication.Controls.Add(this.groupBox19);
            this.tabApplication.Controls.Add(this.groupBox7);
            this.tabApplication.Controls.Add(this.groupBox2);
            this.tabApplication.Controls.Add(this.groupBox1);
            this.tabApplication.Location = new System.Drawing.Point(4, 24);
            this.tabApplication.Name = "tabApplication";
            this.tabApplication.Size = new System.Drawing.Size(578, 706);
            this.tabApplication.TabIndex = 5;
            this.tabApplication.Text = "Application";
            this.tabApplication.UseVisualStyleBackColor = true;
            // 
            // groupBox19
            // 
            this.groupBox19.Controls.Add(this.chkDisableRedistCheck);
            this.groupBox19.Location = new System.Drawing.Point(8, 197);
            this.groupBox19.Name = "groupBox19";
            this.groupBox19.Size = new System.Drawing.Size(562, 55);
            this.groupBox19.TabIndex = 3;
            this.groupBox19.TabStop = false;
            this.groupBox19.Text = "Redistributable check";
            // 
            // chkDisableRedistCheck
            // 
            this.chkDisableRedistCheck.Location = new System.Drawing.Point(6, 22);
            this.chkDisableRedistCheck.Name = "chkDisableRedistCheck";
            this.chkDisableRedistCheck.Size = new System.Drawing.Size(250, 24);
            this.chkDisableRedistCheck.TabIndex = 0;
            this.chkDisableRedistCheck.Text = "Disable redistributable check";
            this.chkDisableRedistCheck.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.chkDisplayMaterialName);
            this.groupBox7.Location = new System.Drawing.Point(8, 136);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(562, 55);
            this.groupBox7.TabIndex = 2;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Material";
            // 
            // chkDisplayMaterialName
            // 
            this.chkDisplayMaterialName.Location = new System.Drawing.Point(6, 22);
            this.chkDisplayMaterialName.Name = "chkDisplayMaterialName";
            this.chkDisplayMaterialName.Size = new System.Drawing.Size(250, 24);
            this.chkDisplayMaterialName.TabIndex = 0;
            this.chkDisplayMaterialName.Text = "Use material name as display name";
            this.chkDisplayMaterialName.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkUpdateOnlyStable);
            this.groupBox2.Controls.Add(this.chkUpdateCheck);
            this.groupBox2.Location = new System.Drawing.Point(8, 69);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(562, 61);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Application updates";
            // 
            // chkUpdateOnlyStable
            // 
            this.chkUpdateOnlyStable.Location = new System.Drawing.Point(240, 22);
            this.chkUpdateOnlyStable.Name = "chkUpdateOnlyStable";
            this.chkUpdateOnlyStable.Size = new System.Drawing.Size(305, 24);
            this.chkUpdateOnlyStable.TabIndex = 1;
            this.chkUpdateOnlyStable.Text = "Check only for stable updates in stable release";
            this.chkUpdateOnlyStable.UseVisualStyleBackColor = true;
            // 
            // chkUpdateCheck
            // 
            this.chkUpdateCheck.Location = new System.Drawing.Point(6, 22);
            this.chkUpdateCheck.Name = "chkUpdateCheck";
            this.chkUpdateCheck.Size = new System.Drawing.Size(250, 24);
            this.chkUpdateCheck.TabIndex = 0;
            this.chkUpdateCheck.Text = "Check for updates at startup";
            this.chkUpdateCheck.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numUndoMemory);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.chkUndoEnabled);
            this.groupBox1.Location = new System.Drawing.Point(8, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(562, 60);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Undo";
            // 
            // numUndoMemory
            // 
            this.numUndoMemory.Location = new System.Drawing.Point(455, 24);
            this.numUndoMemory.Maximum = new decimal(new int[] {
            32768,
            0,
            0,
            0});
            this.numUndoMemory.Name = "numUndoMemory";
            this.numUndoMemory.Size = new System.Drawing.Size(70, 23);
            this.numUndoMemory.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(240, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Maximum undo memory usage (MB):";
            // 
            // chkUndoEnabled
            // 
            this.chkUndoEnabled.Location = new System.Drawing.Point(6, 22);
            this.chkUndoEnabled.Name = "chkUndoEnabled";
            this.chkUndoEnabled.Size = new System.Drawing.Size(205, 24);
            this.chkUndoEnabled.TabIndex = 0;
            this.chkUndoEnabled.Text = "Enable undo functionality";
            this.chkUndoEnabled.UseVisualStyleBackColor = true;
            // 
            // tabObject
            // 
            this.tabObject.Controls.Add(this.cmdSeason);
            this.tabObject.Controls.Add(this.txtSeason);
            this.tabObject.Controls.Add(this.label11);
            this.tabObject.Controls.Add(this.cmbImageComplexity);
            this.tabObject.Controls.Add(this.label10);
            this.tabObject.Controls.Add(this.numDefaultLod);
            this.tabObject.Controls.Add(this.label7);
            this.tabObject.Location = new System.Drawing.Point(4, 24);
            this.tabObject.Name = "tabObject";
            this.tabObject.Size = new System.Drawing.Size(578, 706);
            this.tabObject.TabIndex = 6;
            this.tabObject.Text = "Object";
            this.tabObject.UseVisualStyleBackColor = true;
            // 
            // cmdSeason
            // 
            this.cmdSeason.Location = new System.Drawing.Point(405, 71);
            this.cmdSeason.Name = "cmdSeason";
            this.cmdSeason.Size = new System.Drawing.Size(48, 23);
            this.cmdSeason.TabIndex = 16;
            this.cmdSeason.Text = "Edit";
            this.cmdSeason.UseVisualStyleBackColor = true;
            this.cmdSeason.Click += new System.EventHandler(this.cmdSeason_Click);
            // 
            // txtSeason
            // 
            this.txtSeason.Location = new System.Drawing.Point(176, 71);
            this.txtSeason.Name = "txtSeason";
            this.txtSeason.ReadOnly = true;
            this.txtSeason.Size = new System.Drawing.Size(223, 23);
            this.txtSeason.TabIndex = 15;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 74);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(153, 23);
            this.label11.TabIndex = 14;
            this.label11.Text = "Default season";
            // 
            // cmbImageComplexity
            // 
            this.cmbImageComplexity.FormattingEnabled = true;
            this.cmbImageComplexity.Location = new System.Drawing.Point(176, 42);
            this.cmbImageComplexity.Name = "cmbImageComplexity";
            this.cmbImageComplexity.Size = new System.Drawing.Size(121, 23);
            this.cmbImageComplexity.TabIndex = 13;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 45);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(153, 23);
            this.label10.TabIndex = 12;
            this.label10.Text = "Default image complexity";
            // 
            // numDefaultLod
            // 
            this.numDefaultLod.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numDefaultLod.Location = new System.Drawing.Point(176, 13);
            this.numDefaultLod.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numDefaultLod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDefaultLod.Name = "numDefaultLod";
            this.numDefaultLod.Size = new System.Drawing.Size(68, 23);
            this.numDefaultLod.TabIndex = 11;
            this.numDefaultLod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 15);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(153, 23);
            this.label7.TabIndex = 10;
            this.label7.Text = "Default LOD";
            // 
            // tabProcessing
            // 
            this.tabProcessing.Controls.Add(this.groupBox13);
            this.tabProcessing.Controls.Add(this.groupBox9);
            this.tabProcessing.Controls.Add(this.groupBox6);
            this.tabProcessing.Controls.Add(this.groupBox5);
            this.tabProcessing.Controls.Add(this.groupBox4);
            this.tabProcessing.Location = new System.Drawing.Point(4, 24);
            this.tabProcessing.Name = "tabProcessing";
            this.tabProcessing.Padding = new System.Windows.Forms.Padding(3);
            this.tabProcessing.Size = new System.Drawing.Size(578, 706);
            this.tabProcessing.TabIndex = 1;
            this.tabProcessing.Text = "Processing";
            this.tabProcessing.UseVisualStyleBackColor = true;
            // 
            // groupBox13
            // 
            this.groupBox13.Controls.Add(this.numAlphaThreshold);
            this.groupBox13.Controls.Add(this.label27);
            this.groupBox13.Location = new System.Drawing.Point(8, 411);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Size = new System.Drawing.Size(562, 59);
            this.groupBox13.TabIndex = 15;
            this.groupBox13.TabStop = false;
            this.groupBox13.Text = "Alpha channel";
            // 
            // numAlphaThreshold
            // 
            this.numAlphaThreshold.Location = new System.Drawing.Point(233, 22);
            this.numAlphaThreshold.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numAlphaThreshold.Name = "numAlphaThreshold";
            this.numAlphaThreshold.Size = new System.Drawing.Size(68, 23);
            this.numAlphaThreshold.TabIndex = 9;
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(6, 24);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(210, 23);
            this.label27.TabIndex = 8;
            this.label27.Text = "Alpha detection threshold";
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.chkEmissiveTextureWhiteColor);
            this.groupBox9.Location = new System.Drawing.Point(8, 346);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(562, 59);
            this.groupBox9.TabIndex = 14;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Emissive color";
            // 
            // chkEmissiveTextureWhiteColor
            // 
            this.chkEmissiveTextureWhiteColor.Location = new System.Drawing.Point(6, 22);
            this.chkEmissiveTextureWhiteColor.Name = "chkEmissiveTextureWhiteColor";
            this.chkEmissiveTextureWhiteColor.Size = new System.Drawing.Size(236, 24);
            this.chkEmissiveTextureWhiteColor.TabIndex = 2;
            this.chkEmissiveTextureWhiteColor.Text = "Emissive texture force white color";
            this.chkEmissiveTextureWhiteColor.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.cmbResolution);
            this.groupBox6.Controls.Add(this.label9);
            this.groupBox6.Controls.Add(this.numLodFov);
            this.groupBox6.Controls.Add(this.label8);
            this.groupBox6.Location = new System.Drawing.Point(8, 281);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(562, 59);
            this.groupBox6.TabIndex = 2;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Level of detail";
            // 
            // cmbResolution
            // 
            this.cmbResolution.FormattingEnabled = true;
            this.cmbResolution.Location = new System.Drawing.Point(394, 21);
            this.cmbResolution.Name = "cmbResolution";
            this.cmbResolution.Size = new System.Drawing.Size(121, 23);
            this.cmbResolution.TabIndex = 13;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(288, 24);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(153, 23);
            this.label9.TabIndex = 12;
            this.label9.Text = "Resolution";
            // 
            // numLodFov
            // 
            this.numLodFov.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numLodFov.Location = new System.Drawing.Point(174, 22);
            this.numLodFov.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numLodFov.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numLodFov.Name = "numLodFov";
            this.numLodFov.Size = new System.Drawing.Size(68, 23);
            this.numLodFov.TabIndex = 11;
            this.numLodFov.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(6, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(153, 23);
            this.label8.TabIndex = 10;
            this.label8.Text = "Field of view (deg)";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.numSmoothSplitDotThreshold);
            this.groupBox5.Controls.Add(this.label6);
            this.groupBox5.Controls.Add(this.numSmoothAngleThreshold);
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Location = new System.Drawing.Point(8, 188);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(562, 87);
            this.groupBox5.TabIndex = 1;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Shading";
            // 
            // numSmoothSplitDotThreshold
            // 
            this.numSmoothSplitDotThreshold.DecimalPlaces = 3;
            this.numSmoothSplitDotThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numSmoothSplitDotThreshold.Location = new System.Drawing.Point(233, 51);
            this.numSmoothSplitDotThreshold.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSmoothSplitDotThreshold.Name = "numSmoothSplitDotThreshold";
            this.numSmoothSplitDotThreshold.Size = new System.Drawing.Size(68, 23);
            this.numSmoothSplitDotThreshold.TabIndex = 9;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 53);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(221, 23);
            this.label6.TabIndex = 8;
            this.label6.Text = "Smooth shading split normal threshold";
            // 
            // numSmoothAngleThreshold
            // 
            this.numSmoothAngleThreshold.Location = new System.Drawing.Point(233, 22);
            this.numSmoothAngleThreshold.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.numSmoothAngleThreshold.Name = "numSmoothAngleThreshold";
            this.numSmoothAngleThreshold.Size = new System.Drawing.Size(68, 23);
            this.numSmoothAngleThreshold.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(210, 23);
            this.label5.TabIndex = 6;
            this.label5.Text = "Smooth shading angle threshold";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.numEmptyAnimationThresholdVector);
            this.groupBox4.Controls.Add(this.label43);
            this.groupBox4.Controls.Add(this.numEmptyAnimationThreshold);
            this.groupBox4.Controls.Add(this.label42);
            this.groupBox4.Controls.Add(this.numSmallTriangleLimit);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.chkDisableOptimize);
            this.groupBox4.Controls.Add(this.chkRemoveMirror);
            this.groupBox4.Controls.Add(this.chkPreserveNames);
            this.groupBox4.Controls.Add(this.chkModelPart);
            this.groupBox4.Location = new System.Drawing.Point(8, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(562, 176);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Scenegraph optimization";
            // 
            // numSmallTriangleLimit
            // 
            this.numSmallTriangleLimit.DecimalPlaces = 12;
            this.numSmallTriangleLimit.Location = new System.Drawing.Point(248, 82);
            this.numSmallTriangleLimit.Name = "numSmallTriangleLimit";
            this.numSmallTriangleLimit.Size = new System.Drawing.Size(120, 23);
            this.numSmallTriangleLimit.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 84);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(210, 23);
            this.label4.TabIndex = 4;
            this.label4.Text = "Small triangle area threshold (m2)";
            // 
            // chkDisableOptimize
            // 
            this.chkDisableOptimize.Location = new System.Drawing.Point(248, 52);
            this.chkDisableOptimize.Name = "chkDisableOptimize";
            this.chkDisableOptimize.Size = new System.Drawing.Size(193, 24);
            this.chkDisableOptimize.TabIndex = 3;
            this.chkDisableOptimize.Text = "Disable optimization";
            this.chkDisableOptimize.UseVisualStyleBackColor = true;
            // 
            // chkRemoveMirror
            // 
            this.chkRemoveMirror.Location = new System.Drawing.Point(248, 22);
            this.chkRemoveMirror.Name = "chkRemoveMirror";
            this.chkRemoveMirror.Size = new System.Drawing.Size(193, 24);
            this.chkRemoveMirror.TabIndex = 2;
            this.chkRemoveMirror.Text = "Remove mirror transform";
            this.chkRemoveMirror.UseVisualStyleBackColor = true;
            // 
            // chkPreserveNames
            // 
            this.chkPreserveNames.Location = new System.Drawing.Point(6, 52);
            this.chkPreserveNames.Name = "chkPreserveNames";
            this.chkPreserveNames.Size = new System.Drawing.Size(193, 24);
            this.chkPreserveNames.TabIndex = 1;
            this.chkPreserveNames.Text = "Preserve node names";
            this.chkPreserveNames.UseVisualStyleBackColor = true;
            // 
            // chkModelPart
            // 
            this.chkModelPart.Location = new System.Drawing.Point(6, 22);
            this.chkModelPart.Name = "chkModelPart";
            this.chkModelPart.Size = new System.Drawing.Size(193, 24);
            this.chkModelPart.TabIndex = 0;
            this.chkModelPart.Text = "Collapse modelparts";
            this.chkModelPart.UseVisualStyleBackColor = true;
            // 
            // tabTextures
            // 
            this.tabTextures.Controls.Add(this.groupBox12);
            this.tabTextures.Controls.Add(this.groupBox11);
            this.tabTextures.Controls.Add(this.groupBox10);
            this.tabTextures.Controls.Add(this.groupBox8);
            this.tabTextures.Location = new System.Drawing.Point(4, 24);
            this.tabTextures.Name = "tabTextures";
            this.tabTextures.Size = new System.Drawing.Size(578, 706);
            this.tabTextures.TabIndex = 2;
            this.tabTextures.Text = "Textures";
            this.tabTextures.UseVisualStyleBackColor = true;
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.chkBlackWhiteDxt1);
            this.groupBox12.Controls.Add(this.label25);
            this.groupBox12.Controls.Add(this.cmbTextureWriterOrigin);
            this.groupBox12.Controls.Add(this.chkIncludeWhiteAlpha);
            this.groupBox12.Controls.Add(this.label26);
            this.groupBox12.Controls.Add(this.cmbDefaultFormat);
            this.groupBox12.Controls.Add(this.chkCompress);
            this.groupBox12.Controls.Add(this.chkAddMipMap);
            this.groupBox12.Location = new System.Drawing.Point(8, 406);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new System.Drawing.Size(562, 119);
            this.groupBox12.TabIndex = 7;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "Texture writer";
            // 
            // chkBlackWhiteDxt1
            // 
            this.chkBlackWhiteDxt1.Location = new System.Drawing.Point(285, 82);
            this.chkBlackWhiteDxt1.Name = "chkBlackWhiteDxt1";
            this.chkBlackWhiteDxt1.Size = new System.Drawing.Size(271, 24);
            this.chkBlackWhiteDxt1.TabIndex = 7;
            this.chkBlackWhiteDxt1.Text = "Write DXT1 when alpha only black or white";
            this.chkBlackWhiteDxt1.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(285, 56);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(100, 23);
            this.label25.TabIndex = 6;
            this.label25.Text = "Texture origin";
            // 
            // cmbTextureWriterOrigin
            // 
            this.cmbTextureWriterOrigin.FormattingEnabled = true;
            this.cmbTextureWriterOrigin.Location = new System.Drawing.Point(406, 53);
            this.cmbTextureWriterOrigin.Name = "cmbTextureWriterOrigin";
            this.cmbTextureWriterOrigin.Size = new System.Drawing.Size(121, 23);
            this.cmbTextureWriterOrigin.TabIndex = 5;
            // 
            // chkIncludeWhiteAlpha
            // 
            this.chkIncludeWhiteAlpha.Location = new System.Drawing.Point(6, 82);
            this.chkIncludeWhiteAlpha.Name = "chkIncludeWhiteAlpha";
            this.chkIncludeWhiteAlpha.Size = new System.Drawing.Size(259, 24);
            this.chkIncludeWhiteAlpha.TabIndex = 4;
            this.chkIncludeWhiteAlpha.Text = "Include alpha channel when fully white";
            this.chkIncludeWhiteAlpha.UseVisualStyleBackColor = true;
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(285, 26);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(100, 23);
            this.label26.TabIndex = 3;
            this.label26.Text = "Default format";
            // 
            // cmbDefaultFormat
            // 
            this.cmbDefaultFormat.FormattingEnabled = true;
            this.cmbDefaultFormat.Location = new System.Drawing.Point(406, 23);
            this.cmbDefaultFormat.Name = "cmbDefaultFormat";
            this.cmbDefaultFormat.Size = new System.Drawing.Size(121, 23);
            this.cmbDefaultFormat.TabIndex = 2;
            // 
            // chkCompress
            // 
            this.chkCompress.Location = new System.Drawing.Point(6, 52);
            this.chkCompress.Name = "chkCompress";
            this.chkCompress.Size = new System.Drawing.Size(259, 24);
            this.chkCompress.TabIndex = 1;
            this.chkCompress.Text = "Compress texture";
            this.chkCompress.UseVisualStyleBackColor = true;
            // 
            // chkAddMipMap
            // 
            this.chkAddMipMap.Location = new System.Drawing.Point(6, 22);
            this.chkAddMipMap.Name = "chkAddMipMap";
            this.chkAddMipMap.Size = new System.Drawing.Size(190, 24);
            this.chkAddMipMap.TabIndex = 0;
            this.chkAddMipMap.Text = "Add mip maps";
            this.chkAddMipMap.UseVisualStyleBackColor = true;
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.chkPngDdsEquivalence);
            this.groupBox11.Controls.Add(this.cmdSearchPath);
            this.groupBox11.Controls.Add(this.txtSearchPath);
            this.groupBox11.Controls.Add(this.label24);
            this.groupBox11.Controls.Add(this.label23);
            this.groupBox11.Controls.Add(this.cmbTextureReaderOrigin);
            this.groupBox11.Controls.Add(this.chkDebugOutput);
            this.groupBox11.Controls.Add(this.chkBmpDdsEquivalence);
            this.groupBox11.Location = new System.Drawing.Point(8, 281);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Size = new System.Drawing.Size(562, 119);
            this.groupBox11.TabIndex = 2;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "Texture reader";
            // 
            // chkPngDdsEquivalence
            // 
            this.chkPngDdsEquivalence.Location = new System.Drawing.Point(6, 52);
            this.chkPngDdsEquivalence.Name = "chkPngDdsEquivalence";
            this.chkPngDdsEquivalence.Size = new System.Drawing.Size(190, 24);
            this.chkPngDdsEquivalence.TabIndex = 7;
            this.chkPngDdsEquivalence.Text = "PNG - DDS equivalance";
            this.chkPngDdsEquivalence.UseVisualStyleBackColor = true;
            // 
            // cmdSearchPath
            // 
            this.cmdSearchPath.Location = new System.Drawing.Point(501, 81);
            this.cmdSearchPath.Name = "cmdSearchPath";
            this.cmdSearchPath.Size = new System.Drawing.Size(55, 23);
            this.cmdSearchPath.TabIndex = 6;
            this.cmdSearchPath.Text = "Edit";
            this.cmdSearchPath.UseVisualStyleBackColor = true;
            this.cmdSearchPath.Click += new System.EventHandler(this.cmdSearchPath_Click);
            // 
            // txtSearchPath
            // 
            this.txtSearchPath.Location = new System.Drawing.Point(142, 82);
            this.txtSearchPath.Name = "txtSearchPath";
            this.txtSearchPath.Size = new System.Drawing.Size(353, 23);
            this.txtSearchPath.TabIndex = 5;
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(6, 85);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(130, 23);
            this.label24.TabIndex = 4;
            this.label24.Text = "Texture search path";
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(285, 26);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(100, 23);
            this.label23.TabIndex = 3;
            this.label23.Text = "Texture origin";
            // 
            // cmbTextureReaderOrigin
            // 
            this.cmbTextureReaderOrigin.FormattingEnabled = true;
            this.cmbTextureReaderOrigin.Location = new System.Drawing.Point(406, 23);
            this.cmbTextureReaderOrigin.Name = "cmbTextureReaderOrigin";
            this.cmbTextureReaderOrigin.Size = new System.Drawing.Size(121, 23);
            this.cmbTextureReaderOrigin.TabIndex = 2;
            // 
            // chkDebugOutput
            // 
            this.chkDebugOutput.Location = new System.Drawing.Point(285, 52);
            this.chkDebugOutput.Name = "chkDebugOutput";
            this.chkDebugOutput.Size = new System.Drawing.Size(190, 24);
            this.chkDebugOutput.TabIndex = 1;
            this.chkDebugOutput.Text = "Show debug log messages";
            this.chkDebugOutput.UseVisualStyleBackColor = true;
            // 
            // chkBmpDdsEquivalence
            // 
            this.chkBmpDdsEquivalence.Location = new System.Drawing.Point(6, 22);
            this.chkBmpDdsEquivalence.Name = "chkBmpDdsEquivalence";
            this.chkBmpDdsEquivalence.Size = new System.Drawing.Size(190, 24);
            this.chkBmpDdsEquivalence.TabIndex = 0;
            this.chkBmpDdsEquivalence.Text = "BMP - DDS equivalence";
            this.chkBmpDdsEquivalence.UseVisualStyleBackColor = true;
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.chkRemoveDoplicateExtensions);
            this.groupBox10.Location = new System.Drawing.Point(8, 215);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Size = new System.Drawing.Size(562, 60);
            this.groupBox10.TabIndex = 1;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Texture converter";
            // 
            // chkRemoveDoplicateExtensions
            // 
            this.chkRemoveDoplicateExtensions.Location = new System.Drawing.Point(6, 22);
            this.chkRemoveDoplicateExtensions.Name = "chkRemoveDoplicateExtensions";
            this.chkRemoveDoplicateExtensions.Size = new System.Drawing.Size(228, 24);
            this.chkRemoveDoplicateExtensions.TabIndex = 0;
            this.chkRemoveDoplicateExtensions.Text = "Remove duplicate extensions";
            this.chkRemoveDoplicateExtensions.UseVisualStyleBackColor = true;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.txtHardWinterSuffix);
            this.groupBox8.Controls.Add(this.label18);
            this.groupBox8.Controls.Add(this.txtWinterSuffix);
            this.groupBox8.Controls.Add(this.label19);
            this.groupBox8.Controls.Add(this.txtFallSuffix);
            this.groupBox8.Controls.Add(this.label20);
            this.groupBox8.Controls.Add(this.txtSummerSuffix);
            this.groupBox8.Controls.Add(this.label21);
            this.groupBox8.Controls.Add(this.txtSpringSuffix);
            this.groupBox8.Controls.Add(this.label22);
            this.groupBox8.Controls.Add(this.txtSpecularSuffix);
            this.groupBox8.Controls.Add(this.label17);
            this.groupBox8.Controls.Add(this.txtMetallicSuffix);
            this.groupBox8.Controls.Add(this.label16);
            this.groupBox8.Controls.Add(this.txtFresnelSuffix);
            this.groupBox8.Controls.Add(this.label15);
            this.groupBox8.Controls.Add(this.txtEmissiveTexture);
            this.groupBox8.Controls.Add(this.label14);
            this.groupBox8.Controls.Add(this.txtDetailSuffix);
            this.groupBox8.Controls.Add(this.label13);
            this.groupBox8.Controls.Add(this.txtBumpSuffix);
            this.groupBox8.Controls.Add(this.label12);
            this.groupBox8.Location = new System.Drawing.Point(8, 3);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(562, 206);
            this.groupBox8.TabIndex = 0;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Filename suffixes";
            // 
            // txtHardWinterSuffix
            // 
            this.txtHardWinterSuffix.Location = new System.Drawing.Point(406, 138);
            this.txtHardWinterSuffix.Name = "txtHardWinterSuffix";
            this.txtHardWinterSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtHardWinterSuffix.TabIndex = 21;
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(285, 141);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(115, 23);
            this.label18.TabIndex = 20;
            this.label18.Text = "Hard winter texture";
            // 
            // txtWinterSuffix
            // 
            this.txtWinterSuffix.Location = new System.Drawing.Point(406, 109);
            this.txtWinterSuffix.Name = "txtWinterSuffix";
            this.txtWinterSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtWinterSuffix.TabIndex = 19;
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(285, 112);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(100, 23);
            this.label19.TabIndex = 18;
            this.label19.Text = "Winter texture";
            // 
            // txtFallSuffix
            // 
            this.txtFallSuffix.Location = new System.Drawing.Point(406, 80);
            this.txtFallSuffix.Name = "txtFallSuffix";
            this.txtFallSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtFallSuffix.TabIndex = 17;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(285, 83);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(100, 23);
            this.label20.TabIndex = 16;
            this.label20.Text = "Fall texture";
            // 
            // txtSummerSuffix
            // 
            this.txtSummerSuffix.Location = new System.Drawing.Point(406, 51);
            this.txtSummerSuffix.Name = "txtSummerSuffix";
            this.txtSummerSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtSummerSuffix.TabIndex = 15;
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(285, 54);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(100, 23);
            this.label21.TabIndex = 14;
            this.label21.Text = "Summer texture";
            // 
            // txtSpringSuffix
            // 
            this.txtSpringSuffix.Location = new System.Drawing.Point(406, 22);
            this.txtSpringSuffix.Name = "txtSpringSuffix";
            this.txtSpringSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtSpringSuffix.TabIndex = 13;
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(285, 25);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(100, 23);
            this.label22.TabIndex = 12;
            this.label22.Text = "Spring texture";
            // 
            // txtSpecularSuffix
            // 
            this.txtSpecularSuffix.Location = new System.Drawing.Point(124, 167);
            this.txtSpecularSuffix.Name = "txtSpecularSuffix";
            this.txtSpecularSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtSpecularSuffix.TabIndex = 11;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(6, 170);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(100, 23);
            this.label17.TabIndex = 10;
            this.label17.Text = "Specular texture";
            // 
            // txtMetallicSuffix
            // 
            this.txtMetallicSuffix.Location = new System.Drawing.Point(124, 138);
            this.txtMetallicSuffix.Name = "txtMetallicSuffix";
            this.txtMetallicSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtMetallicSuffix.TabIndex = 9;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(6, 141);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(100, 23);
            this.label16.TabIndex = 8;
            this.label16.Text = "Metallic texture";
            // 
            // txtFresnelSuffix
            // 
            this.txtFresnelSuffix.Location = new System.Drawing.Point(124, 109);
            this.txtFresnelSuffix.Name = "txtFresnelSuffix";
            this.txtFresnelSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtFresnelSuffix.TabIndex = 7;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(6, 112);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(100, 23);
            this.label15.TabIndex = 6;
            this.label15.Text = "Fresnel texture";
            // 
            // txtEmissiveTexture
            // 
            this.txtEmissiveTexture.Location = new System.Drawing.Point(124, 80);
            this.txtEmissiveTexture.Name = "txtEmissiveTexture";
            this.txtEmissiveTexture.Size = new System.Drawing.Size(72, 23);
            this.txtEmissiveTexture.TabIndex = 5;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(6, 83);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(100, 23);
            this.label14.TabIndex = 4;
            this.label14.Text = "Emissive texture";
            // 
            // txtDetailSuffix
            // 
            this.txtDetailSuffix.Location = new System.Drawing.Point(124, 51);
            this.txtDetailSuffix.Name = "txtDetailSuffix";
            this.txtDetailSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtDetailSuffix.TabIndex = 3;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(6, 54);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(100, 23);
            this.label13.TabIndex = 2;
            this.label13.Text = "Detail texture";
            // 
            // txtBumpSuffix
            // 
            this.txtBumpSuffix.Location = new System.Drawing.Point(124, 22);
            this.txtBumpSuffix.Name = "txtBumpSuffix";
            this.txtBumpSuffix.Size = new System.Drawing.Size(72, 23);
            this.txtBumpSuffix.TabIndex = 1;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(6, 25);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(100, 23);
            this.label12.TabIndex = 0;
            this.label12.Text = "Bump texture";
            // 
            // tabSimulators
            // 
            this.tabSimulators.Controls.Add(this.groupBox20);
            this.tabSimulators.Location = new System.Drawing.Point(4, 24);
            this.tabSimulators.Name = "tabSimulators";
            this.tabSimulators.Size = new System.Drawing.Size(578, 706);
            this.tabSimulators.TabIndex = 3;
            this.tabSimulators.Text = "Simulators";
            this.tabSimulators.UseVisualStyleBackColor = true;
            // 
            // groupBox20
            // 
            this.groupBox20.Controls.Add(this.cmdMsfs24);
            this.groupBox20.Controls.Add(this.cmdMsfs20);
            this.groupBox20.Controls.Add(this.cmdP3d6);
            this.groupBox20.Controls.Add(this.cmdP3d5);
            this.groupBox20.Controls.Add(this.cmdP3d4);
            this.groupBox20.Controls.Add(this.cmdP3d3);
            this.groupBox20.Controls.Add(this.cmdP3d2);
            this.groupBox20.Controls.Add(this.cmdP3d1);
            this.groupBox20.Controls.Add(this.cmdFsx);
            this.groupBox20.Controls.Add(this.cmdFs2004);
            this.groupBox20.Controls.Add(this.txtMsfs24);
            this.groupBox20.Controls.Add(this.txtMsfs20);
            this.groupBox20.Controls.Add(this.txtP3d6);
            this.groupBox20.Controls.Add(this.txtP3d5);
            this.groupBox20.Controls.Add(this.txtP3d4);
            this.groupBox20.Controls.Add(this.txtP3d3);
            this.groupBox20.Controls.Add(this.txtP3d2);
            this.groupBox20.Controls.Add(this.txtP3d1);
            this.groupBox20.Controls.Add(this.txtFsx);
            this.groupBox20.Controls.Add(this.txtFs2004);
            this.groupBox20.Controls.Add(this.optMsfs24);
            this.groupBox20.Controls.Add(this.optMsfs20);
            this.groupBox20.Controls.Add(this.optP3d6);
            this.groupBox20.Controls.Add(this.optP3d5);
            this.groupBox20.Controls.Add(this.optP3d4);
            this.groupBox20.Controls.Add(this.optP3d3);
            this.groupBox20.Controls.Add(this.optP3d2);
            this.groupBox20.Controls.Add(this.optP3d1);
            this.groupBox20.Controls.Add(this.optFsx);
            this.groupBox20.Controls.Add(this.optFs2004);
            this.groupBox20.Location = new System.Drawing.Point(8, 3);
            this.groupBox20.Name = "groupBox20";
            this.groupBox20.Size = new System.Drawing.Size(562, 321);
            this.groupBox20.TabIndex = 39;
            this.groupBox20.TabStop = false;
            this.groupBox20.Text = "Paths";
            // 
            // cmdMsfs24
            // 
            this.cmdMsfs24.Location = new System.Drawing.Point(524, 285);
            this.cmdMsfs24.Name = "cmdMsfs24";
            this.cmdMsfs24.Size = new System.Drawing.Size(33, 23);
            this.cmdMsfs24.TabIndex = 67;
            this.cmdMsfs24.Text = "...";
            this.cmdMsfs24.UseVisualStyleBackColor = true;
            this.cmdMsfs24.Click += new System.EventHandler(this.cmdMsfs24_Click);
            // 
            // cmdMsfs20
            // 
            this.cmdMsfs20.Location = new System.Drawing.Point(524, 256);
            this.cmdMsfs20.Name = "cmdMsfs20";
            this.cmdMsfs20.Size = new System.Drawing.Size(33, 23);
            this.cmdMsfs20.TabIndex = 66;
            this.cmdMsfs20.Text = "...";
            this.cmdMsfs20.UseVisualStyleBackColor = true;
            this.cmdMsfs20.Click += new System.EventHandler(this.cmdMsfs20_Click);
            // 
            // cmdP3d6
            // 
            this.cmdP3d6.Location = new System.Drawing.Point(524, 227);
            this.cmdP3d6.Name = "cmdP3d6";
            this.cmdP3d6.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d6.TabIndex = 65;
            this.cmdP3d6.Text = "...";
            this.cmdP3d6.UseVisualStyleBackColor = true;
            this.cmdP3d6.Click += new System.EventHandler(this.cmdP3d6_Click);
            // 
            // cmdP3d5
            // 
            this.cmdP3d5.Location = new System.Drawing.Point(524, 198);
            this.cmdP3d5.Name = "cmdP3d5";
            this.cmdP3d5.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d5.TabIndex = 64;
            this.cmdP3d5.Text = "...";
            this.cmdP3d5.UseVisualStyleBackColor = true;
            this.cmdP3d5.Click += new System.EventHandler(this.cmdP3d5_Click);
            // 
            // cmdP3d4
            // 
            this.cmdP3d4.Location = new System.Drawing.Point(524, 168);
            this.cmdP3d4.Name = "cmdP3d4";
            this.cmdP3d4.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d4.TabIndex = 63;
            this.cmdP3d4.Text = "...";
            this.cmdP3d4.UseVisualStyleBackColor = true;
            this.cmdP3d4.Click += new System.EventHandler(this.cmdP3d4_Click);
            // 
            // cmdP3d3
            // 
            this.cmdP3d3.Location = new System.Drawing.Point(524, 139);
            this.cmdP3d3.Name = "cmdP3d3";
            this.cmdP3d3.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d3.TabIndex = 62;
            this.cmdP3d3.Text = "...";
            this.cmdP3d3.UseVisualStyleBackColor = true;
            this.cmdP3d3.Click += new System.EventHandler(this.cmdP3d3_Click);
            // 
            // cmdP3d2
            // 
            this.cmdP3d2.Location = new System.Drawing.Point(524, 110);
            this.cmdP3d2.Name = "cmdP3d2";
            this.cmdP3d2.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d2.TabIndex = 61;
            this.cmdP3d2.Text = "...";
            this.cmdP3d2.UseVisualStyleBackColor = true;
            this.cmdP3d2.Click += new System.EventHandler(this.cmdP3d2_Click);
            // 
            // cmdP3d1
            // 
            this.cmdP3d1.Location = new System.Drawing.Point(524, 82);
            this.cmdP3d1.Name = "cmdP3d1";
            this.cmdP3d1.Size = new System.Drawing.Size(33, 23);
            this.cmdP3d1.TabIndex = 60;
            this.cmdP3d1.Text = "...";
            this.cmdP3d1.UseVisualStyleBackColor = true;
            this.cmdP3d1.Click += new System.EventHandler(this.cmdP3d1_Click);
            // 
            // cmdFsx
            // 
            this.cmdFsx.Location = new System.Drawing.Point(524, 53);
            this.cmdFsx.Name = "cmdFsx";
            this.cmdFsx.Size = new System.Drawing.Size(33, 23);
            this.cmdFsx.TabIndex = 59;
            this.cmdFsx.Text = "...";
            this.cmdFsx.UseVisualStyleBackColor = true;
            this.cmdFsx.Click += new System.EventHandler(this.cmdFsx_Click);
            // 
            // cmdFs2004
            // 
            this.cmdFs2004.Location = new System.Drawing.Point(524, 24);
            this.cmdFs2004.Name = "cmdFs2004";
            this.cmdFs2004.Size = new System.Drawing.Size(33, 23);
            this.cmdFs2004.TabIndex = 58;
            this.cmdFs2004.Text = "...";
            this.cmdFs2004.UseVisualStyleBackColor = true;
            this.cmdFs2004.Click += new System.EventHandler(this.cmdFs2004_Click);
            // 
            // txtMsfs24
            // 
            this.txtMsfs24.Location = new System.Drawing.Point(116, 285);
            this.txtMsfs24.Name = "txtMsfs24";
            this.txtMsfs24.Size = new System.Drawing.Size(402, 23);
            this.txtMsfs24.TabIndex = 57;
            // 
            // txtMsfs20
            // 
            this.txtMsfs20.Location = new System.Drawing.Point(116, 256);
            this.txtMsfs20.Name = "txtMsfs20";
            this.txtMsfs20.Size = new System.Drawing.Size(402, 23);
            this.txtMsfs20.TabIndex = 56;
            // 
            // txtP3d6
            // 
            this.txtP3d6.Location = new System.Drawing.Point(116, 227);
            this.txtP3d6.Name = "txtP3d6";
            this.txtP3d6.Size = new System.Drawing.Size(402, 23);
            this.txtP3d6.TabIndex = 55;
            // 
            // txtP3d5
            // 
            this.txtP3d5.Location = new System.Drawing.Point(116, 198);
            this.txtP3d5.Name = "txtP3d5";
            this.txtP3d5.Size = new System.Drawing.Size(402, 23);
            this.txtP3d5.TabIndex = 54;
            // 
            // txtP3d4
            // 
            this.txtP3d4.Location = new System.Drawing.Point(116, 169);
            this.txtP3d4.Name = "txtP3d4";
            this.txtP3d4.Size = new System.Drawing.Size(402, 23);
            this.txtP3d4.TabIndex = 53;
            // 
            // txtP3d3
            // 
            this.txtP3d3.Location = new System.Drawing.Point(116, 140);
            this.txtP3d3.Name = "txtP3d3";
            this.txtP3d3.Size = new System.Drawing.Size(402, 23);
            this.txtP3d3.TabIndex = 52;
            // 
            // txtP3d2
            // 
            this.txtP3d2.Location = new System.Drawing.Point(116, 111);
            this.txtP3d2.Name = "txtP3d2";
            this.txtP3d2.Size = new System.Drawing.Size(402, 23);
            this.txtP3d2.TabIndex = 51;
            // 
            // txtP3d1
            // 
            this.txtP3d1.Location = new System.Drawing.Point(116, 82);
            this.txtP3d1.Name = "txtP3d1";
            this.txtP3d1.Size = new System.Drawing.Size(402, 23);
            this.txtP3d1.TabIndex = 50;
            // 
            // txtFsx
            // 
            this.txtFsx.Location = new System.Drawing.Point(116, 53);
            this.txtFsx.Name = "txtFsx";
            this.txtFsx.Size = new System.Drawing.Size(402, 23);
            this.txtFsx.TabIndex = 49;
            // 
            // txtFs2004
            // 
            this.txtFs2004.Location = new System.Drawing.Point(116, 24);
            this.txtFs2004.Name = "txtFs2004";
            this.txtFs2004.Size = new System.Drawing.Size(402, 23);
            this.txtFs2004.TabIndex = 48;
            // 
            // optMsfs24
            // 
            this.optMsfs24.Location = new System.Drawing.Point(6, 283);
            this.optMsfs24.Name = "optMsfs24";
            this.optMsfs24.Size = new System.Drawing.Size(104, 24);
            this.optMsfs24.TabIndex = 47;
            this.optMsfs24.Text = "MSFS 2024";
            this.optMsfs24.UseVisualStyleBackColor = true;
            // 
            // optMsfs20
            // 
            this.optMsfs20.Location = new System.Drawing.Point(6, 254);
            this.optMsfs20.Name = "optMsfs20";
            this.optMsfs20.Size = new System.Drawing.Size(104, 24);
            this.optMsfs20.TabIndex = 46;
            this.optMsfs20.Text = "MSFS 2020";
            this.optMsfs20.UseVisualStyleBackColor = true;
            // 
            // optP3d6
            // 
            this.optP3d6.Location = new System.Drawing.Point(6, 225);
            this.optP3d6.Name = "optP3d6";
            this.optP3d6.Size = new System.Drawing.Size(104, 24);
            this.optP3d6.TabIndex = 45;
            this.optP3d6.Text = "Prepar3D v6";
            this.optP3d6.UseVisualStyleBackColor = true;
            // 
            // optP3d5
            // 
            this.optP3d5.Location = new System.Drawing.Point(6, 196);
            this.optP3d5.Name = "optP3d5";
            this.optP3d5.Size = new System.Drawing.Size(104, 24);
            this.optP3d5.TabIndex = 44;
            this.optP3d5.Text = "Prepar3D v5";
            this.optP3d5.UseVisualStyleBackColor = true;
            // 
            // optP3d4
            // 
            this.optP3d4.Location = new System.Drawing.Point(6, 167);
            this.optP3d4.Name = "optP3d4";
            this.optP3d4.Size = new System.Drawing.Size(104, 24);
            this.optP3d4.TabIndex = 43;
            this.optP3d4.Text = "Prepar3D v4";
            this.optP3d4.UseVisualStyleBackColor = true;
            // 
            // optP3d3
            // 
            this.optP3d3.Location = new System.Drawing.Point(6, 138);
            this.optP3d3.Name = "optP3d3";
            this.optP3d3.Size = new System.Drawing.Size(104, 24);
            this.optP3d3.TabIndex = 42;
            this.optP3d3.Text = "Prepar3D v3";
            this.optP3d3.UseVisualStyleBackColor = true;
            // 
            // optP3d2
            // 
            this.optP3d2.Location = new System.Drawing.Point(6, 109);
            this.optP3d2.Name = "optP3d2";
            this.optP3d2.Size = new System.Drawing.Size(104, 24);
            this.optP3d2.TabIndex = 41;
            this.optP3d2.Text = "Prepar3D v2";
            this.optP3d2.UseVisualStyleBackColor = true;
            // 
            // optP3d1
            // 
            this.optP3d1.Location = new System.Drawing.Point(6, 80);
            this.optP3d1.Name = "optP3d1";
            this.optP3d1.Size = new System.Drawing.Size(104, 24);
            this.optP3d1.TabIndex = 40;
            this.optP3d1.Text = "Prepar3D v1";
            this.optP3d1.UseVisualStyleBackColor = true;
            // 
            // optFsx
            // 
            this.optFsx.Location = new System.Drawing.Point(6, 51);
            this.optFsx.Name = "optFsx";
            this.optFsx.Size = new System.Drawing.Size(104, 24);
            this.optFsx.TabIndex = 39;
            this.optFsx.Text = "FSX";
            this.optFsx.UseVisualStyleBackColor = true;
            // 
            // optFs2004
            // 
            this.optFs2004.Checked = true;
            this.optFs2004.Location = new System.Drawing.Point(6, 22);
            this.optFs2004.Name = "optFs2004";
            this.optFs2004.Size = new System.Drawing.Size(104, 24);
            this.optFs2004.TabIndex = 38;
            this.optFs2004.TabStop = true;
            this.optFs2004.Text = "FS2004";
            this.optFs2004.UseVisualStyleBackColor = true;
            // 
            // tabSdk
            // 
            this.tabSdk.Controls.Add(this.groupBox18);
            this.tabSdk.Controls.Add(this.groupBox17);
            this.tabSdk.Controls.Add(this.groupBox16);
            this.tabSdk.Controls.Add(this.groupBox15);
            this.tabSdk.Controls.Add(this.groupBox14);
            this.tabSdk.Controls.Add(this.groupBox3);
            this.tabSdk.Location = new System.Drawing.Point(4, 24);
            this.tabSdk.Name = "tabSdk";
            this.tabSdk.Size = new System.Drawing.Size(578, 706);
            this.tabSdk.TabIndex = 4;
            this.tabSdk.Text = "SDK";
            this.tabSdk.UseVisualStyleBackColor = true;
            // 
            // groupBox18
            // 
            this.groupBox18.Controls.Add(this.label40);
            this.groupBox18.Controls.Add(this.cmdAeroFlyConverter);
            this.groupBox18.Controls.Add(this.txtAeroFlyConverter);
            this.groupBox18.Location = new System.Drawing.Point(8, 639);
            this.groupBox18.Name = "groupBox18";
            this.groupBox18.Size = new System.Drawing.Size(562, 57);
            this.groupBox18.TabIndex = 5;
            this.groupBox18.TabStop = false;
            this.groupBox18.Text = "AeroFly FS2";
            // 
            // label40
            // 
            this.label40.Location = new System.Drawing.Point(6, 25);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(141, 23);
            this.label40.TabIndex = 37;
            this.label40.Text = "Converter tool";
            // 
            // cmdAeroFlyConverter
            // 
            this.cmdAeroFlyConverter.Location = new System.Drawing.Point(523, 21);
            this.cmdAeroFlyConverter.Name = "cmdAeroFlyConverter";
            this.cmdAeroFlyConverter.Size = new System.Drawing.Size(33, 23);
            this.cmdAeroFlyConverter.TabIndex = 36;
            this.cmdAeroFlyConverter.Text = "...";
            this.cmdAeroFlyConverter.UseVisualStyleBackColor = true;
            this.cmdAeroFlyConverter.Click += new System.EventHandler(this.cmdAeroFlyConverter_Click);
            // 
            // txtAeroFlyConverter
            // 
            this.txtAeroFlyConverter.Location = new System.Drawing.Point(147, 21);
            this.txtAeroFlyConverter.Name = "txtAeroFlyConverter";
            this.txtAeroFlyConverter.Size = new System.Drawing.Size(370, 23);
            this.txtAeroFlyConverter.TabIndex = 35;
            // 
            // groupBox17
            // 
            this.groupBox17.Controls.Add(this.label41);
            this.groupBox17.Controls.Add(this.cmdShp2Vec);
            this.groupBox17.Controls.Add(this.txtShp2Vec);
            this.groupBox17.Location = new System.Drawing.Point(8, 576);
            this.groupBox17.Name = "groupBox17";
            this.groupBox17.Size = new System.Drawing.Size(562, 57);
            this.groupBox17.TabIndex = 4;
            this.groupBox17.TabStop = false;
            this.groupBox17.Text = "Terrain compilers";
            // 
            // label41
            // 
            this.label41.Location = new System.Drawing.Point(6, 25);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(141, 23);
            this.label41.TabIndex = 37;
            this.label41.Text = "shp2vec";
            // 
            // cmdShp2Vec
            // 
            this.cmdShp2Vec.Location = new System.Drawing.Point(523, 21);
            this.cmdShp2Vec.Name = "cmdShp2Vec";
            this.cmdShp2Vec.Size = new System.Drawing.Size(33, 23);
            this.cmdShp2Vec.TabIndex = 36;
            this.cmdShp2Vec.Text = "...";
            this.cmdShp2Vec.UseVisualStyleBackColor = true;
            this.cmdShp2Vec.Click += new System.EventHandler(this.cmdShp2Vec_Click);
            // 
            // txtShp2Vec
            // 
            this.txtShp2Vec.Location = new System.Drawing.Point(147, 21);
            this.txtShp2Vec.Name = "txtShp2Vec";
            this.txtShp2Vec.Size = new System.Drawing.Size(370, 23);
            this.txtShp2Vec.TabIndex = 35;
            // 
            // groupBox16
            // 
            this.groupBox16.Controls.Add(this.label38);
            this.groupBox16.Controls.Add(this.cmdMsfs24PackageTool);
            this.groupBox16.Controls.Add(this.txtMsfs24PackageTool);
            this.groupBox16.Controls.Add(this.label39);
            this.groupBox16.Controls.Add(this.cmdMsfs20PackageTool);
            this.groupBox16.Controls.Add(this.txtMsfs20PackageTool);
            this.groupBox16.Location = new System.Drawing.Point(8, 472);
            this.groupBox16.Name = "groupBox16";
            this.groupBox16.Size = new System.Drawing.Size(562, 98);
            this.groupBox16.TabIndex = 3;
            this.groupBox16.TabStop = false;
            this.groupBox16.Text = "MSFS compilers";
            // 
            // label38
            // 
            this.label38.Location = new System.Drawing.Point(6, 54);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(141, 23);
            this.label38.TabIndex = 40;
            this.label38.Text = "MSFS 2024 package tool";
            // 
            // cmdMsfs24PackageTool
            // 
            this.cmdMsfs24PackageTool.Location = new System.Drawing.Point(523, 50);
            this.cmdMsfs24PackageTool.Name = "cmdMsfs24PackageTool";
            this.cmdMsfs24PackageTool.Size = new System.Drawing.Size(33, 23);
            this.cmdMsfs24PackageTool.TabIndex = 39;
            this.cmdMsfs24PackageTool.Text = "...";
            this.cmdMsfs24PackageTool.UseVisualStyleBackColor = true;
            this.cmdMsfs24PackageTool.Click += new System.EventHandler(this.cmdMsfs24PackageTool_Click);
            // 
            // txtMsfs24PackageTool
            // 
            this.txtMsfs24PackageTool.Location = new System.Drawing.Point(147, 50);
            this.txtMsfs24PackageTool.Name = "txtMsfs24PackageTool";
            this.txtMsfs24PackageTool.Size = new System.Drawing.Size(370, 23);
            this.txtMsfs24PackageTool.TabIndex = 38;
            // 
            // label39
            // 
            this.label39.Location = new System.Drawing.Point(6, 25);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(141, 23);
            this.label39.TabIndex = 37;
            this.label39.Text = "MSFS 2020 package tool";
            // 
            // cmdMsfs20PackageTool
            // 
            this.cmdMsfs20PackageTool.Location = new System.Drawing.Point(523, 21);
            this.cmdMsfs20PackageTool.Name = "cmdMsfs20PackageTool";
            this.cmdMsfs20PackageTool.Size = new System.Drawing.Size(33, 23);
            this.cmdMsfs20PackageTool.TabIndex = 36;
            this.cmdMsfs20PackageTool.Text = "...";
            this.cmdMsfs20PackageTool.UseVisualStyleBackColor = true;
            this.cmdMsfs20PackageTool.Click += new System.EventHandler(this.cmdMsfs20PackageTool_Click);
            // 
            // txtMsfs20PackageTool
            // 
            this.txtMsfs20PackageTool.Location = new System.Drawing.Point(147, 21);
            this.txtMsfs20PackageTool.Name = "txtMsfs20PackageTool";
            this.txtMsfs20PackageTool.Size = new System.Drawing.Size(370, 23);
            this.txtMsfs20PackageTool.TabIndex = 35;
            // 
            // groupBox15
            // 
            this.groupBox15.Controls.Add(this.label33);
            this.groupBox15.Controls.Add(this.cmdP3dv44BglComp);
            this.groupBox15.Controls.Add(this.txtP3dv44BglComp);
            this.groupBox15.Controls.Add(this.label34);
            this.groupBox15.Controls.Add(this.cmdP3dv4BglComp);
            this.groupBox15.Controls.Add(this.txtP3dv4BglComp);
            this.groupBox15.Controls.Add(this.label35);
            this.groupBox15.Controls.Add(this.cmdP3dv2BglComp);
            this.groupBox15.Controls.Add(this.txtP3dv2BglComp);
            this.groupBox15.Controls.Add(this.label36);
            this.groupBox15.Controls.Add(this.cmdFsxBglComp);
            this.groupBox15.Controls.Add(this.txtFsxBglComp);
            this.groupBox15.Controls.Add(this.label37);
            this.groupBox15.Controls.Add(this.cmdFs2004BglComp);
            this.groupBox15.Controls.Add(this.txtFs2004BglComp);
            this.groupBox15.Location = new System.Drawing.Point(8, 287);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.Size = new System.Drawing.Size(562, 179);
            this.groupBox15.TabIndex = 2;
            this.groupBox15.TabStop = false;
            this.groupBox15.Text = "BGL compilers";
            // 
            // label33
            // 
            this.label33.Location = new System.Drawing.Point(6, 142);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(141, 23);
            this.label33.TabIndex = 43;
            this.label33.Text = "P3D v4.4 BGLComp";
            // 
            // cmdP3dv44BglComp
            // 
            this.cmdP3dv44BglComp.Location = new System.Drawing.Point(523, 138);
            this.cmdP3dv44BglComp.Name = "cmdP3dv44BglComp";
            this.cmdP3dv44BglComp.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv44BglComp.TabIndex = 42;
            this.cmdP3dv44BglComp.Text = "...";
            this.cmdP3dv44BglComp.UseVisualStyleBackColor = true;
            this.cmdP3dv44BglComp.Click += new System.EventHandler(this.cmdP3dv44BglComp_Click);
            // 
            // txtP3dv44BglComp
            // 
            this.txtP3dv44BglComp.Location = new System.Drawing.Point(147, 138);
            this.txtP3dv44BglComp.Name = "txtP3dv44BglComp";
            this.txtP3dv44BglComp.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv44BglComp.TabIndex = 41;
            // 
            // label34
            // 
            this.label34.Location = new System.Drawing.Point(6, 113);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(141, 23);
            this.label34.TabIndex = 40;
            this.label34.Text = "P3D v4 BGLComp";
            // 
            // cmdP3dv4BglComp
            // 
            this.cmdP3dv4BglComp.Location = new System.Drawing.Point(523, 109);
            this.cmdP3dv4BglComp.Name = "cmdP3dv4BglComp";
            this.cmdP3dv4BglComp.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv4BglComp.TabIndex = 39;
            this.cmdP3dv4BglComp.Text = "...";
            this.cmdP3dv4BglComp.UseVisualStyleBackColor = true;
            this.cmdP3dv4BglComp.Click += new System.EventHandler(this.cmdP3dv4BglComp_Click);
            // 
            // txtP3dv4BglComp
            // 
            this.txtP3dv4BglComp.Location = new System.Drawing.Point(147, 109);
            this.txtP3dv4BglComp.Name = "txtP3dv4BglComp";
            this.txtP3dv4BglComp.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv4BglComp.TabIndex = 38;
            // 
            // label35
            // 
            this.label35.Location = new System.Drawing.Point(6, 84);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(126, 23);
            this.label35.TabIndex = 37;
            this.label35.Text = "P3D v2 BGLComp";
            // 
            // cmdP3dv2BglComp
            // 
            this.cmdP3dv2BglComp.Location = new System.Drawing.Point(523, 80);
            this.cmdP3dv2BglComp.Name = "cmdP3dv2BglComp";
            this.cmdP3dv2BglComp.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv2BglComp.TabIndex = 36;
            this.cmdP3dv2BglComp.Text = "...";
            this.cmdP3dv2BglComp.UseVisualStyleBackColor = true;
            this.cmdP3dv2BglComp.Click += new System.EventHandler(this.cmdP3dv2BglComp_Click);
            // 
            // txtP3dv2BglComp
            // 
            this.txtP3dv2BglComp.Location = new System.Drawing.Point(147, 80);
            this.txtP3dv2BglComp.Name = "txtP3dv2BglComp";
            this.txtP3dv2BglComp.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv2BglComp.TabIndex = 35;
            // 
            // label36
            // 
            this.label36.Location = new System.Drawing.Point(6, 55);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(141, 23);
            this.label36.TabIndex = 34;
            this.label36.Text = "FSX BGLComp";
            // 
            // cmdFsxBglComp
            // 
            this.cmdFsxBglComp.Location = new System.Drawing.Point(523, 51);
            this.cmdFsxBglComp.Name = "cmdFsxBglComp";
            this.cmdFsxBglComp.Size = new System.Drawing.Size(33, 23);
            this.cmdFsxBglComp.TabIndex = 33;
            this.cmdFsxBglComp.Text = "...";
            this.cmdFsxBglComp.UseVisualStyleBackColor = true;
            this.cmdFsxBglComp.Click += new System.EventHandler(this.cmdFsxBglComp_Click);
            // 
            // txtFsxBglComp
            // 
            this.txtFsxBglComp.Location = new System.Drawing.Point(147, 51);
            this.txtFsxBglComp.Name = "txtFsxBglComp";
            this.txtFsxBglComp.Size = new System.Drawing.Size(370, 23);
            this.txtFsxBglComp.TabIndex = 32;
            // 
            // label37
            // 
            this.label37.Location = new System.Drawing.Point(6, 26);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(126, 23);
            this.label37.TabIndex = 31;
            this.label37.Text = "FS2004 BGLComp";
            // 
            // cmdFs2004BglComp
            // 
            this.cmdFs2004BglComp.Location = new System.Drawing.Point(523, 22);
            this.cmdFs2004BglComp.Name = "cmdFs2004BglComp";
            this.cmdFs2004BglComp.Size = new System.Drawing.Size(33, 23);
            this.cmdFs2004BglComp.TabIndex = 30;
            this.cmdFs2004BglComp.Text = "...";
            this.cmdFs2004BglComp.UseVisualStyleBackColor = true;
            this.cmdFs2004BglComp.Click += new System.EventHandler(this.cmdFs2004BglComp_Click);
            // 
            // txtFs2004BglComp
            // 
            this.txtFs2004BglComp.Location = new System.Drawing.Point(147, 22);
            this.txtFs2004BglComp.Name = "txtFs2004BglComp";
            this.txtFs2004BglComp.Size = new System.Drawing.Size(370, 23);
            this.txtFs2004BglComp.TabIndex = 29;
            // 
            // groupBox14
            // 
            this.groupBox14.Controls.Add(this.label32);
            this.groupBox14.Controls.Add(this.cmdP3dv44XtoMdl);
            this.groupBox14.Controls.Add(this.txtP3dv44XtoMdl);
            this.groupBox14.Controls.Add(this.label30);
            this.groupBox14.Controls.Add(this.cmdP3dv4XtoMdl);
            this.groupBox14.Controls.Add(this.txtP3dv4XtoMdl);
            this.groupBox14.Controls.Add(this.label31);
            this.groupBox14.Controls.Add(this.cmdP3dv2XtoMdl);
            this.groupBox14.Controls.Add(this.txtP3dv2XtoMdl);
            this.groupBox14.Controls.Add(this.label28);
            this.groupBox14.Controls.Add(this.cmdFsxXtoMdl);
            this.groupBox14.Controls.Add(this.txtFsxXtoMdl);
            this.groupBox14.Controls.Add(this.label29);
            this.groupBox14.Controls.Add(this.cmdFs2004MakeMdl);
            this.groupBox14.Controls.Add(this.txtFs2004MakeMdl);
            this.groupBox14.Location = new System.Drawing.Point(8, 102);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.Size = new System.Drawing.Size(562, 179);
            this.groupBox14.TabIndex = 1;
            this.groupBox14.TabStop = false;
            this.groupBox14.Text = "MDL compilers";
            // 
            // label32
            // 
            this.label32.Location = new System.Drawing.Point(6, 142);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(141, 23);
            this.label32.TabIndex = 43;
            this.label32.Text = "P3D v4.4 XtoMDL";
            // 
            // cmdP3dv44XtoMdl
            // 
            this.cmdP3dv44XtoMdl.Location = new System.Drawing.Point(523, 138);
            this.cmdP3dv44XtoMdl.Name = "cmdP3dv44XtoMdl";
            this.cmdP3dv44XtoMdl.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv44XtoMdl.TabIndex = 42;
            this.cmdP3dv44XtoMdl.Text = "...";
            this.cmdP3dv44XtoMdl.UseVisualStyleBackColor = true;
            this.cmdP3dv44XtoMdl.Click += new System.EventHandler(this.cmdP3dv44XtoMdl_Click);
            // 
            // txtP3dv44XtoMdl
            // 
            this.txtP3dv44XtoMdl.Location = new System.Drawing.Point(147, 138);
            this.txtP3dv44XtoMdl.Name = "txtP3dv44XtoMdl";
            this.txtP3dv44XtoMdl.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv44XtoMdl.TabIndex = 41;
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(6, 113);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(141, 23);
            this.label30.TabIndex = 40;
            this.label30.Text = "P3D v4 XtoMDL";
            // 
            // cmdP3dv4XtoMdl
            // 
            this.cmdP3dv4XtoMdl.Location = new System.Drawing.Point(523, 109);
            this.cmdP3dv4XtoMdl.Name = "cmdP3dv4XtoMdl";
            this.cmdP3dv4XtoMdl.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv4XtoMdl.TabIndex = 39;
            this.cmdP3dv4XtoMdl.Text = "...";
            this.cmdP3dv4XtoMdl.UseVisualStyleBackColor = true;
            this.cmdP3dv4XtoMdl.Click += new System.EventHandler(this.cmdP3dv4XtoMdl_Click);
            // 
            // txtP3dv4XtoMdl
            // 
            this.txtP3dv4XtoMdl.Location = new System.Drawing.Point(147, 109);
            this.txtP3dv4XtoMdl.Name = "txtP3dv4XtoMdl";
            this.txtP3dv4XtoMdl.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv4XtoMdl.TabIndex = 38;
            // 
            // label31
            // 
            this.label31.Location = new System.Drawing.Point(6, 84);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(126, 23);
            this.label31.TabIndex = 37;
            this.label31.Text = "P3D v2 XtoMDL";
            // 
            // cmdP3dv2XtoMdl
            // 
            this.cmdP3dv2XtoMdl.Location = new System.Drawing.Point(523, 80);
            this.cmdP3dv2XtoMdl.Name = "cmdP3dv2XtoMdl";
            this.cmdP3dv2XtoMdl.Size = new System.Drawing.Size(33, 23);
            this.cmdP3dv2XtoMdl.TabIndex = 36;
            this.cmdP3dv2XtoMdl.Text = "...";
            this.cmdP3dv2XtoMdl.UseVisualStyleBackColor = true;
            this.cmdP3dv2XtoMdl.Click += new System.EventHandler(this.cmdP3dv2XtoMdl_Click);
            // 
            // txtP3dv2XtoMdl
            // 
            this.txtP3dv2XtoMdl.Location = new System.Drawing.Point(147, 80);
            this.txtP3dv2XtoMdl.Name = "txtP3dv2XtoMdl";
            this.txtP3dv2XtoMdl.Size = new System.Drawing.Size(370, 23);
            this.txtP3dv2XtoMdl.TabIndex = 35;
            // 
            // label28
            // 
            this.label28.Location = new System.Drawing.Point(6, 55);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(141, 23);
            this.label28.TabIndex = 34;
            this.label28.Text = "FSX XtoMDL";
            // 
            // cmdFsxXtoMdl
            // 
            this.cmdFsxXtoMdl.Location = new System.Drawing.Point(523, 51);
            this.cmdFsxXtoMdl.Name = "cmdFsxXtoMdl";
            this.cmdFsxXtoMdl.Size = new System.Drawing.Size(33, 23);
            this.cmdFsxXtoMdl.TabIndex = 33;
            this.cmdFsxXtoMdl.Text = "...";
            this.cmdFsxXtoMdl.UseVisualStyleBackColor = true;
            this.cmdFsxXtoMdl.Click += new System.EventHandler(this.cmdFsxXtoMdl_Click);
            // 
            // txtFsxXtoMdl
            // 
            this.txtFsxXtoMdl.Location = new System.Drawing.Point(147, 51);
            this.txtFsxXtoMdl.Name = "txtFsxXtoMdl";
            this.txtFsxXtoMdl.Size = new System.Drawing.Size(370, 23);
            this.txtFsxXtoMdl.TabIndex = 32;
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(6, 26);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(126, 23);
            this.label29.TabIndex = 31;
            this.label29.Text = "FS2004 MakeMDL";
            // 
            // cmdFs2004MakeMdl
            // 
            this.cmdFs2004MakeMdl.Location = new System.Drawing.Point(523, 22);
            this.cmdFs2004MakeMdl.Name = "cmdFs2004MakeMdl";
            this.cmdFs2004MakeMdl.Size = new System.Drawing.Size(33, 23);
            this.cmdFs2004MakeMdl.TabIndex = 30;
            this.cmdFs2004MakeMdl.Text = "...";
            this.cmdFs2004MakeMdl.UseVisualStyleBackColor = true;
            this.cmdFs2004MakeMdl.Click += new System.EventHandler(this.cmdFs2004MakeMdl_Click);
            // 
            // txtFs2004MakeMdl
            // 
            this.txtFs2004MakeMdl.Location = new System.Drawing.Point(147, 22);
            this.txtFs2004MakeMdl.Name = "txtFs2004MakeMdl";
            this.txtFs2004MakeMdl.Size = new System.Drawing.Size(370, 23);
            this.txtFs2004MakeMdl.TabIndex = 29;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.cmdModelDefXml);
            this.groupBox3.Controls.Add(this.txtModelDefXml);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.cmdMakeMdlPartsXml);
            this.groupBox3.Controls.Add(this.txtMakeMdlPartsXml);
            this.groupBox3.Location = new System.Drawing.Point(8, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(562, 93);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Model part definitions";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 55);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(141, 23);
            this.label3.TabIndex = 34;
            this.label3.Text = "XtoMDL ModelDef XML";
            // 
            // cmdModelDefXml
            // 
            this.cmdModelDefXml.Location = new System.Drawing.Point(523, 51);
            this.cmdModelDefXml.Name = "cmdModelDefXml";
            this.cmdModelDefXml.Size = new System.Drawing.Size(33, 23);
            this.cmdModelDefXml.TabIndex = 33;
            this.cmdModelDefXml.Text = "...";
            this.cmdModelDefXml.UseVisualStyleBackColor = true;
            this.cmdModelDefXml.Click += new System.EventHandler(this.CmdModelDefXmlClick);
            // 
            // txtModelDefXml
            // 
            this.txtModelDefXml.Location = new System.Drawing.Point(147, 51);
            this.txtModelDefXml.Name = "txtModelDefXml";
            this.txtModelDefXml.Size = new System.Drawing.Size(370, 23);
            this.txtModelDefXml.TabIndex = 32;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(126, 23);
            this.label2.TabIndex = 31;
            this.label2.Text = "MakeMDL parts XML";
            // 
            // cmdMakeMdlPartsXml
            // 
            this.cmdMakeMdlPartsXml.Location = new System.Drawing.Point(523, 22);
            this.cmdMakeMdlPartsXml.Name = "cmdMakeMdlPartsXml";
            this.cmdMakeMdlPartsXml.Size = new System.Drawing.Size(33, 23);
            this.cmdMakeMdlPartsXml.TabIndex = 30;
            this.cmdMakeMdlPartsXml.Text = "...";
            this.cmdMakeMdlPartsXml.UseVisualStyleBackColor = true;
            this.cmdMakeMdlPartsXml.Click += new System.EventHandler(this.cmdMakeMdlPartsXml_Click);
            // 
            // txtMakeMdlPartsXml
            // 
            this.txtMakeMdlPartsXml.Location = new System.Drawing.Point(147, 22);
            this.txtMakeMdlPartsXml.Name = "txtMakeMdlPartsXml";
            this.txtMakeMdlPartsXml.Size = new System.Drawing.Size(370, 23);
            this.txtMakeMdlPartsXml.TabIndex = 29;
            // 
            // numEmptyAnimationThreshold
            // 
            this.numEmptyAnimationThreshold.DecimalPlaces = 6;
            this.numEmptyAnimationThreshold.Location = new System.Drawing.Point(248, 111);
            this.numEmptyAnimationThreshold.Name = "numEmptyAnimationThreshold";
            this.numEmptyAnimationThreshold.Size = new System.Drawing.Size(85, 23);
            this.numEmptyAnimationThreshold.TabIndex = 7;
            // 
            // label42
            // 
            this.label42.Location = new System.Drawing.Point(6, 113);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(210, 23);
            this.label42.TabIndex = 6;
            this.label42.Text = "Empty animation threshold";
            // 
            // numEmptyAnimationThresholdVector
            // 
            this.numEmptyAnimationThresholdVector.DecimalPlaces = 6;
            this.numEmptyAnimationThresholdVector.Location = new System.Drawing.Point(248, 140);
            this.numEmptyAnimationThresholdVector.Name = "numEmptyAnimationThresholdVector";
            this.numEmptyAnimationThresholdVector.Size = new System.Drawing.Size(85, 23);
            this.numEmptyAnimationThresholdVector.TabIndex = 9;
            // 
            // label43
            // 
            this.label43.Location = new System.Drawing.Point(6, 142);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(210, 23);
            this.label43.TabIndex = 8;
            this.label43.Text = "Empty animation threshold vector";
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 759);
            this.MaximumSize = new System.Drawing.Size(625, 810);
            this.MinimumSize = new System.Drawing.Size(625, 300);
            this.Controls.Add(this.tabOptions);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Text = "Options";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabOptions.ResumeLayout(false);
            this.tabApplication.ResumeLayout(false);
            this.groupBox19.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numUndoMemory)).EndInit();
            this.tabObject.ResumeLayout(false);
            this.tabObject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDefaultLod)).EndInit();
            this.tabProcessing.ResumeLayout(false);
            this.groupBox13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numAlphaThreshold)).EndInit();
            this.groupBox9.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numLodFov)).EndInit();
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numSmoothSplitDotThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmoothAngleThreshold)).EndInit();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numSmallTriangleLimit)).EndInit();
            this.tabTextures.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox11.ResumeLayout(false);
            this.groupBox11.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.tabSimulators.ResumeLayout(false);
            this.groupBox20.ResumeLayout(false);
            this.groupBox20.PerformLayout();
            this.tabSdk.ResumeLayout(false);
            this.groupBox18.ResumeLayout(false);
            this.groupBox18.PerformLayout();
            this.groupBox17.ResumeLayout(false);
            this.groupBox17.PerformLayout();
            this.groupBox16.ResumeLayout(false);
            this.groupBox16.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox15.PerformLayout();
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numEmptyAnimationThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEmptyAnimationThresholdVector)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
