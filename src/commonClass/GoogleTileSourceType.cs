/*
 * Enumerates seven map tile styles, from street and satellite views to overlays, numbered from 0
 * in declared order.
 */
using System.IO.IsolatedStorage;
using System.Device.Location;
using System.Runtime.Serialization.Json;

using System.Windows.Controls.Maps;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;

namespace miraTra.commonClass
{
    public enum GoogleTileSourceType
    {
        Street,
        Hybrid,
        Satellite,
        Physical,
        PhysicalHybrid,
        StreetOverlay,
        WaterOverlay
    }
}
