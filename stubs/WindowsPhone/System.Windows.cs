// Stand-in for the phone's Silverlight runtime: the System.Windows types that src/ and its XAML use.
// It is not the phone's code; each member does the plain thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's child elements go into.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace System.Windows
{
    public class DependencyObject
    {
        // {Binding Path} of each property, read from the DataContext when the screen shows the element.
        internal readonly Dictionary<string, string> Bindings = new Dictionary<string, string>();
    }

    public class UIElement : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;
        internal bool CanTap { get { return Tap != null; } }
        internal void RaiseTap() { Tap(this, new GestureEventArgs()); }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        public object Tag { get; set; }
        public object DataContext { get; set; }
        public event RoutedEventHandler Loaded;
        internal void RaiseLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs()); }

        public object FindName(string name)
        {
            object found;
            Names.TryGetValue(name, out found);
            return found;
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedEventArgs : EventArgs { }
    public enum Visibility { Visible, Collapsed }
    public enum TextWrapping { NoWrap, Wrap }
    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class DataTemplate : DependencyObject
    {
        internal XElement Markup;
        internal object Root;

        public DependencyObject LoadContent() { return (DependencyObject)Xaml.Create(Markup, Root, null); }
    }

    public class Application
    {
        public Application()
        {
            // A new app is a new run of the phone: its own UI thread and dispatcher.
            Current = this;
            Deployment.Current.Dispatcher = new Dispatcher();
            SynchronizationContext.SetSynchronizationContext(Deployment.Current.Dispatcher.Context);
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }

        /// <summary>A relative uri names a file in the app's output folder; null when it is absent.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Xaml.File(uriResource.OriginalString);
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path), null) : null;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; internal set; } = new Dispatcher();
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { OK, Cancel }

    public static class MessageBox
    {
        /// <summary>Prints the box on the screen; the rider answers OK.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Screen.Notice(string.Format("MessageBox {0}: {1} [{2}]", caption, messageBoxText, button));
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Thread thread = Thread.CurrentThread;
        internal readonly DispatcherContext Context = new DispatcherContext();

        internal Dispatcher() { }
        public bool CheckAccess() { return Thread.CurrentThread == thread; }
        public void BeginInvoke(Action a) { Context.Post(state => a(), null); }
    }

    /// <summary>The UI thread's queue: web completions, location events and timer ticks wait here.</summary>
    internal sealed class DispatcherContext : SynchronizationContext
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private int started;

        public override SynchronizationContext CreateCopy() { return this; }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) { queue.Enqueue(() => d(state)); Monitor.PulseAll(queue); }
        }

        public override void OperationStarted() { lock (queue) started++; }

        public override void OperationCompleted()
        {
            lock (queue) { started--; Monitor.PulseAll(queue); }
        }

        /// <summary>Runs what is queued, waiting while started operations (web requests) are still open.</summary>
        internal void Pump()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (started == 0) return;
                        Monitor.Wait(queue);
                    }
                    next = queue.Dequeue();
                }
                next();
            }
        }
    }

    public class DispatcherTimer
    {
        private Timer timer;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            DispatcherContext context = Deployment.Current.Dispatcher.Context;
            timer = new Timer(state => context.Post(s => { if (timer != null) Tick(this, EventArgs.Empty); }, null), null, Interval, Interval);
        }

        public void Stop()
        {
            if (timer != null) timer.Dispose();
            timer = null;
        }
    }
}

// Namespaces that src/ only imports: one type each, so that the using lines compile.
namespace System.Windows.Documents { public class LineBreak { } }
namespace System.Windows.Ink { public class Stroke { } }
namespace System.Windows.Media.Animation { public class Storyboard { } }
namespace System.Windows.Controls.Maps { public class MapLayer { } }
