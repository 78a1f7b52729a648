using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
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
        internal readonly Screen Screen = new Screen();
        internal readonly App App = new App();

        internal Phone()
        {
            App app = App;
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
