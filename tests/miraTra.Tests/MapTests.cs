/*
 * Checks the route map's pins, centre and direction buttons, the centring from the stop list, and
 * how the position button behaves with the GPS setting on or off. Start wipes the store before
 * setting usingGPS, so the setting survives the wipe, and it sets PHONE_LOCATION, where null
 * removes the variable. Two tests rewrite the route definition with ReadDefinition and writeFile
 * before building the Phone, so the app starts from the changed data.
 */
using System;
using System.Text.RegularExpressions;
using miraTra.commonClass;
using Xunit;

namespace miraTra.Tests
{
    public class MapTests
    {
        private static Phone Start(string useGps, string location)
        {
            Phone.CleanStore();
            Settings.usingGPS.Value = useGps;
            Environment.SetEnvironmentVariable("PHONE_LOCATION", location);
            return new Phone();
        }

        [Fact]
        public void RouteMapShowsEachDirectionsPinsAndCentresOnTheFirstStop()
        {
            Phone phone = Start("No", null);
            string shown = phone.Tap("stationMap.png", "紅3");
            Assert.Contains("紅3 高雄車站－前鎮高中 高雄車站 > 前鎮高中\nmap centre 22.6394,120.3025 zoom 15\ntiles http://mt1.google.com/vt/lyrs=m&x=27334&y=14267&z=15\npin Green 高雄車站 22.6394,120.3025", shown.Replace("\r", ""));
            // Outbound shows its stops as green pins, return as blue, and both directions together
            // give 6 + 6 = 12.
            Assert.Equal(6, Regex.Matches(shown, "pin Green").Count);
            shown = phone.Tap("返程");
            Assert.Contains("紅3 高雄車站－前鎮高中 前鎮高中 > 高雄車站", shown);
            Assert.Equal(6, Regex.Matches(shown, "pin Blue").Count);
            Assert.DoesNotContain("pin Green", shown);
            shown = phone.Tap("去回程");
            Assert.Contains("高雄車站 > 前鎮高中", shown);
            Assert.Equal(12, Regex.Matches(shown, "pin (Green|Blue)").Count);
            Assert.DoesNotContain("pin Blue", phone.Tap("去程"));
        }

        [Fact]
        public void MapFromTheStopListCentresOnThatStopInEitherDirection()
        {
            Phone phone = Start("No", null);
            phone.Tap("stationList.png", "紅3");
            Assert.Contains("map centre 22.6245,120.3014 zoom 15", phone.Tap("location.png", "中央公園站"));
            phone.Back();
            // Adding the marker text picks the 三多商圈站 row that shows a bus, since Phone.Tap takes
            // the first line holding both strings.
            Assert.Contains("map centre 22.614,120.3048 zoom 15", phone.Tap("location.png", "三多商圈站 正在這裡"));
        }

        [Fact]
        public void PositionButtonAsksToTurnGpsOnThenPinsTheRider()
        {
            Phone phone = Start("No", "22.63,120.31");
            phone.Tap("stationMap.png", "60");
            string shown = phone.Tap("定位");
            // MessageBox.Show answers OK in this run, so the app takes the answer as yes and turns
            // the setting on, which the next line checks.
            Assert.Contains("** MessageBox : 您尚未允許本軟體使用定位服務，您是否需要立即啟用定位服務?", shown);
            Assert.Equal("Yes", Settings.usingGPS.Value);
            Assert.Contains("map centre 22.63,120.31 zoom 15", shown);
            Assert.Contains("pin Black 我在這裡 22.63,120.31", shown);
        }

        [Fact]
        public void WithGpsOnTheMapStartsTheWatcherAtOnceAndToastsWhenLocationIsOff()
        {
            // With GPS already allowed but no PHONE_LOCATION set, the map page starts watching at
            // once and reports that location is off instead of pinning the rider.
            Phone phone = Start("Yes", null);
            string shown = phone.Tap("stationMap.png", "60");
            Assert.Contains("** Toast 警告訊息: 您手機尚未啟用位置服務", shown);
            Assert.DoesNotContain("我在這裡", shown);
        }

        [Fact]
        public void DirectionWithoutStationsShowsTheRouteWithBlankEnds()
        {
            Start("No", null);
            ClassBus bus = new ClassBus();
            bus.ReadDefinition();
            // Empties the outbound stops of route 60 and the return stops of route 99.
            bus.Items[1].busStation1.Clear();
            bus.Items[2].busStation2.Clear();
            bus.writeFile();
            Phone phone = new Phone();
            // Both ends of the title are blank, leaving only the separator.
            Assert.Contains("60 金獅湖－鳳山  > ", phone.Tap("stationMap.png", "60"));
            phone.Back();
            phone.Tap("stationMap.png", "99");
            string shown = phone.Tap("返程");
            Assert.Contains("99 鼓山輪渡－中山大學  > ", shown);
            Assert.DoesNotContain("pin", shown);
        }

        [Fact]
        public void StopWithoutUsableCoordinatesGetsNoPinAndTheTileLayerStays()
        {
            Start("No", null);
            ClassBus bus = new ClassBus();
            bus.ReadDefinition();
            // Blanks one return stop's coordinate, so that stop gets no pin while the other return
            // stops still get theirs.
            bus.Items[2].busStation2[1].gps2 = "";
            bus.writeFile();
            Phone phone = new Phone();
            phone.Tap("stationMap.png", "99");
            string shown = phone.Tap("返程");
            Assert.Equal(3, Regex.Matches(shown, "pin Blue").Count);
            Assert.DoesNotContain("pin Blue 西子灣站", shown);
            Assert.Contains("tiles http://", shown);
        }
    }
}
