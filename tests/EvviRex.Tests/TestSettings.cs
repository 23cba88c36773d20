// Many tests open Windows Forms (message boxes, controls) on one X display: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvviRex.Tests
{
    /// <summary>
    /// Mono's WinForms context posts background-work completions to a control made on the first thread that
    /// made one, while xUnit runs each test on any of its threads. This context posts to the test's own thread,
    /// whose loops (DoEvents, dialogs) run what comes back.
    /// </summary>
    internal sealed class TestThreadContext : System.Threading.SynchronizationContext, System.IDisposable
    {
        private readonly System.Windows.Forms.Control _control = new();
        private readonly System.Threading.SynchronizationContext _previous = Current;

        public TestThreadContext()
        {
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            _control.CreateControl();
            SetSynchronizationContext(this);
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state) => _control.BeginInvoke(d, new[] { state });
        public override void Send(System.Threading.SendOrPostCallback d, object state) => _control.Invoke(d, new[] { state });
        public override System.Threading.SynchronizationContext CreateCopy() => this;

        public void Dispose()
        {
            SetSynchronizationContext(_previous);
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = true;
            _control.Dispose();
        }
    }
}
