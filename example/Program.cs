// The start: does the phone's part and no more. It creates the app, raises Launching, navigates the
// app's frame to the page that the manifest names and runs the stand-in screen on the console.
using System;
using System.IO;
using System.Xml.Linq;
using WindowsPhone;

namespace example
{
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            miraTra.App app = new miraTra.App();
            Screen.Launch();
            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            string page = manifest.Root.Element("App").Element("Tasks").Element("DefaultTask").Attribute("NavigationPage").Value;
            app.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative));
            new Screen().Run(Console.In, Console.Out);
        }
    }
}
