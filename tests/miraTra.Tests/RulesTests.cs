/*
 * Checks the route list, favourites, a stored setting and the map tile source against the isolated
 * store. Most tests first wipe the store with Phone.CleanStore, so that ReadDefinition seeds
 * itself from the packaged definition and not from an earlier test's files. The Routes helper
 * bundles that wipe with one read. The round-trip tests save with writeFile and then read back
 * through a fresh instance, so they check what reached the store rather than the list in memory.
 */
using System.Collections.Generic;
using miraTra.commonClass;
using Microsoft.Phone.Controls.Maps;
using Xunit;

namespace miraTra.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Each call wipes the store before reading, so every caller starts from the three packaged
        /// routes.
        /// </summary>
        private static ClassBus Routes()
        {
            Phone.CleanStore();
            ClassBus bus = new ClassBus();
            bus.ReadDefinition();
            return bus;
        }

        [Fact]
        public void FindIndexFindsTheRouteByBusIdOrGivesMinusOne()
        {
            ClassBus bus = Routes();
            // The packaged list puts route 60 at index 1, while a ClassBus that never read its
            // definition has no routes and finds nothing.
            Assert.Equal(1, bus.findIndex("60"));
            Assert.Equal(-1, bus.findIndex("999"));
            Assert.Equal(-1, new ClassBus().findIndex("60"));
        }

        [Fact]
        public void FindStationNameSearchesTheDirectionAndIgnoresTheWord站()
        {
            ClassBusNode route = Routes().Items[0];
            // The query lacks the trailing 站, yet it still matches the stop at index 1 of
            // direction 0.
            Assert.Equal(1, route.findStationName(0, "美麗島"));
            Assert.Equal(0, route.findStationName(0, "高雄車站"));
            Assert.Equal(4, route.findStationName(1, "美麗島站"));
            // A stop that is not in direction 1 yields -1.
            Assert.Equal(-1, route.findStationName(1, "西子灣站"));
        }

        [Fact]
        public void ReadDefinitionSeedsTheStoreFromThePackageThenReadsTheStore()
        {
            ClassBus bus = Routes();
            Assert.Equal(3, bus.Items.Count);
            // The first read copies the packaged routes into busList.txt in the store.
            Assert.Contains("\"busID\":\"紅3\"", Phone.ReadStore("busList.txt"));
            bus.Items.RemoveAt(0);
            bus.writeFile();
            // A new instance reads the rewritten store file and not the package, so the dropped
            // first route stays gone.
            ClassBus again = new ClassBus();
            again.ReadDefinition();
            Assert.Equal(new[] { "60", "99" }, again.Items.ConvertAll(n => n.busID));
            Assert.Equal("22.6585", again.Items[0].busStation1[0].gps2);
        }

        [Fact]
        public void FavouritesRoundTripThroughTheirFileAndAreFoundByAllThreeKeys()
        {
            Phone.CleanStore();
            ClassFavoriteBus ofb = new ClassFavoriteBus();
            ofb.ReadDefinition();
            Assert.Empty(ofb.Items);
            ofb.Items.Add(new ClassFavoriteBusNode { busID = "紅3", stationID = "紅3102", direction = "0", stationName = "美麗島站" });
            // This entry differs from the first only by direction, so finding it at index 1 shows
            // that direction is part of the lookup key.
            ofb.Items.Add(new ClassFavoriteBusNode { busID = "紅3", stationID = "紅3102", direction = "1", stationName = "美麗島站" });
            ofb.writeFile();
            ClassFavoriteBus read = new ClassFavoriteBus();
            read.ReadDefinition();
            Assert.Equal(1, read.findFavorite("紅3", "紅3102", "1"));
            Assert.Equal(-1, read.findFavorite("紅3", "紅3103", "0"));
            Assert.Equal("美麗島站", read.Items[0].stationName);
        }

        [Fact]
        public void SettingWritesItsDefaultBackOnFirstRead()
        {
            Phone.CleanStore();
            Setting<string> mode = new Setting<string>("testMode", "No");
            Assert.Equal("No", mode.Value);
            // The first read writes the default into ApplicationSettings as well as returning it.
            Assert.Equal("No", System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["testMode"]);
        }

        [Fact]
        public void GoogleTileSourceGivesTheTileAddressOfItsLayer()
        {
            GoogleTileSource source = new GoogleTileSource();
            // The default layer is the plain map, and switching to Satellite changes only the lyrs
            // letter.
            Assert.Equal("http://mt1.google.com/vt/lyrs=m&x=3&y=2&z=5", source.GetUri(3, 2, 5).ToString());
            source.TileSourceType = GoogleTileSourceType.Satellite;
            Assert.Contains("lyrs=s&", source.GetUri(3, 2, 5).ToString());
        }
    }
}
