using System;
using Microsoft.Phone.Controls.Maps;

namespace miraTra.commonClass
{
    /// <summary>
    /// Map tiles from Google for the layer that TileSourceType names (Street by default).
    /// </summary>
    public class GoogleTileSource : TileSource
    {
        // lyrs of each GoogleTileSourceType, in the enum's order
        private const string Layers = "mystphr";

        public GoogleTileSource()
            : base("http://mt{0}.google.com/vt/lyrs={1}&x={2}&y={3}&z={4}")
        {
            TileSourceType = GoogleTileSourceType.Street;
        }

        public GoogleTileSourceType TileSourceType { get; set; }

        public override Uri GetUri(int x, int y, int zoomLevel)
        {
            // The four tile servers mt0 to mt3 share the load.
            return new Uri(String.Format(UriFormat, (x + y) % 4, Layers[(int)TileSourceType], x, y, zoomLevel));
        }
    }
}
