// Stand-in for the phone's Bing Maps control and its location device. It is not the phone's code: the
// map draws nothing (the screen prints its centre, tile addresses and pins), and the watcher reports
// the position in the environment variable PHONE_LOCATION ("lat,lon"), or Disabled without it.
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Microsoft.Phone.Controls.Maps
{
    [ContentProperty("Children")]
    public class Map : Control
    {
        public GeoCoordinate Center { get; set; }
        public double ZoomLevel { get; set; }
        public Visibility ZoomBarVisibility { get; set; }
        public Collection<UIElement> Children { get; } = new Collection<UIElement>();
        /// <summary>
        /// ViewChangeEnd is declared but never raised here, whereas the phone's map raises it after
        /// each pan or zoom ends.
        /// </summary>
        public event EventHandler<MapEventArgs> ViewChangeEnd;
    }

    public class MapEventArgs : EventArgs { }
    public class LocationRect { }

    public class Pushpin : ContentControl
    {
        public GeoCoordinate Location { get; set; }
        public Brush Background { get; set; }
    }

    [ContentProperty("TileSources")]
    public class MapTileLayer : UIElement
    {
        public Collection<TileSource> TileSources { get; } = new Collection<TileSource>();
    }

    public class TileSource
    {
        public TileSource(string uriFormat) { UriFormat = uriFormat; }
        public string UriFormat { get; set; }
        /// <summary>
        /// The base GetUri gives null in this stub, while the Bing Maps control's TileSource builds
        /// the address by filling the placeholders in UriFormat.
        /// </summary>
        public virtual Uri GetUri(int x, int y, int zoomLevel) { return null; }
    }
}

// Namespace that src/ only imports: one type, so that the using line compiles.
namespace Microsoft.Phone.Controls.Maps.Platform { public class Location { } }

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    public enum GeoPositionAccuracy { Default }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoPosition<T>
    {
        public GeoPosition(T location) { Location = location; }
        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        private bool started;

        /// <summary>
        /// desiredAccuracy is ignored here; the phone's watcher uses it to choose between default
        /// and high accuracy, and this stub's enum has no High value.
        /// </summary>
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>Reports, through the dispatcher, the status and then the one position.</summary>
        public void Start()
        {
            started = true;
            string location = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (!started) return;
                GeoPositionStatus status = location == null ? GeoPositionStatus.Disabled : GeoPositionStatus.Ready;
                if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(status));
                if (location == null || !started || PositionChanged == null) return;
                string[] latLon = location.Split(',');
                GeoCoordinate here = new GeoCoordinate(double.Parse(latLon[0], CultureInfo.InvariantCulture), double.Parse(latLon[1], CultureInfo.InvariantCulture));
                PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(here)));
            });
        }

        public void Stop() { started = false; }
    }
}
