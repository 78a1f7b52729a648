// Stand-in for the phone's Silverlight controls, shapes and media: what src/ and its XAML use.
// It is not the phone's code; the screen (Screen.cs) shows them as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public double FontSize { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Collection<UIElement> Children { get; } = new Collection<UIElement>();
    }

    public class Grid : Panel { }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class ScrollViewer : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class CheckBox : ContentControl
    {
        public bool? IsChecked { get; set; }
        public event RoutedEventHandler Click;
        internal bool CanClick { get { return Click != null; } }

        /// <summary>A tap toggles the box, then raises Click.</summary>
        internal void RaiseClick()
        {
            IsChecked = IsChecked != true;
            Click(this, new RoutedEventArgs());
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public IList Items { get; } = new List<object>();
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public class ListBox : ItemsControl
    {
        /// <summary>
        /// SelectionChanged is declared but nothing here raises it, whereas a Silverlight ListBox
        /// raises it whenever its selected item changes.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace System.Windows.Media
{
    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; private set; }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class ImageSource : DependencyObject { }

    /// <summary>A colour, known here by its name.</summary>
    public struct Color
    {
        /// <summary>
        /// Silverlight's Color holds A, R, G and B bytes and prints as a #AARRGGBB hex string; this
        /// stub keeps only a name, and ToString gives that name, such as "Black".
        /// </summary>
        private readonly string name;
        internal Color(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Colors
    {
        public static Color Black { get { return new Color("Black"); } }
        public static Color Blue { get { return new Color("Blue"); } }
        public static Color Green { get { return new Color("Green"); } }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}
