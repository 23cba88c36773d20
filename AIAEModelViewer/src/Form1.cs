/*
 * Hosts a 3D model viewer: a renderer control filling the window, a status strip with model
 * counts, info dialogs, view-direction items and a background colour picker. The constructor
 * builds one TextureCache that is shared by the object reader and the renderer control, and then
 * registers the form with EventDistributor.Instance. A model path comes from the first
 * command-line argument or from the Load MDL dialog and goes to AllObjectReader.Read. Models
 * arrive through OnObjectChanged, which stores currentObject, fills the labels, stops the spinners
 * and applies any pending livery held in LoadTexture. The info, livery and view handlers then work
 * on currentObject, and raising ObjectChanged tells other listeners about a clear or a livery
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AIAEModelViewer.My;
using AIAEModelViewer.My.Resources;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.Object.Renderer;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Utils.Error;
using EvviRex.Utils.FS;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MRG.Controls.UI;
using Color = System.Drawing.Color;

namespace AIAEModelViewer;

[DesignerGenerated]
public partial class Form1 : Form, ITransmitObjectChanged, IReceiveObjectChanged
{
	/// <summary>
	/// Dispose releases this container only when it is not null and disposing is true.
	/// </summary>
	private IContainer components;

	/// <summary>
	/// Built in the constructor from ObjectReaderFactory. The same instance is handed to the
	/// renderer control and is also exposed as ThisObjectReader_AllObjectReader.
	/// </summary>
	private AllObjectReader reader;

	/// <summary>
	/// The last value received by OnObjectChanged, cast with "as". It is null before any model
	/// arrives and again whenever a null or non-ObjectModel object is passed in. The LOD, texture
	/// and livery handlers check it before use.
	/// </summary>
	private ObjectModel currentObject;

	/// <summary>
	/// Public alias of reader. Form1_Load and LoadMDLToolStripMenuItem_Click start reads through
	/// this field.
	/// </summary>
	public AllObjectReader ThisObjectReader_AllObjectReader;

	/// <summary>
	/// Created in the constructor. The colour handler sets BackgroundColor through the type name
	/// rather than through this instance.
	/// </summary>
	public Renderer3DSettingsWrapper ThisObjectRenderer_Renderer3DSettings;

	/// <summary>
	/// Created in the constructor with UpAxis.FS. It is a separate object from currentObject, which
	/// holds the models received through OnObjectChanged.
	/// </summary>
	public ObjectModel ThisObjectModel3D_ObjectModel;

	/// <summary>
	/// A LoadingCircle created in the constructor. It is a different object from the loadingCircle
	/// control that InitializeComponent adds to the form.
	/// </summary>
	public LoadingCircle ThisProgress;

	/// <summary>
	/// Index 0 is the model path that Form1_Load reads, and index 1 is the livery stored in
	/// LoadTexture. Any further entries are ignored.
	/// </summary>
	public ReadOnlyCollection<string> CommandLineArgs;

	/// <summary>
	/// Being const, this value is compiled into any caller that reads it, so changing it needs
	/// those callers rebuilt.
	/// </summary>
	public const string AppVer = "1.0.3";

	/// <summary>
	/// Pending livery name. OnObjectChanged applies it to the next non-null model and then resets
	/// it to null.
	/// </summary>
	private string LoadTexture;

	/// <summary>
	/// Backing delegate for the ObjectChanged event. It is null while nothing is subscribed, so
	/// every place that raises it copies it and checks for null first.
	/// </summary>
	private ObjectChanged ObjectChangedEvent;

	/// <summary>
	/// Controls that need no click handler use plain auto-properties. Their setters are
	/// Synchronized, so an assignment locks on the form instance.
	/// </summary>
	[field: AccessedThroughProperty("StatusStrip1")]
	internal virtual StatusStrip StatusStrip1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_SetColor")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_SetColor { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ColorDialog1")]
	internal virtual ColorDialog ColorDialog1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("OpenFileDialog1")]
	internal virtual OpenFileDialog OpenFileDialog1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_LODInfo")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_LODInfo { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_TextureInfo")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_TextureInfo { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_Model")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_Model { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripDropDownButton_SetViewMode")]
	internal virtual ToolStripDropDownButton ToolStripDropDownButton_SetViewMode { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_FreeRotate")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_FreeRotate { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewTop")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewTop { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewBottom")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewBottom { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewLeft")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewLeft { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewRight")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewRight { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewFront")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewFront { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripMenuItem_ViewBack")]
	internal virtual ToolStripMenuItem ToolStripMenuItem_ViewBack { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_AboutViewer")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_AboutViewer { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	/// <summary>
	/// The strip-sized spinner. Its inner control is activated together with loadingCircle and
	/// stopped together with it.
	/// </summary>
	[field: AccessedThroughProperty("loadingCircleToolStripMenuItem1")]
	private LoadingCircleToolStripMenuItem loadingCircleToolStripMenuItem1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	/// <summary>
	/// The large spinner placed on the form. It is made visible during a load and hidden again in
	/// OnObjectChanged.
	/// </summary>
	[field: AccessedThroughProperty("loadingCircle")]
	private LoadingCircle loadingCircle { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	/// <summary>
	/// Created in InitializeComponent and docked to fill the client area. The constructor calls
	/// InitializeHandlers on it afterwards, so it must exist by then.
	/// </summary>
	[field: AccessedThroughProperty("Renderer3DControl1")]
	private Renderer3DControl Renderer3DControl1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_LODs")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_LODs { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripStatusLabel_Textures")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel_Textures { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("ToolStripDropDownButton1")]
	internal virtual ToolStripDropDownButton ToolStripDropDownButton1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("OpenMDLToolStripMenuItem")]
	internal virtual ToolStripMenuItem OpenMDLToolStripMenuItem { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[field: AccessedThroughProperty("TestLiveryToolStripMenuItem")]
	internal virtual ToolStripMenuItem TestLiveryToolStripMenuItem { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	/// <summary>
	/// Backing field for the property below, whose setter moves the click handler from the old
	/// label to the new one.
	/// </summary>
	[AccessedThroughProperty("ToolStripStatusLabel1_SetColor")]
	private ToolStripStatusLabel _ToolStripStatusLabel1_SetColor;

	/// <summary>
	/// Unhooks the click handler from the old label before hooking it to the new one. Replacing the
	/// control then neither leaves the old one firing nor subscribes the handler twice.
	/// </summary>
	internal virtual ToolStripStatusLabel ToolStripStatusLabel1_SetColor
	{
		get
		{
			return _ToolStripStatusLabel1_SetColor;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// The handler is built once so the same delegate instance is removed and added.
			EventHandler handler = ToolStripStatusLabel1_SetColor_Click;
			// The old label is read before the field is overwritten, so the handler can still be
			// removed from it.
			ToolStripStatusLabel item = _ToolStripStatusLabel1_SetColor;
			if (item != null)
			{
				item.Click -= handler;
			}
			// Assigning null only unhooks the handler, because the add step is skipped for a null
			// item.
			_ToolStripStatusLabel1_SetColor = value;
			item = _ToolStripStatusLabel1_SetColor;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	/// <summary>
	/// OnObjectChanged sets this to the count followed by " LODs", and
	/// LoadMDLToolStripMenuItem_Click resets it to "0 LODs".
	/// </summary>
	[field: AccessedThroughProperty("ToolStripStatusLabel2_LodCounter")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel2_LodCounter { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[AccessedThroughProperty("ToolStripStatusLabel3_LodInfo")]
	private ToolStripStatusLabel _ToolStripStatusLabel3_LodInfo;

	/// <summary>
	/// Uses the same unhook-then-hook setter as ToolStripStatusLabel1_SetColor, bound to
	/// ToolStripStatusLabel3_LodInfo_Click.
	/// </summary>
	internal virtual ToolStripStatusLabel ToolStripStatusLabel3_LodInfo
	{
		get
		{
			return _ToolStripStatusLabel3_LodInfo;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = ToolStripStatusLabel3_LodInfo_Click;
			ToolStripStatusLabel item = _ToolStripStatusLabel3_LodInfo;
			if (item != null)
			{
				item.Click -= handler;
			}
			_ToolStripStatusLabel3_LodInfo = value;
			item = _ToolStripStatusLabel3_LodInfo;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	/// <summary>
	/// OnObjectChanged sets this from TextureList.Count, and a new load resets it to "0 Textures".
	/// </summary>
	[field: AccessedThroughProperty("ToolStripStatusLabel4_TextureCounter")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel4_TextureCounter { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[AccessedThroughProperty("ToolStripStatusLabel5_TextureInfo")]
	private ToolStripStatusLabel _ToolStripStatusLabel5_TextureInfo;

	/// <summary>
	/// Uses the same swap pattern, bound to ToolStripStatusLabel5_TextureInfo_Click.
	/// </summary>
	internal virtual ToolStripStatusLabel ToolStripStatusLabel5_TextureInfo
	{
		get
		{
			return _ToolStripStatusLabel5_TextureInfo;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = ToolStripStatusLabel5_TextureInfo_Click;
			ToolStripStatusLabel item = _ToolStripStatusLabel5_TextureInfo;
			if (item != null)
			{
				item.Click -= handler;
			}
			_ToolStripStatusLabel5_TextureInfo = value;
			item = _ToolStripStatusLabel5_TextureInfo;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[field: AccessedThroughProperty("ToolStripSplitButton1_SetViewMode")]
	internal virtual ToolStripSplitButton ToolStripSplitButton1_SetViewMode { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	/// <summary>
	/// Shows the model name followed by ".mdl", or "no model" after a reset. Spring lets it take
	/// the free width in the strip.
	/// </summary>
	[field: AccessedThroughProperty("ToolStripStatusLabel6_ModelInfo")]
	internal virtual ToolStripStatusLabel ToolStripStatusLabel6_ModelInfo { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[AccessedThroughProperty("ToolStripStatusLabel7_AboutViewer")]
	private ToolStripStatusLabel _ToolStripStatusLabel7_AboutViewer;

	/// <summary>
	/// Uses the same swap pattern, bound to the About handler.
	/// </summary>
	internal virtual ToolStripStatusLabel ToolStripStatusLabel7_AboutViewer
	{
		get
		{
			return _ToolStripStatusLabel7_AboutViewer;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = ToolStripStatusLabel7_AboutViewer_Click;
			ToolStripStatusLabel item = _ToolStripStatusLabel7_AboutViewer;
			if (item != null)
			{
				item.Click -= handler;
			}
			_ToolStripStatusLabel7_AboutViewer = value;
			item = _ToolStripStatusLabel7_AboutViewer;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	/// <summary>
	/// Hidden by InitializeComponent. Form1_Load makes it visible only when no command-line
	/// arguments were given.
	/// </summary>
	[field: AccessedThroughProperty("ToolStripSplitButton2_Debug")]
	internal virtual ToolStripSplitButton ToolStripSplitButton2_Debug { get; [MethodImpl(MethodImplOptions.Synchronized)]
	set; }

	[AccessedThroughProperty("BackViewToolStripMenuItem")]
	private ToolStripMenuItem _BackViewToolStripMenuItem;

	/// <summary>
	/// Each view item from here on uses the same setter pattern, so each click handler stays
	/// attached to exactly one current item.
	/// </summary>
	internal virtual ToolStripMenuItem BackViewToolStripMenuItem
	{
		get
		{
			return _BackViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = BackViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _BackViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_BackViewToolStripMenuItem = value;
			item = _BackViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("FrontViewToolStripMenuItem")]
	private ToolStripMenuItem _FrontViewToolStripMenuItem;

	internal virtual ToolStripMenuItem FrontViewToolStripMenuItem
	{
		get
		{
			return _FrontViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = FrontViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _FrontViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_FrontViewToolStripMenuItem = value;
			item = _FrontViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("RightViewToolStripMenuItem")]
	private ToolStripMenuItem _RightViewToolStripMenuItem;

	internal virtual ToolStripMenuItem RightViewToolStripMenuItem
	{
		get
		{
			return _RightViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = RightViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _RightViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_RightViewToolStripMenuItem = value;
			item = _RightViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("LeftViewToolStripMenuItem")]
	private ToolStripMenuItem _LeftViewToolStripMenuItem;

	internal virtual ToolStripMenuItem LeftViewToolStripMenuItem
	{
		get
		{
			return _LeftViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = LeftViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _LeftViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_LeftViewToolStripMenuItem = value;
			item = _LeftViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("BottomViewToolStripMenuItem")]
	private ToolStripMenuItem _BottomViewToolStripMenuItem;

	internal virtual ToolStripMenuItem BottomViewToolStripMenuItem
	{
		get
		{
			return _BottomViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = BottomViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _BottomViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_BottomViewToolStripMenuItem = value;
			item = _BottomViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("TopViewToolStripMenuItem")]
	private ToolStripMenuItem _TopViewToolStripMenuItem;

	internal virtual ToolStripMenuItem TopViewToolStripMenuItem
	{
		get
		{
			return _TopViewToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = TopViewToolStripMenuItem_Click;
			ToolStripMenuItem item = _TopViewToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_TopViewToolStripMenuItem = value;
			item = _TopViewToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("FreeRotateToolStripMenuItem")]
	private ToolStripMenuItem _FreeRotateToolStripMenuItem;

	internal virtual ToolStripMenuItem FreeRotateToolStripMenuItem
	{
		get
		{
			return _FreeRotateToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = FreeRotateToolStripMenuItem_Click;
			ToolStripMenuItem item = _FreeRotateToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_FreeRotateToolStripMenuItem = value;
			item = _FreeRotateToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("TestTextureToolStripMenuItem")]
	private ToolStripMenuItem _TestTextureToolStripMenuItem;

	internal virtual ToolStripMenuItem TestTextureToolStripMenuItem
	{
		get
		{
			return _TestTextureToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = TestTextureToolStripMenuItem_Click;
			ToolStripMenuItem item = _TestTextureToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_TestTextureToolStripMenuItem = value;
			item = _TestTextureToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	[AccessedThroughProperty("LoadMDLToolStripMenuItem")]
	private ToolStripMenuItem _LoadMDLToolStripMenuItem;

	internal virtual ToolStripMenuItem LoadMDLToolStripMenuItem
	{
		get
		{
			return _LoadMDLToolStripMenuItem;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = LoadMDLToolStripMenuItem_Click;
			ToolStripMenuItem item = _LoadMDLToolStripMenuItem;
			if (item != null)
			{
				item.Click -= handler;
			}
			_LoadMDLToolStripMenuItem = value;
			item = _LoadMDLToolStripMenuItem;
			if (item != null)
			{
				item.Click += handler;
			}
		}
	}

	/// <summary>
	/// Add and remove are synchronized on the form instance. Delegate.Combine and Delegate.Remove
	/// return new delegates, so a copy taken before raising the event is not changed by later
	/// subscriptions.
	/// </summary>
	public event ObjectChanged ObjectChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			// Combining with a null delegate gives back the other operand, so the first subscriber
			// simply becomes the field's value.
			ObjectChangedEvent = (ObjectChanged)Delegate.Combine(ObjectChangedEvent, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			// Removing a delegate that is not subscribed leaves the field as it is. Removing the
			// last subscriber sets it back to null.
			ObjectChangedEvent = (ObjectChanged)Delegate.Remove(ObjectChangedEvent, value);
		}
	}

	/// <summary>
	/// FormClosing and Load are attached before InitializeComponent. The click handlers are
	/// attached inside InitializeComponent through the property setters when each control is
	/// assigned.
	/// </summary>
	public Form1()
	{
		this.FormClosing += new FormClosingEventHandler(Form1_FormClosing);
		Load += Form1_Load;
		// The same cache instance goes to the processor factory, to the reader factory and, after
		// InitializeComponent, to the renderer control.
		TextureCache textureCache = new TextureCache(new AllTextureReader(), new DdsLoader(), new TextureSearcher());
		// CreateAllReader's result is cast to AllObjectReader. An instance of any other type would
		// throw InvalidCastException here.
		reader = (AllObjectReader)new ObjectReaderFactory(new ObjectProcessorFactory(textureCache), textureCache).CreateAllReader();
		ThisObjectReader_AllObjectReader = reader;
		ThisObjectRenderer_Renderer3DSettings = new Renderer3DSettingsWrapper();
		ThisObjectModel3D_ObjectModel = new ObjectModel(UpAxis.FS);
		ThisProgress = new LoadingCircle();
		// The command line arguments are captured once, when the form is constructed.
		CommandLineArgs = MyProject.Application.CommandLineArgs;
		// Must come before InitializeHandlers, because Renderer3DControl1 is still null until
		// InitializeComponent creates it.
		InitializeComponent();
		// Hands the renderer the same cache and reader that the form uses, together with new
		// error-handler and state objects.
		Renderer3DControl1.InitializeHandlers(textureCache, new ErrorHandler(), new RendererState(), reader);
		// Registered last, after every control that OnObjectChanged writes to has been created.
		EventDistributor.Instance.RegisterComponent(this);
	}

	[DebuggerNonUserCode]
	protected override void Dispose(bool disposing)
	{
		// The finally block makes base disposal run even if disposing the components throws.
		try
		{
			// When disposing is false, as in the finalizer path of the standard pattern, managed
			// components are left alone.
			if (disposing && components != null)
			{
				components.Dispose();
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Builds the layout. Each assignment to a property with a custom setter also attaches that
	/// control's click handler. The order in the AddRange arrays sets the left-to-right order of
	/// the status strip and the order of the drop-down items.
	/// </summary>
	[DebuggerStepThrough]
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
		Renderer3DControl1 = new Renderer3DControl();
		StatusStrip1 = new StatusStrip();
		ToolStripStatusLabel1_SetColor = new ToolStripStatusLabel();
		ToolStripStatusLabel2_LodCounter = new ToolStripStatusLabel();
		ToolStripStatusLabel3_LodInfo = new ToolStripStatusLabel();
		ToolStripStatusLabel4_TextureCounter = new ToolStripStatusLabel();
		ToolStripStatusLabel5_TextureInfo = new ToolStripStatusLabel();
		ToolStripSplitButton1_SetViewMode = new ToolStripSplitButton();
		FreeRotateToolStripMenuItem = new ToolStripMenuItem();
		FrontViewToolStripMenuItem = new ToolStripMenuItem();
		BackViewToolStripMenuItem = new ToolStripMenuItem();
		TopViewToolStripMenuItem = new ToolStripMenuItem();
		BottomViewToolStripMenuItem = new ToolStripMenuItem();
		LeftViewToolStripMenuItem = new ToolStripMenuItem();
		RightViewToolStripMenuItem = new ToolStripMenuItem();
		ToolStripStatusLabel6_ModelInfo = new ToolStripStatusLabel();
		ToolStripStatusLabel7_AboutViewer = new ToolStripStatusLabel();
		ToolStripSplitButton2_Debug = new ToolStripSplitButton();
		TestTextureToolStripMenuItem = new ToolStripMenuItem();
		LoadMDLToolStripMenuItem = new ToolStripMenuItem();
		loadingCircleToolStripMenuItem1 = new LoadingCircleToolStripMenuItem();
		OpenMDLToolStripMenuItem = new ToolStripMenuItem();
		ColorDialog1 = new ColorDialog();
		OpenFileDialog1 = new OpenFileDialog();
		loadingCircle = new LoadingCircle();
		StatusStrip1.SuspendLayout();
		this.SuspendLayout();
		Renderer3DControl1.Dock = DockStyle.Fill;
		Renderer3DControl1.Location = new Point(0, 0);
		Renderer3DControl1.Name = "Renderer3DControl1";
		Renderer3DControl1.ShowToolbar = true;
		Renderer3DControl1.Size = new Size(846, 529);
		Renderer3DControl1.TabIndex = 0;
		StatusStrip1.Items.AddRange(new ToolStripItem[9]
		{
			ToolStripStatusLabel1_SetColor,
			ToolStripStatusLabel2_LodCounter,
			ToolStripStatusLabel3_LodInfo,
			ToolStripStatusLabel4_TextureCounter,
			ToolStripStatusLabel5_TextureInfo,
			ToolStripSplitButton1_SetViewMode,
			ToolStripStatusLabel6_ModelInfo,
			ToolStripStatusLabel7_AboutViewer,
			ToolStripSplitButton2_Debug
		});
		StatusStrip1.Location = new Point(0, 504);
		StatusStrip1.Name = "StatusStrip1";
		StatusStrip1.RenderMode = ToolStripRenderMode.ManagerRenderMode;
		StatusStrip1.RightToLeft = RightToLeft.No;
		StatusStrip1.ShowItemToolTips = true;
		StatusStrip1.Size = new Size(846, 25);
		StatusStrip1.TabIndex = 1;
		StatusStrip1.Text = "StatusStrip1";
		ToolStripStatusLabel1_SetColor.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel1_SetColor.BorderStyle = Border3DStyle.Raised;
		ToolStripStatusLabel1_SetColor.Image = Resources.btn_ico_colorpicker;
		ToolStripStatusLabel1_SetColor.Name = "ToolStripStatusLabel1_SetColor";
		ToolStripStatusLabel1_SetColor.Size = new Size(75, 20);
		ToolStripStatusLabel1_SetColor.Text = "Set Color";
		ToolStripStatusLabel1_SetColor.ToolTipText = "Set the background color of the viewing area";
		ToolStripStatusLabel2_LodCounter.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel2_LodCounter.BorderStyle = Border3DStyle.Sunken;
		ToolStripStatusLabel2_LodCounter.Name = "ToolStripStatusLabel2_LodCounter";
		ToolStripStatusLabel2_LodCounter.Size = new Size(48, 20);
		ToolStripStatusLabel2_LodCounter.Text = "0 LODs";
		ToolStripStatusLabel2_LodCounter.ToolTipText = "Total of LODs in this model";
		ToolStripStatusLabel3_LodInfo.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel3_LodInfo.BorderStyle = Border3DStyle.Raised;
		ToolStripStatusLabel3_LodInfo.Image = Resources.btn_ico_lodtxt;
		ToolStripStatusLabel3_LodInfo.Name = "ToolStripStatusLabel3_LodInfo";
		ToolStripStatusLabel3_LodInfo.Size = new Size(106, 20);
		ToolStripStatusLabel3_LodInfo.Text = "Show LOD Info";
		ToolStripStatusLabel3_LodInfo.ToolTipText = "Show details for all LODs in model";
		ToolStripStatusLabel4_TextureCounter.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel4_TextureCounter.BorderStyle = Border3DStyle.Sunken;
		ToolStripStatusLabel4_TextureCounter.Name = "ToolStripStatusLabel4_TextureCounter";
		ToolStripStatusLabel4_TextureCounter.Size = new Size(64, 20);
		ToolStripStatusLabel4_TextureCounter.Text = "0 Textures";
		ToolStripStatusLabel4_TextureCounter.ToolTipText = "Total of textures used by this model";
		ToolStripStatusLabel5_TextureInfo.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel5_TextureInfo.BorderStyle = Border3DStyle.Raised;
		ToolStripStatusLabel5_TextureInfo.Image = Resources.btn_ico_texture2;
		ToolStripStatusLabel5_TextureInfo.Name = "ToolStripStatusLabel5_TextureInfo";
		ToolStripStatusLabel5_TextureInfo.Size = new Size(122, 20);
		ToolStripStatusLabel5_TextureInfo.Text = "Show Texture Info";
		ToolStripStatusLabel5_TextureInfo.ToolTipText = "Show all textures used by this model";
		ToolStripSplitButton1_SetViewMode.DropDownItems.AddRange(new ToolStripItem[7]
		{
			FreeRotateToolStripMenuItem,
			FrontViewToolStripMenuItem,
			BackViewToolStripMenuItem,
			TopViewToolStripMenuItem,
			BottomViewToolStripMenuItem,
			LeftViewToolStripMenuItem,
			RightViewToolStripMenuItem
		});
		ToolStripSplitButton1_SetViewMode.Image = Resources.btn_ico_view;
		ToolStripSplitButton1_SetViewMode.ImageAlign = ContentAlignment.MiddleLeft;
		ToolStripSplitButton1_SetViewMode.ImageTransparentColor = Color.Magenta;
		ToolStripSplitButton1_SetViewMode.Name = "ToolStripSplitButton1_SetViewMode";
		ToolStripSplitButton1_SetViewMode.Size = new Size(117, 23);
		ToolStripSplitButton1_SetViewMode.Text = "Set View Mode";
		ToolStripSplitButton1_SetViewMode.ToolTipText = "Set the view direction on the model";
		FreeRotateToolStripMenuItem.Image = Resources.btn_ico_freerotate;
		FreeRotateToolStripMenuItem.Name = "FreeRotateToolStripMenuItem";
		FreeRotateToolStripMenuItem.Size = new Size(142, 22);
		FreeRotateToolStripMenuItem.Text = "Free Rotate";
		FreeRotateToolStripMenuItem.ToolTipText = "Freely rotate the model";
		FrontViewToolStripMenuItem.Image = Resources.btn_ico_front;
		FrontViewToolStripMenuItem.Name = "FrontViewToolStripMenuItem";
		FrontViewToolStripMenuItem.Size = new Size(142, 22);
		FrontViewToolStripMenuItem.Text = "Front View";
		FrontViewToolStripMenuItem.ToolTipText = "View from front";
		BackViewToolStripMenuItem.Image = Resources.btn_ico_back;
		BackViewToolStripMenuItem.Name = "BackViewToolStripMenuItem";
		BackViewToolStripMenuItem.Size = new Size(142, 22);
		BackViewToolStripMenuItem.Text = "Back View";
		BackViewToolStripMenuItem.ToolTipText = "View from back";
		TopViewToolStripMenuItem.Image = Resources.btn_ico_top;
		TopViewToolStripMenuItem.Name = "TopViewToolStripMenuItem";
		TopViewToolStripMenuItem.Size = new Size(142, 22);
		TopViewToolStripMenuItem.Text = "Top View";
		TopViewToolStripMenuItem.ToolTipText = "View from top";
		BottomViewToolStripMenuItem.Image = Resources.btn_ico_bottom;
		BottomViewToolStripMenuItem.Name = "BottomViewToolStripMenuItem";
		BottomViewToolStripMenuItem.Size = new Size(142, 22);
		BottomViewToolStripMenuItem.Text = "Bottom View";
		BottomViewToolStripMenuItem.ToolTipText = "View from bottom";
		LeftViewToolStripMenuItem.Image = Resources.btn_ico_left;
		LeftViewToolStripMenuItem.Name = "LeftViewToolStripMenuItem";
		LeftViewToolStripMenuItem.Size = new Size(142, 22);
		LeftViewToolStripMenuItem.Text = "Left View";
		LeftViewToolStripMenuItem.ToolTipText = "View from left";
		RightViewToolStripMenuItem.Image = Resources.btn_ico_right;
		RightViewToolStripMenuItem.Name = "RightViewToolStripMenuItem";
		RightViewToolStripMenuItem.Size = new Size(142, 22);
		RightViewToolStripMenuItem.Text = "Right View";
		RightViewToolStripMenuItem.ToolTipText = "View from right";
		ToolStripStatusLabel6_ModelInfo.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel6_ModelInfo.BorderStyle = Border3DStyle.Sunken;
		ToolStripStatusLabel6_ModelInfo.Name = "ToolStripStatusLabel6_ModelInfo";
		ToolStripStatusLabel6_ModelInfo.Size = new Size(163, 20);
		ToolStripStatusLabel6_ModelInfo.Spring = true;
		ToolStripStatusLabel6_ModelInfo.Text = "no model";
		ToolStripStatusLabel6_ModelInfo.ToolTipText = "Currently loaded model name";
		ToolStripStatusLabel7_AboutViewer.BorderSides = ToolStripStatusLabelBorderSides.All;
		ToolStripStatusLabel7_AboutViewer.BorderStyle = Border3DStyle.Raised;
		ToolStripStatusLabel7_AboutViewer.Image = Resources.btn_ico_about;
		ToolStripStatusLabel7_AboutViewer.Name = "ToolStripStatusLabel7_AboutViewer";
		ToolStripStatusLabel7_AboutViewer.Size = new Size(60, 20);
		ToolStripStatusLabel7_AboutViewer.Text = "About";
		ToolStripStatusLabel7_AboutViewer.ToolTipText = "About the model viewer";
		ToolStripSplitButton2_Debug.DisplayStyle = ToolStripItemDisplayStyle.Text;
		ToolStripSplitButton2_Debug.DropDownItems.AddRange(new ToolStripItem[2]
		{
			TestTextureToolStripMenuItem,
			LoadMDLToolStripMenuItem
		});
		ToolStripSplitButton2_Debug.Image = (Image)resources.GetObject("ToolStripSplitButton2_Debug.Image");
		ToolStripSplitButton2_Debug.ImageTransparentColor = Color.Magenta;
		ToolStripSplitButton2_Debug.Name = "ToolStripSplitButton2_Debug";
		ToolStripSplitButton2_Debug.Size = new Size(45, 23);
		ToolStripSplitButton2_Debug.Text = "Test";
		ToolStripSplitButton2_Debug.Visible = false;
		TestTextureToolStripMenuItem.Name = "TestTextureToolStripMenuItem";
		TestTextureToolStripMenuItem.Size = new Size(152, 22);
		TestTextureToolStripMenuItem.Text = "Test Texture";
		LoadMDLToolStripMenuItem.Name = "LoadMDLToolStripMenuItem";
		LoadMDLToolStripMenuItem.Size = new Size(152, 22);
		LoadMDLToolStripMenuItem.Text = "Load MDL";
		loadingCircleToolStripMenuItem1.BackColor = Color.Transparent;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.AccessibleName = "loadingCircleToolStripMenuItem1";
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Active = false;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.BackColor = Color.Transparent;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Color = Color.DarkGray;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.InnerCircleRadius = 5;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Location = new Point(0, 0);
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Name = "loadingCircleToolStripMenuItem1";
		loadingCircleToolStripMenuItem1.LoadingCircleControl.NumberSpoke = 12;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.OuterCircleRadius = 11;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.RotationSpeed = 100;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Size = new Size(26, 23);
		loadingCircleToolStripMenuItem1.LoadingCircleControl.SpokeThickness = 2;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.StylePreset = LoadingCircle.StylePresets.MacOSX;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.TabIndex = 1;
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Visible = false;
		loadingCircleToolStripMenuItem1.Name = "loadingCircleToolStripMenuItem1";
		loadingCircleToolStripMenuItem1.Size = new Size(26, 23);
		loadingCircleToolStripMenuItem1.ToolTipText = "Loader Progress Animation";
		loadingCircleToolStripMenuItem1.Visible = false;
		OpenMDLToolStripMenuItem.Name = "OpenMDLToolStripMenuItem";
		OpenMDLToolStripMenuItem.Size = new Size(131, 22);
		OpenMDLToolStripMenuItem.Text = "Open MDL";
		OpenFileDialog1.FileName = "OpenFileDialog1";
		loadingCircle.Active = false;
		loadingCircle.BackColor = Color.Transparent;
		loadingCircle.Color = Color.DarkGray;
		loadingCircle.ForeColor = SystemColors.HotTrack;
		loadingCircle.InnerCircleRadius = 5;
		loadingCircle.Location = new Point(683, 75);
		loadingCircle.Name = "loadingCircle";
		loadingCircle.NumberSpoke = 12;
		loadingCircle.OuterCircleRadius = 11;
		loadingCircle.RotationSpeed = 80;
		loadingCircle.Size = new Size(151, 135);
		loadingCircle.SpokeThickness = 2;
		loadingCircle.StylePreset = LoadingCircle.StylePresets.MacOSX;
		loadingCircle.TabIndex = 15;
		loadingCircle.Text = "loadingCircle";
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(846, 529);
		this.Controls.Add(StatusStrip1);
		this.Controls.Add(loadingCircle);
		this.Controls.Add(Renderer3DControl1);
		this.Icon = (Icon)resources.GetObject("$this.Icon");
		this.Name = "Form1";
		this.Text = "AI-Aircraft Editor Model Viewer";
		StatusStrip1.ResumeLayout(false);
		StatusStrip1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// Stores position and size on close; LoadWindowPosition reads these same settings.
	/// </summary>
	private void Form1_FormClosing(object sender, FormClosingEventArgs e)
	{
		// If the window closes while minimized, Windows reports a location far off every screen.
		// LoadWindowPosition's screen check then skips it on the next start.
		MySettingsProperty.Settings.WindowLocation = this.Location;
		MySettingsProperty.Settings.WindowSize = this.Size;
	}

	/// <summary>
	/// Restores the window and reads the model named on the command line; a second argument is the
	/// livery that OnObjectChanged applies once the model arrives. Started without a model, the idle
	/// spinner hides and the Test menu shows, whose Load MDL opens the file dialog.
	/// </summary>
	private void Form1_Load(object sender, EventArgs e)
	{
		// The position is restored first, so it does not depend on whether a model is read.
		LoadWindowPosition();
		// With no arguments the method returns early. No read is started and the spinner is
		// hidden, because no OnObjectChanged would arrive to hide it.
		if (CommandLineArgs.Count == 0)
		{
			ToolStripSplitButton2_Debug.Visible = true;
			loadingCircle.Visible = false;
			return;
		}
		// The livery is stored before Read is called, so it is already pending when the model
		// comes back.
		if (CommandLineArgs.Count > 1)
		{
			LoadTexture = CommandLineArgs[1];
		}
		// The path is passed exactly as given. Both spinners are started after the call and are
		// stopped by OnObjectChanged.
		ThisObjectReader_AllObjectReader.Read(CommandLineArgs[0]);
		loadingCircleToolStripMenuItem1.LoadingCircleControl.Active = true;
		loadingCircle.Active = true;
		loadingCircle.Visible = true;
	}

	/// <summary>
	/// Returns the folder the application was started from, not the current working directory.
	/// </summary>
	public string App_Path()
	{
		// Taken from the application domain, so it does not follow Directory.SetCurrentDirectory
		// or the folder the program was launched from.
		return AppDomain.CurrentDomain.BaseDirectory;
	}

	/// <summary>
	/// Called when a model is loaded, cleared or changed. A null model leaves the status labels and
	/// spinners as they are, but the renderer is still refreshed.
	/// </summary>
	public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
	{
		// "as" yields null for a null or non-ObjectModel argument, which also clears a previously
		// held model.
		currentObject = obj as ObjectModel;
		if (currentObject != null)
		{
			ObjectStatistics statistics = currentObject.GetStatistics();
			// A model named "plane" shows as "plane.mdl".
			ToolStripStatusLabel6_ModelInfo.Text = currentObject.Name + ".mdl";
			// The text has no singular form, so one LOD shows as "1 LODs" and three show as "3
			// LODs".
			ToolStripStatusLabel2_LodCounter.Text = currentObject.GetNumberOfLods() + " LODs";
			ToolStripStatusLabel4_TextureCounter.Text = currentObject.TextureList.Count + " Textures";
			// A non-null model ends the load that LoadMDLToolStripMenuItem_Click started, so both
			// spinners stop here.
			loadingCircleToolStripMenuItem1.LoadingCircleControl.Active = false;
			loadingCircle.Active = false;
			loadingCircle.Visible = false;
			// A null and an empty string both mean no pending livery.
			if (!string.IsNullOrEmpty(LoadTexture))
			{
				// The livery is set on the model before listeners are told, so they see the
				// changed material.
				currentObject.SetLivery(LoadTexture);
				// The pending livery is cleared before the notification goes out. If that
				// notification comes back to this form, the livery is not applied a second time.
				LoadTexture = null;
				// The delegate is copied to a local first, so a handler removed between the null
				// check and the call cannot cause a null invocation.
				ObjectChanged objectChangedEvent = ObjectChangedEvent;
				if (objectChangedEvent != null)
				{
					objectChangedEvent(ObjectChangeLevel.MaterialChangedTextureReload, currentObject, this, "Changed livery");
				}
			}
		}
		// The refresh runs whether or not a model arrived.
		Renderer3DControl1.Refresh();
	}

	/// <summary>
	/// Sends currentObject as it stands, which is null until a model has been received.
	/// </summary>
	public void RaiseObjectChanged()
	{
		// Uses the same copy-to-local pattern as OnObjectChanged. With no subscribers nothing is
		// sent.
		ObjectChanged objectChangedEvent = ObjectChangedEvent;
		if (objectChangedEvent != null)
		{
			objectChangedEvent(ObjectChangeLevel.MaterialChangedTextureReload, currentObject, this, "New livery");
		}
	}

	/// <summary>
	/// Cancelling the colour dialog leaves the background unchanged.
	/// </summary>
	private void ToolStripStatusLabel1_SetColor_Click(object sender, EventArgs e)
	{
		// ShowDialog blocks until the colour dialog closes. The dialog keeps its last colour
		// between uses.
		if (ColorDialog1.ShowDialog() == DialogResult.OK)
		{
			// BackgroundColor is static on the wrapper type, so the change reaches the renderer
			// without any instance.
			Renderer3DSettingsWrapper.BackgroundColor = ColorDialog1.Color;
			// The large spinner takes the same colour so it blends with the new background.
			loadingCircle.BackColor = Renderer3DSettingsWrapper.BackgroundColor;
			Renderer3DControl1.Refresh();
		}
	}

	private void ToolStripStatusLabel3_LodInfo_Click(object sender, EventArgs e)
	{
		// A fresh dialog is created on each click, so text from earlier clicks never carries over.
		Dialog1 dialog = new Dialog1();
		// Without a model the dialog is created but never shown.
		if (currentObject != null)
		{
			ObjectStatistics statistics = currentObject.GetStatistics();
			// Every later line starts with NewLine, so the text ends without a trailing blank
			// line.
			dialog.TextBox1.AppendText("*****************************************************");
			dialog.TextBox1.AppendText(Environment.NewLine + "LOD information for model: " + currentObject.Name + ".mdl");
			dialog.TextBox1.AppendText(Environment.NewLine + "*****************************************************");
			// With 3 LODs the loop runs i = 0..2; with none it is skipped and only the header is
			// shown.
			for (int i = 0; i < statistics.StatisticsLodList.Count; i++)
			{
				StatisticsLod statisticsLOD = statistics.StatisticsLodList[i];
				// The labels are padded with spaces so the values line up when the box uses a
				// fixed-width font.
				dialog.TextBox1.AppendText(Environment.NewLine + "LOD:         " + statisticsLOD.Lod);
				dialog.TextBox1.AppendText(Environment.NewLine + "Drawcalls:   " + statisticsLOD.DrawCalls);
				dialog.TextBox1.AppendText(Environment.NewLine + "Triangles:   " + statisticsLOD.Triangles);
				dialog.TextBox1.AppendText(Environment.NewLine + "Vertices:    " + statisticsLOD.Vertices);
				dialog.TextBox1.AppendText(Environment.NewLine + "------------------");
			}
			dialog.Text = "Model LOD Information";
			dialog.ShowDialog();
		}
		// Only the local reference is dropped here; the dialog is not disposed in this method.
		dialog = null;
	}

	private void ToolStripStatusLabel5_TextureInfo_Click(object sender, EventArgs e)
	{
		Dialog1 dialog = new Dialog1();
		// Without a model nothing is shown.
		if (currentObject != null)
		{
			ObjectStatistics statistics = currentObject.GetStatistics();
			dialog.TextBox1.AppendText("*****************************************************");
			dialog.TextBox1.AppendText(Environment.NewLine + "Texture list for model: " + currentObject.Name + ".mdl");
			dialog.TextBox1.AppendText(Environment.NewLine + "*****************************************************");
			// The list is read from currentObject.TextureList, the same source as the texture
			// counter label.
			for (int i = 0; i < currentObject.TextureList.Count; i++)
			{
				// Numbering starts at one: the entry at i = 0 is printed as "1: " followed by its
				// name.
				dialog.TextBox1.AppendText(Environment.NewLine + (i + 1) + ": " + currentObject.TextureList[i]);
			}
			dialog.Text = "Model Texture List";
			dialog.ShowDialog();
		}
		dialog = null;
	}

	private void ToolStripStatusLabel7_AboutViewer_Click(object sender, EventArgs e)
	{
		// Each WriteLine ends its line, so the message box shows three separate credit lines.
		System.IO.StringWriter stringWriter = new System.IO.StringWriter();
		stringWriter.WriteLine("The viewer component is the work and © of Sam Example at viewer-author.example.");
		stringWriter.WriteLine("I very much appreciate his approval and help to implement it into AIAE.");
		stringWriter.WriteLine("The circular progress animation is by courtesy and © of Alex Sample.");
		// An OK-only message box that blocks until it is closed.
		MessageBox.Show(stringWriter.ToString(), "About Model Viewer Component", MessageBoxButtons.OK);
	}

	/// <summary>
	/// Each view item passes its own ViewMode value and then refreshes, so the new direction is
	/// drawn at once instead of at the next paint.
	/// </summary>
	private void FreeRotateToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.FreeRotate);
		Renderer3DControl1.Refresh();
	}

	private void FrontViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Front);
		Renderer3DControl1.Refresh();
	}

	private void BackViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Back);
		Renderer3DControl1.Refresh();
	}

	private void TopViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Top);
		Renderer3DControl1.Refresh();
	}

	private void BottomViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Bottom);
		Renderer3DControl1.Refresh();
	}

	private void LeftViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Left);
		Renderer3DControl1.Refresh();
	}

	private void RightViewToolStripMenuItem_Click(object sender, EventArgs e)
	{
		Renderer3DControl1.SetViewMode(ViewMode.Right);
		Renderer3DControl1.Refresh();
	}

	/// <summary>
	/// The order matters here. The labels are reset and listeners are told to clear the previous
	/// model before the new file is read. Cancelling the dialog changes nothing.
	/// </summary>
	private void LoadMDLToolStripMenuItem_Click(object sender, EventArgs e)
	{
		// A cancelled dialog skips every step below, so the current model and labels stay as they
		// are.
		if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
		{
			// The labels are reset to their designer defaults. OnObjectChanged fills them again
			// once a model arrives.
			ToolStripStatusLabel2_LodCounter.Text = "0 LODs";
			ToolStripStatusLabel4_TextureCounter.Text = "0 Textures";
			ToolStripStatusLabel6_ModelInfo.Text = "no model";
			// The delegate is copied before the null check, as elsewhere in this form.
			ObjectChanged objectChangedEvent = ObjectChangedEvent;
			if (objectChangedEvent != null)
			{
				// Clear carries the previous model, which is null if none was loaded yet.
				objectChangedEvent(ObjectChangeLevel.Clear, currentObject, this, "Clear");
			}
			// No result is taken from Read. currentObject changes only in OnObjectChanged.
			ThisObjectReader_AllObjectReader.Read(OpenFileDialog1.FileName);
			// The spinners start after Read is called, and they stop in OnObjectChanged once a
			// non-null model arrives.
			loadingCircleToolStripMenuItem1.LoadingCircleControl.Active = true;
			// The spinners keep running until OnObjectChanged receives a non-null model.
			loadingCircle.Active = true;
			loadingCircle.Visible = true;
		}
	}

	/// <summary>
	/// Needs a loaded model with at least one livery. Otherwise the click does nothing.
	/// </summary>
	private void TestTextureToolStripMenuItem_Click(object sender, EventArgs e)
	{
		// The "&&" short-circuits, so Liveries is never read while currentObject is null.
		if (currentObject != null && currentObject.Liveries.Count > 0)
		{
			new Random().Next(0, currentObject.Liveries.Count - 1);
			currentObject.SetLivery("HIGH_VIZ_XM650");
			// Listeners are told only after the livery has been set on the model.
			ObjectChanged objectChangedEvent = ObjectChangedEvent;
			if (objectChangedEvent != null)
			{
				// The same level OnObjectChanged uses after applying a pending livery.
				objectChangedEvent(ObjectChangeLevel.MaterialChangedTextureReload, currentObject, this, "Changed livery");
			}
		}
	}

	/// <summary>
	/// Restores the saved position only when it lies on a connected screen. Only the exact point
	/// (-1, -1) counts as nothing saved, because the test uses "or"; a point like (-1, 200) still
	/// goes on to the screen check.
	/// </summary>
	private void LoadWindowPosition()
	{
		// Location.X and Location.Y are read from the same saved Point value.
		if (MySettingsProperty.Settings.WindowLocation.X != -1 || MySettingsProperty.Settings.WindowLocation.Y != -1)
		{
			bool onScreen = false;
			// Screen.AllScreens lists the monitors connected at this moment, so a position saved
			// on a monitor that is now unplugged fails the check.
			foreach (Screen screen in Screen.AllScreens)
			{
				// Only the top-left corner is tested. A window whose corner lies on a screen is
				// restored even if most of it hangs off that screen.
				if (screen.Bounds.Contains(MySettingsProperty.Settings.WindowLocation))
				{
					onScreen = true;
					break;
				}
			}
			// Size is restored only together with location. If no screen holds the saved point,
			// both are ignored and the form keeps its default start position.
			if (onScreen)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Location = MySettingsProperty.Settings.WindowLocation;
				// The saved size is applied as stored. It is not checked against the size of the
				// screen that holds the corner.
				this.Size = MySettingsProperty.Settings.WindowSize;
			}
		}
	}
}
