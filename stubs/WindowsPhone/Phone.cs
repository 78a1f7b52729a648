// Stand-in for the phone's own parts: pages and navigation, the app bar, the store and mail tasks,
// the Coding4Fun toast and the app's settings. It is not the phone's code; tasks and toasts print what
// the phone would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs { }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    /// <summary>The frame's page history: the page is the x:Class of the XAML at the uri's path.</summary>
    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;
        private readonly Stack<PhoneApplicationPage> history = new Stack<PhoneApplicationPage>();

        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }

        /// <summary>
        /// Navigation here finishes before Navigate returns: the page is built, the old page's
        /// OnNavigatedFrom, the new page's OnNavigatedTo and the frame's Navigated all run inside
        /// this call. The phone's NavigationService only starts navigation and completes it later.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            XAttribute cls = XDocument.Load(Xaml.File(parts[0])).Root.Attribute(XName.Get("Class", Xaml.X));
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(Xaml.Type(cls.Value));
            page.NavigationService = this;
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] kv = pair.Split('=');
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }
            }
            PhoneApplicationPage current = frame.Content as PhoneApplicationPage;
            if (current != null)
            {
                current.NavigatedFrom(new NavigationEventArgs());
                history.Push(current);
            }
            Show(page);
            return true;
        }

        /// <summary>The back key: back to the kept page, or, with none, the app closes (false).</summary>
        internal bool BackKey()
        {
            PhoneApplicationPage current = (PhoneApplicationPage)frame.Content;
            CancelEventArgs e = new CancelEventArgs();
            current.BackKeyPress(e);
            if (e.Cancel) return true;
            if (history.Count == 0)
            {
                PhoneApplicationService.Current.Close();
                return false;
            }
            PhoneApplicationPage previous = history.Pop();
            current.NavigatedFrom(new NavigationEventArgs());
            Show(previous);
            return true;
        }

        private void Show(PhoneApplicationPage page)
        {
            frame.Content = page;
            NavigationEventArgs e = new NavigationEventArgs();
            page.NavigatedTo(e);
            frame.RaiseNavigated(e);
            page.RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        internal readonly NavigationService NavigationService;

        public PhoneApplicationFrame() { NavigationService = new NavigationService(this); }
        public event EventHandler<NavigationEventArgs> Navigated;
        /// <summary>
        /// NavigationFailed is declared but never raised here, so an error while building the page
        /// comes out of Navigate as an exception; the phone's frame reports such a failure through
        /// this event instead.
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public bool Navigate(Uri source) { return NavigationService.Navigate(source); }
        internal void RaiseNavigated(NavigationEventArgs e) { if (Navigated != null) Navigated(this, e); }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; } = new NavigationContext();
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void BackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    public class Pivot : ItemsControl
    {
        public object Title { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        internal void Launch() { IsolatedStorageSettings.Launch(); if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void Close() { if (Closing != null) Closing(this, new ClosingEventArgs()); IsolatedStorageSettings.Save(); }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { Click(this, EventArgs.Empty); }
    }

    public interface IApplicationBarIconButton { }

    /// <summary>
    /// Here the icon button derives from the menu item, so it shares Text, Click and RaiseClick; in
    /// the phone's SDK, ApplicationBarIconButton does not derive from ApplicationBarMenuItem.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { Screen.Notice(string.Format("EmailComposeTask to {0}, subject {1}, body {2}", To, Subject, Body)); }
    }

    public class MarketplaceReviewTask
    {
        public void Show() { Screen.Notice("MarketplaceReviewTask: the store's review page for this app"); }
    }

    public enum MarketplaceContentType { Applications = 1 }

    public class MarketplaceSearchTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public string SearchTerms { get; set; }
        public void Show() { Screen.Notice(string.Format("MarketplaceSearchTask {0}: {1}", ContentType, SearchTerms)); }
    }
}

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt : Control
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ImageSource ImageSource { get; set; }
        public Orientation TextOrientation { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public void Show() { Screen.Notice(string.Format("Toast {0}: {1}", Title, Message)); }
    }
}

namespace System.IO.IsolatedStorage
{
    using System.Runtime.Serialization.Json;
    using System.Text;

    /// <summary>
    /// The app's settings: read from a file in the app's isolated store at their first use in a run,
    /// written there when the app closes. One line a value: key, type, the value in JSON.
    /// </summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings current;

        public static IsolatedStorageSettings ApplicationSettings { get { return current ?? (current = Read()); } }

        /// <summary>A new run: the next use reads the file again.</summary>
        internal static void Launch() { current = null; }

        private static IsolatedStorageSettings Read()
        {
            IsolatedStorageSettings settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split('\t');
                        DataContractJsonSerializer json = new DataContractJsonSerializer(Type.GetType(parts[1]));
                        settings[parts[0]] = json.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(parts[2])));
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Save is static and internal here and runs only from the service's Close, after Closing;
        /// the phone's IsolatedStorageSettings has a public instance Save that an app may call
        /// whenever it wants the settings written.
        /// </summary>
        internal static void Save()
        {
            if (current == null) return;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create)))
            {
                foreach (KeyValuePair<string, object> setting in current)
                {
                    if (setting.Value == null) continue;
                    MemoryStream json = new MemoryStream();
                    new DataContractJsonSerializer(setting.Value.GetType()).WriteObject(json, setting.Value);
                    writer.WriteLine(setting.Key + "\t" + setting.Value.GetType().AssemblyQualifiedName + "\t" + Encoding.UTF8.GetString(json.ToArray()));
                }
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object found;
            bool has = base.TryGetValue(key, out found) && found is T;
            value = has ? (T)found : default(T);
            return has;
        }
    }
}

// Namespace that src/ only imports: one type, so that the using line compiles.
namespace Microsoft.Phone.Net.NetworkInformation { public class NetworkInterface { } }
