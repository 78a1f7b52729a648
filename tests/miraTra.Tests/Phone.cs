using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WindowsPhone;
using Xunit;

// The phone's state (Application.Current, the settings, the store) is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace miraTra.Tests
{
    /// <summary>Starts the app as example/ does and drives its screen.</summary>
    internal sealed class Phone
    {
        // The bus-data stand-in, started once on a free port; the app reaches it as its proxy.
        private static readonly Lazy<string> Server = new Lazy<string>(() =>
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            BusServer.BusServer.Start(port, Path.Combine(AppContext.BaseDirectory, "bus.txt"), Path.Combine(AppContext.BaseDirectory, "buses.txt"));
            return "http://127.0.0.1:" + port;
        });

        internal readonly Screen Screen = new Screen();
        internal App App;

        internal Phone(string proxy = null)
        {
            WebRequest.DefaultWebProxy = new WebProxy(proxy ?? Server.Value);
            App app = App = new App();
            Screen.Launch();
            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            string page = manifest.Root.Element("App").Element("Tasks").Element("DefaultTask").Attribute("NavigationPage").Value;
            app.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative));
        }

        internal static void CleanStore()
        {
            IsolatedStorageSettings.ApplicationSettings.Clear();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames()) store.DeleteFile(file);
            }
        }

        internal static string ReadStore(string file)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader reader = new StreamReader(store.OpenFile("\\" + file, FileMode.Open)))
            {
                return reader.ReadToEnd();
            }
        }

        internal string Show()
        {
            return Screen.Show();
        }

        /// <summary>Taps the number nearest before label on the first shown line holding row and label.</summary>
        internal string Tap(string label, string row = "")
        {
            string line = Show().Split('\n').First(l => l.Contains(row) && l.Contains(label));
            Match number = Regex.Matches(line.Substring(0, line.IndexOf(label)), @"\[(\d+)\]").Last();
            Screen.Tap(int.Parse(number.Groups[1].Value));
            return Show();
        }

        internal string Back()
        {
            Screen.Back();
            return Show();
        }
    }
}
