/*
 * Stores favourites of one route in the phone's store, starts the app against the bus-data server
 * and checks what the main page and the stop list show. StoreFavourites first wipes the store, so
 * each test sees only the favourites it writes. Phone.Show returns the screen as text, and
 * Phone.Tap picks the bracketed tap number nearest before a label. Two tests navigate away and
 * back, or remove a row, while replies are still out.
 */
using System;
using System.Text.RegularExpressions;
using miraTra.commonClass;
using Xunit;

namespace miraTra.Tests
{
    public class LiveDataTests
    {
        /// <summary>Stores favourites of route 紅3: (direction, stop index) pairs.</summary>
        private static void StoreFavourites(params int[] directionAndIndex)
        {
            Phone.CleanStore();
            ClassBus bus = new ClassBus();
            bus.ReadDefinition();
            ClassBusNode route = bus.Items[0];
            ClassFavoriteBus ofb = new ClassFavoriteBus();
            for (int i = 0; i < directionAndIndex.Length; i += 2)
            {
                // Direction 0 takes the stop from busStation1 and any other value from
                // busStation2, so the pair (1, 2) is the third stop of the return list.
                ClassStationNode stop = (directionAndIndex[i] == 0 ? route.busStation1 : route.busStation2)[directionAndIndex[i + 1]];
                ofb.Items.Add(new ClassFavoriteBusNode { busID = route.busID, busLabel = route.busLabel, mbusID = route.mbusID, direction = directionAndIndex[i].ToString(),
                    stationID = stop.stationID, mStationID = stop.mStationID, stationName = stop.stationName });
            }
            ofb.writeFile();
        }

        [Fact]
        public void FavouritesShowTheEstimateOfEachStopInTurn()
        {
            // Three favourites: outbound stops 2 and 0, then return stop 2, stored in that order.
            StoreFavourites(0, 2, 0, 0, 1, 2);
            string shown = new Phone().Show();
            Assert.Contains("- 紅3 高雄車站－前鎮高中 中央公園站 去程 預計 2 分鐘 [13] (remove.png)", shown);
            Assert.Contains("- 紅3 高雄車站－前鎮高中 高雄車站 去程 無法取得更新資料1", shown);
            Assert.Contains("- 紅3 高雄車站－前鎮高中 三多商圈站 返程 預計 0 分鐘", shown);
        }

        [Fact]
        public void RepliesStillOutWhenMainPageIsShownAgainOrTheirRowIsRemovedAreDropped()
        {
            StoreFavourites(0, 2, 0, 0, 1, 2);
            Phone phone = new Phone();
            // Settings and back before the first visit's reply comes in.
            phone.App.RootFrame.Navigate(new Uri("/pages/appSetting.xaml", UriKind.Relative));
            phone.Screen.Back();
            string shown = phone.Show();
            Assert.Contains("中央公園站 去程 預計 2 分鐘", shown);
            Assert.Contains("高雄車站 去程 無法取得更新資料1", shown);
            Assert.Contains("三多商圈站 返程 預計 0 分鐘", shown);
            // A "**" line would mean a message box, so a stale reply must not raise one.
            Assert.DoesNotContain("**", shown);
            // Again, and the first favourite is removed while its reply is out.
            phone.App.RootFrame.Navigate(new Uri("/pages/appSetting.xaml", UriKind.Relative));
            phone.Screen.Back();
            // The number is taken from the text shown before the second visit, so this assumes the
            // remove button keeps its tap number when the page is built again.
            phone.Screen.Tap(int.Parse(Regex.Match(shown, @"中央公園站 .*\[(\d+)\] \(remove").Groups[1].Value));
            shown = phone.Show();
            Assert.Contains("高雄車站 去程 無法取得更新資料1", shown);
            Assert.Contains("三多商圈站 返程 預計 0 分鐘", shown);
            Assert.DoesNotContain("預計 2 分鐘", shown);
            Assert.DoesNotContain("**", shown);
        }

        [Fact]
        public void FavouritesUpdateStopsAtTheFirstFailedRequestWithAMessage()
        {
            StoreFavourites(0, 2, 1, 2);
            // Points the proxy at port 1 on loopback, where the test expects nothing to answer, so
            // every request fails.
            string shown = new Phone("http://127.0.0.1:1").Show();
            Assert.Contains("** MessageBox 錯誤提醒: 更新資料發生錯誤:", shown);
            // Two favourites but one message: the update stops after the first failure.
            Assert.Single(Regex.Matches(shown, "錯誤提醒"));
            // The two spaces mark the row with no estimate.
            Assert.Contains("中央公園站 去程  [13] (remove.png)", shown);
        }

        [Fact]
        public void RemovingAFavouriteDropsItsRowAndSavesAtOnce()
        {
            StoreFavourites(0, 2, 1, 2);
            Phone phone = new Phone();
            string shown = phone.Tap("remove.png", "中央公園站");
            Assert.DoesNotContain("中央公園站", shown);
            Assert.Contains("三多商圈站 返程 預計 0 分鐘", shown);
            // Reading the file straight after the tap checks that removal is saved without leaving
            // the page.
            Assert.DoesNotContain("中央公園站", Phone.ReadStore("FavoriteBus.txt"));
            Assert.Contains("三多商圈站", Phone.ReadStore("FavoriteBus.txt"));
        }

        [Fact]
        public void StopListMarksTheStopsWhereBusesStandInBothDirections()
        {
            Phone.CleanStore();
            string shown = new Phone().Tap("stationList.png", "紅3");
            // Line ends are made "\n" so the match does not depend on the platform's newline.
            Assert.Contains("# 去程\n- (empty.png) 高雄車站  [1] (location.png)", shown.Replace("\r", ""));
            Assert.Contains("- (busOnStation.png) 美麗島站 正在這裡 [3] (location.png) [4] (favorite.png)", shown);
            Assert.Contains("- (busOnStation.png) 三多商圈站 正在這裡 [17] (location.png)", shown);
            Assert.Equal(2, Regex.Matches(shown, "正在這裡").Count);
        }

        [Fact]
        public void AddingAStopFromTheStopListSavesItOnceAndMainPageShowsItsEstimate()
        {
            Phone.CleanStore();
            Phone phone = new Phone();
            phone.Tap("stationList.png", "紅3");
            Assert.Contains("** MessageBox 通知訊息: 已經加入到我到最愛中", phone.Tap("favorite.png", "中央公園站"));
            // A second add of the same stop raises no message, and the next line checks that it is
            // stored only once.
            Assert.DoesNotContain("**", phone.Tap("favorite.png", "中央公園站"));
            Assert.Single(Regex.Matches(Phone.ReadStore("FavoriteBus.txt"), "中央公園站"));
            Assert.Contains("- 紅3 高雄車站－前鎮高中 中央公園站 去程 預計 2 分鐘", phone.Back());
            // A fresh Phone reads the favourite back from the store rather than from the first
            // app's memory.
            Assert.Contains("中央公園站 去程 預計 2 分鐘", new Phone().Show());
        }
    }
}
