// Stand-in for the phone's screen and keys: prints the page that Application.Current.RootVisual shows,
// numbers what can be tapped, and takes "tap N", "back" and "quit". It is not the phone's code.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class Screen
    {
        private static readonly StringBuilder notices = new StringBuilder();
        private readonly List<Action> actions = new List<Action>();
        private StringBuilder text;

        /// <summary>What the phone shows over the page: a message box, a toast, a task.</summary>
        internal static void Notice(string line)
        {
            notices.Append("** ").AppendLine(line);
        }

        /// <summary>The phone's part when the rider starts the app.</summary>
        public static void Launch()
        {
            PhoneApplicationService.Current.Launch();
        }

        /// <summary>Runs what the UI thread has queued (web replies included), then prints the page.</summary>
        public string Show()
        {
            Deployment.Current.Dispatcher.Context.Pump();
            actions.Clear();
            text = new StringBuilder(notices.ToString());
            notices.Clear();
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            PhoneApplicationPage page = frame == null ? null : frame.Content as PhoneApplicationPage;
            if (page == null) return text.ToString();
            Line("== " + page.GetType().Name + " ==");
            Walk(page.Content, page.DataContext, Line);
            if (page.ApplicationBar != null)
            {
                foreach (ApplicationBarMenuItem item in page.ApplicationBar.Buttons) Line(Number(item.RaiseClick) + item.Text);
                foreach (ApplicationBarMenuItem item in page.ApplicationBar.MenuItems) Line(Number(item.RaiseClick) + item.Text);
            }
            return text.ToString();
        }

        public void Tap(int number)
        {
            actions[number - 1]();
        }

        /// <summary>The back key; false when it closed the app.</summary>
        public bool Back()
        {
            return ((PhoneApplicationFrame)Application.Current.RootVisual).NavigationService.BackKey();
        }

        public void Run(TextReader input, TextWriter output)
        {
            while (true)
            {
                output.Write(Show());
                output.Write("> ");
                string command = input.ReadLine();
                int number;
                if (command == null || command == "quit")
                {
                    PhoneApplicationService.Current.Close();
                    return;
                }
                if (command == "back")
                {
                    if (!Back()) return;
                }
                else if (command.StartsWith("tap ") && int.TryParse(command.Substring(4), out number) && number >= 1 && number <= actions.Count) Tap(number);
                else output.WriteLine("commands: tap N, back, quit");
            }
        }

        private void Line(string line)
        {
            text.AppendLine(line);
        }

        private string Number(Action action)
        {
            actions.Add(action);
            return "[" + actions.Count + "] ";
        }

        private static string Picture(ImageSource source)
        {
            BitmapImage image = source as BitmapImage;
            return image == null ? "()" : "(" + System.IO.Path.GetFileName(image.UriSource.OriginalString) + ")";
        }

        private static string Position(GeoCoordinate at)
        {
            return at == null ? "-" : at.Latitude.ToString(CultureInfo.InvariantCulture) + "," + at.Longitude.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>One line an element; a list row, or a horizontal panel, on one line.</summary>
        private void Walk(object o, object dataContext, Action<string> line)
        {
            FrameworkElement element = o as FrameworkElement;
            if (element != null && element.DataContext != null) dataContext = element.DataContext;
            Xaml.Bind(o as DependencyObject, dataContext);
            UIElement tappable = o as UIElement;
            string tap = tappable != null && tappable.CanTap ? Number(tappable.RaiseTap) : "";
            if (o is TextBlock) line(tap + ((TextBlock)o).Text);
            else if (o is Image) line(tap + Picture(((Image)o).Source));
            else if (o is Rectangle)
            {
                ImageBrush fill = ((Rectangle)o).Fill as ImageBrush;
                Xaml.Bind(fill, dataContext);
                line(tap + Picture(fill == null ? null : fill.ImageSource));
            }
            else if (o is CheckBox)
            {
                CheckBox box = (CheckBox)o;
                line((box.CanClick ? Number(box.RaiseClick) : "") + (box.IsChecked == true ? "[x] " : "[ ] ") + box.Content);
            }
            else if (o is Map) WalkMap((Map)o, line);
            else if (o is Pivot)
            {
                line(tap + ((Pivot)o).Title);
                foreach (PivotItem item in ((Pivot)o).Items)
                {
                    line("# " + item.Header);
                    Walk(item.Content, dataContext, line);
                }
            }
            else if (o is ItemsControl)
            {
                ItemsControl list = (ItemsControl)o;
                foreach (object item in list.ItemsSource ?? list.Items)
                {
                    List<string> row = new List<string>();
                    Walk(list.ItemTemplate == null ? item : list.ItemTemplate.LoadContent(), item, row.Add);
                    line("- " + string.Join(" ", row));
                }
            }
            else if (o is Panel)
            {
                List<string> lines = new List<string>();
                foreach (UIElement child in ((Panel)o).Children) Walk(child, dataContext, lines.Add);
                if (o is StackPanel && ((StackPanel)o).Orientation == Orientation.Horizontal) line(tap + string.Join(" ", lines));
                else for (int i = 0; i < lines.Count; i++) line((i == 0 ? tap : "") + lines[i]);
            }
            else if (o is ContentControl) Walk(((ContentControl)o).Content, dataContext, line);
            else if (o is string) line((string)o);
        }

        /// <summary>The centre and zoom, the address of the tile under the centre for each tile layer, and each pin.</summary>
        private static void WalkMap(Map map, Action<string> line)
        {
            line("map centre " + Position(map.Center) + " zoom " + map.ZoomLevel);
            foreach (UIElement child in map.Children)
            {
                MapTileLayer layer = child as MapTileLayer;
                Pushpin pin = child as Pushpin;
                if (layer != null && map.Center != null)
                {
                    int zoom = (int)map.ZoomLevel;
                    double n = Math.Pow(2, zoom), lat = map.Center.Latitude * Math.PI / 180;
                    int x = (int)((map.Center.Longitude + 180) / 360 * n);
                    int y = (int)((1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * n);
                    foreach (TileSource source in layer.TileSources) line("tiles " + source.GetUri(x, y, zoom));
                }
                if (pin != null)
                {
                    SolidColorBrush brush = pin.Background as SolidColorBrush;
                    line("pin " + (brush == null ? "" : brush.Color.ToString()) + " " + pin.Content + " " + Position(pin.Location));
                }
            }
        }
    }
}
