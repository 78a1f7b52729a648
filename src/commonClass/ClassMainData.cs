/*
 * Shared helpers: one shows a toast with the app icon and the given title and text, and four
 * static regexes split text on line breaks, whitespace or tabs.
 */
using System;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Device.Location;
using System.Runtime.Serialization.Json;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using Coding4Fun.Phone.Controls;

using System.Windows.Controls.Maps;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;

namespace miraTra.commonClass
{
    public class ClassMainData
    {
        public static void toastMessage(string title,string Content)
        {
            ToastPrompt toast = new ToastPrompt();
            toast.Title = title;
            toast.Message = Content;
            // The toast shows text beside the icon with wrapping on, at font size 25.
            toast.ImageSource = new BitmapImage(new Uri("/ApplicationIcon.png", UriKind.Relative));
            toast.TextOrientation = Orientation.Horizontal;
            toast.TextWrapping = TextWrapping.Wrap;
            toast.FontSize = 25;
            toast.Show();
        }
        /// <summary>
        /// The escaped string yields the pattern \r\n, which matches only a CRLF pair; re_n matches
        /// a lone LF.
        /// </summary>
        public static Regex re_Return = new System.Text.RegularExpressions.Regex("\\r\\n");
        public static Regex re_n = new System.Text.RegularExpressions.Regex("\\n");
        public static Regex re_s = new System.Text.RegularExpressions.Regex("\\s");
        /// <summary>
        /// MainPage splits a favourite's tab-joined fields with this regex; re_s, by contrast,
        /// splits on any single whitespace character.
        /// </summary>
        public static Regex re_tab = new System.Text.RegularExpressions.Regex(@"\t");
    }
}
