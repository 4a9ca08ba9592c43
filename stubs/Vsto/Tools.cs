// Stand-in for the VSTO runtime (Microsoft.Office.Tools), compiled into the add-in: what ThisAddIn
// derives from, the task panes, and the host's part of loading the add-in.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        public event EventHandler Startup;

        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        /// <summary>The ribbons the add-in handed to the host at Start.</summary>
        public RibbonBase[] Ribbons { get; private set; }

        protected abstract RibbonBase[] CreateRibbonObjects();

        /// <summary>
        /// The host's part when it loads the add-in: takes its ribbons, loads them, then raises
        /// Startup, running the handlers to their end as the host's message loop would.
        /// </summary>
        public void Start()
        {
            Ribbons = CreateRibbonObjects();
            HostLoop.Run(() =>
            {
                foreach (var ribbon in Ribbons)
                {
                    ribbon.OnLoad();
                }
                Startup?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class ApplicationFactory
    {
        public RibbonFactory GetRibbonFactory()
        {
            return new RibbonFactory();
        }
    }

    public class CustomTaskPane
    {
        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public bool Visible { get; set; }
        public int Width { get; set; }
    }

    public class CustomTaskPaneCollection
    {
        public CustomTaskPane Add(UserControl control, string title)
        {
            return new CustomTaskPane(control, title);
        }
    }

    /// <summary>
    /// The host's message loop on the calling thread: runs an action, then every continuation
    /// posted back to it, until the async handlers the action started have ended.
    /// </summary>
    internal sealed class HostLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int pending;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref pending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pending);
            queue.Add(() => { });
        }

        internal static void Run(Action action)
        {
            var previous = Current;
            var loop = new HostLoop();
            SetSynchronizationContext(loop);
            try
            {
                action();
                while (Volatile.Read(ref loop.pending) > 0 || loop.queue.Count > 0)
                {
                    loop.queue.Take()();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
