// Stand-in for OpenTK.GLControl 4 (not served; OpenTK 2.0.0 is): a WinForms control that makes an OpenTK 2.0
// GraphicsContext on its own window. Under Mono the window is an X11 window of Mono's XplatUIX11 driver.
using System;
using System.Reflection;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK.GLControl
{
    public class GLControlSettings
    {
        public int RedBits { get; set; } = 8;
        public int GreenBits { get; set; } = 8;
        public int BlueBits { get; set; } = 8;
        public int AlphaBits { get; set; } = 8;
        public int DepthBits { get; set; } = 24;
        public int StencilBits { get; set; }
        public int NumberOfSamples { get; set; }
    }

    public class GLControl : Control
    {
        private readonly GLControlSettings _settings;
        private GraphicsContext _context;
        private IWindowInfo _windowInfo;

        public GLControl() : this(new GLControlSettings())
        {
        }

        public GLControl(GLControlSettings settings)
        {
            _settings = settings;
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            DoubleBuffered = false;
        }

        // Kept for the designer; Mesa's default context is a compatibility context of its highest version.
        public OpenTK.Windowing.Common.ContextAPI API { get; set; }
        public Version APIVersion { get; set; } = new Version(3, 3, 0, 0);
        public OpenTK.Windowing.Common.ContextFlags Flags { get; set; }
        public OpenTK.Windowing.Common.ContextProfile Profile { get; set; }
        public bool IsEventDriven { get; set; } = true;
        public IGraphicsContext SharedContext { get; set; }

        public IGraphicsContext Context => _context;

        /// <summary>Makes the control's context current on this thread, creating the window and context first if needed.</summary>
        public void MakeCurrent()
        {
            EnsureContext();
            _context.MakeCurrent(_windowInfo);
        }

        public void SwapBuffers()
        {
            EnsureContext();
            _context.SwapBuffers();
        }

        /// <summary>
        /// The context is built lazily, on the first MakeCurrent or SwapBuffers, so Context stays
        /// null until then, unlike OpenTK.GLControl 4, which builds its context when the control's
        /// handle is created; the API, APIVersion, Flags, Profile and SharedContext properties are
        /// never read here, and only the bit counts and sample count of the settings shape the
        /// context.
        /// </summary>
        private void EnsureContext()
        {
            if (_context != null)
                return;
            IntPtr handle = Handle; // creates the window when it does not exist yet
            Type x11 = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms");
            if (x11 != null)
            {
                const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
                var display = (IntPtr)x11.GetField("DisplayHandle", flags).GetValue(null);
                var rootWindow = (IntPtr)x11.GetField("RootWindow", flags).GetValue(null);
                var screen = (int)x11.GetField("ScreenNo", flags).GetValue(null);
                _windowInfo = Utilities.CreateX11WindowInfo(display, screen, handle, rootWindow, IntPtr.Zero);
            }
            else
            {
                _windowInfo = Utilities.CreateWindowsWindowInfo(handle);
            }
            var mode = new GraphicsMode(new ColorFormat(_settings.RedBits, _settings.GreenBits, _settings.BlueBits, _settings.AlphaBits),
                                        _settings.DepthBits, _settings.StencilBits, _settings.NumberOfSamples);
            _context = new GraphicsContext(mode, _windowInfo);
            _context.MakeCurrent(_windowInfo);
            _context.LoadAll();
        }

        protected override void OnResize(EventArgs e)
        {
            _context?.Update(_windowInfo);
            base.OnResize(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            _context?.Dispose();
            _context = null;
            _windowInfo?.Dispose();
            _windowInfo = null;
            base.OnHandleDestroyed(e);
        }
    }
}
