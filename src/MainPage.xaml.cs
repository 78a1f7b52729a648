/*
 * Drives the main page: it lists every bus route with icons for route information, stop list, map
 * and adding a favourite, and it lists the saved favourite stops. Each time the page is shown,
 * both lists are reloaded from storage and a chain of requests starts that fills each favourite
 * row with an expected arrival time, one favourite at a time. favoritorIdx is the shared cursor:
 * prepareUpdate starts a request while it points at a favourite, the completion handler moves it
 * forward, and removing a favourite adjusts it. Route taps put the chosen route node in
 * Settings.busNode and navigate with busID in the query string.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Shapes;
using Microsoft.Phone.Shell;
using miraTra.ViewModels;
using miraTra.commonClass;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.IO;
using System.Text;

using System.Windows.Controls.Maps;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using System.Device.Location;
using System.Runtime.Serialization.Json;

namespace miraTra
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Route set filled by ReadDefinition; the tap handlers look a route up in it by busID.
        /// </summary>
        ClassBus bus = new ClassBus();
        /// <summary>
        /// Saved favourites; their Items stay index-aligned with viewModelFavorite.Items, and both
        /// the update chain and removal depend on that.
        /// </summary>
        ClassFavoriteBus ofb = new ClassFavoriteBus();
        /// <summary>
        /// Holds the last decoded arrival reply and is read only inside the completion handler.
        /// </summary>
        ClassStationQueryResultNode osqrn = new ClassStationQueryResultNode();
        MainVM viewModel = new MainVM();
        MainVM viewModelFavorite = new MainVM();
        /// <summary>
        /// Index of the favourite whose arrival time is being fetched: -1 until the page is first
        /// shown, and equal to the favourite count once the chain has finished.
        /// </summary>
        int favoritorIdx = -1;
        /// <summary>
        /// Replaced by a new instance for every request, so the completion handler can tell a
        /// current reply from a stale one by comparing sender.
        /// </summary>
        WebClient webClient = new WebClient();

        #region 初始化
        // 建構函式
        public MainPage()
        {
            InitializeComponent();
            Loaded += MainPage_Loaded;
        }

        // 載入要被繫結的資料
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The app-wide view model is loaded only once; later page loads skip it.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Runs on every arrival at the page, including return from a route page, so changes
            // made to the stored favourites while away are picked up.
            initList();
            bindList();
            // Restarting at 0 makes getSysLocs replace webClient, so a reply still pending from an
            // earlier visit is ignored.
            favoritorIdx = 0;
            prepareUpdate();
        }
        void prepareUpdate()
        {
            // With no favourites Count - 1 is -1, so 0 <= -1 fails and the bar just stops; with 3
            // favourites requests go out for 0, 1 and 2, and index 3 ends the chain.
            if (favoritorIdx <= (ofb.Items.Count - 1))
            {
                perfProBar.IsIndeterminate = true;
                // 收到GPS中心資料 
                getSysLocs();
            }
            else
            {
                perfProBar.IsIndeterminate = false;
            }
        }
        void initList()
        {
            // Both collections are cleared before refilling, so repeated visits don't duplicate
            // rows.
            viewModel.Items.Clear();
            viewModelFavorite.Items.Clear();
            // 讀入所有bus資料集
            bus.ReadDefinition();
            // Reading replaces ofb.Items, so it must run before the favourite loop below and
            // before any index into that list.
            ofb.ReadDefinition();
            // 清空站牌ID
            Settings.stationID.Value = "";

            ItemViewModel item;

            // 綁定所有路線
            foreach (ClassBusNode node in bus.Items)
            {
                item = new ItemViewModel();
                item.LineOne = node.busLabel;
                item.LineTwo = node.busID;
                // Every route row gets the same four action icons; the tap handlers expect the
                // route's busID as each icon's Tag.
                item.LineThree = string.Format("/miraTra;component/Images/{0}", "busInformation.png");
                item.LineFour = string.Format("/miraTra;component/Images/{0}", "stationList.png");
                item.LineFive = string.Format("/miraTra;component/Images/{0}", "stationMap.png");
                item.LineSix = string.Format("/miraTra;component/Images/{0}", "addFavoritor.png");
                viewModel.Items.Add(item);
            }

            // 綁定最愛路線
            foreach (ClassFavoriteBusNode node in ofb.Items)
            {
                item = new ItemViewModel();
                item.LineOne = string.Format("{0} {1}", node.busID, node.busLabel);
                item.LineTwo = node.stationName;
                // "0" shows the outbound label; any other value, null included, shows the return
                // label.
                if (node.direction == "0")
                {
                    item.LineFour = "去程";
                }
                else
                {
                    item.LineFour = "返程";
                }
                item.LineSix = string.Format("/miraTra;component/Images/{0}", "remove.png");
                // Packs five tab-separated fields in the order removeFavoritor_Tap reads them back
                // (busID, stationID, direction, stationName, mStationID), so no field may contain
                // a tab.
                item.LineSeven = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", node.busID, node.stationID, node.direction,node.stationName,node.mStationID);

                // Rows follow the order of ofb.Items, so a row's index equals the index of its
                // favourite.
                viewModelFavorite.Items.Add(item);
            }

        }
        void bindList()
        {
            allBusList.DataContext = viewModel;
            favoriteList.DataContext = viewModelFavorite;
        }

        private void allBusList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 無動作
        }

        private void busInformation_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tag must hold a busID; the matching route node is stored in the shared busNode
            // setting before navigating, and busID also goes in the query string.
            string busID=(string)((Rectangle)sender).Tag;
            int n_idx = bus.findIndex(busID);
            Settings.busNode.Value = bus.Items[n_idx];
            string tfile = String.Format("/pages/busInformation.xaml?busID={0}", busID);
            NavigationService.Navigate(new Uri(tfile, UriKind.Relative));
        }

        private void stationList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string busID = (string)((Rectangle)sender).Tag;
            int n_idx = bus.findIndex(busID);
            Settings.busNode.Value = bus.Items[n_idx];
            string tfile = String.Format("/pages/busStationSchedule.xaml?busID={0}", busID);
            NavigationService.Navigate(new Uri(tfile, UriKind.Relative));
        }

        private void stationMap_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string busID = (string)((Rectangle)sender).Tag;
            int n_idx = bus.findIndex(busID);
            Settings.busNode.Value = bus.Items[n_idx];
            // Unlike the other two route taps, this one also resets stationID to empty, as
            // initList does.
            Settings.stationID.Value = "";
            string tfile = String.Format("/pages/mapView.xaml?busID={0}", busID);
            NavigationService.Navigate(new Uri(tfile, UriKind.Relative));
        }

        /// <summary>
        /// Favourites are stops, so this opens the route's stop list, where a stop is added.
        /// </summary>
        private void addFavoritor_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            stationList_Tap(sender, e);
        }

        #endregion

        #region 動態更新
        void getSysLocs()
        {
            // Requires favoritorIdx to point at an existing favourite; prepareUpdate checks this
            // before calling.
            perfProBar.IsIndeterminate = true;
            webClient = null;
            System.GC.Collect();
            // A fresh client for each request; the handler is attached only to it, and the
            // stale-reply check compares sender against this field.
            webClient = new WebClient();

            string v_param = "";
            // The query uses the favourite's mStationID, mbusID and direction, not its stationID
            // or busID.
            v_param = String.Format(@"http://api.bus-data.example/mLab/khbus/QueryMobileStation.php?stopId={0}&pathId={1}&$direction={2}", ofb.Items[favoritorIdx].mStationID,ofb.Items[favoritorIdx].mbusID,ofb.Items[favoritorIdx].direction);

            UriBuilder uribuilder = new UriBuilder(v_param);
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(getSysLocs_UploadStringComplete);
            // The call returns at once; the chain continues only from the completion handler.
            webClient.UploadStringAsync(uribuilder.Uri, "GET");

        }
        /// <summary>
        /// Writes the result into the row at favoritorIdx, then moves on to the next favourite.
        /// When the request fails, e.Result throws, the catch shows a message, and the chain stops
        /// there. A reply to a request that a later one has replaced (the page was shown again, or
        /// its favourite was removed) is dropped, so only one chain runs.
        /// </summary>
        void getSysLocs_UploadStringComplete(object sender, UploadStringCompletedEventArgs e)
        {
            if (sender != webClient) { return; }
            // Turned off here; prepareUpdate turns it back on if another favourite remains.
            perfProBar.IsIndeterminate = false;
            try
            {
                // A null result writes nothing and does not advance, so the chain ends quietly at
                // this favourite.
                if (e.Result != null) //如果有做才做
                {
                    using (MemoryStream memorystream = new MemoryStream(Encoding.UTF8.GetBytes(e.Result)))
                    {
                        var sdc = new DataContractJsonSerializer(typeof(ClassStationQueryResultNode));
                        // A malformed reply throws here and lands in the catch, which also ends
                        // the chain.
                        osqrn = (ClassStationQueryResultNode)sdc.ReadObject(memorystream);
                        // The service reports no estimate as the literal string "false"; any other
                        // value is shown as minutes, so "5" becomes 預計 5 分鐘.
                        if (osqrn.remendTimes == "false")
                        {
                            viewModelFavorite.Items[favoritorIdx].LineFive = "無法取得更新資料1";
                        }
                        else
                        {
                            viewModelFavorite.Items[favoritorIdx].LineFive = String.Format("預計 {0} 分鐘", osqrn.remendTimes);
                        }
                        // Advancing and calling prepareUpdate from inside the handler keeps only
                        // one request in flight at a time.
                        favoritorIdx++;
                        prepareUpdate();

                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("更新資料發生錯誤:{0}", ex.Message), "錯誤提醒", MessageBoxButton.OK);
                
            }

        }

        #endregion

        #region 功能函式
        // 移除我的最愛
        private void removeFavoritor_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string strData = (string)((Rectangle)sender).Tag;
            // Field order must match the tab-joined LineSeven string built in initList.
            string[] strArray = ClassMainData.re_tab.Split(strData);
            string busID = strArray[0];
            string stationID = strArray[1];
            string direction = strArray[2];
            string stationName = strArray[3];
            string mStationID = strArray[4];
            int idx = -1;
            // Only busID, stationID and direction identify the favourite here.
            idx=ofb.findFavorite(busID, stationID, direction);
            // With three favourites and the chain done (favoritorIdx 3), removing index 1 lowers
            // it to 2, the new count, so no request starts.
            if (idx >= 0)
            {
                ofb.Items.RemoveAt(idx);
                // Removing the same index from both lists keeps them aligned.
                viewModelFavorite.Items.RemoveAt(idx);
                // Saved at once, so the reload in initList on the next visit won't bring the
                // removed favourite back.
                ofb.writeFile();
                // favoritorIdx keeps to the favourite being fetched; when that one is removed, the
                // next one is fetched now and the removed one's reply is dropped.
                if (idx < favoritorIdx) { favoritorIdx--; }
                else if (idx == favoritorIdx) { prepareUpdate(); }
            }

        }
        #endregion
        #region 模組功能
        // 設定
        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            string tfile = "/pages/appSetting.xaml";
            // The lists and arrival times are rebuilt by OnNavigatedTo when the user comes back to
            // this page.
            NavigationService.Navigate(new Uri(tfile, UriKind.Relative));
        }

        #endregion

        #region 關於

        private void ApplicationBarMenuItem_Click_3(object sender, EventArgs e)
        {
            string tfile = "/pages/about.xaml";
            NavigationService.Navigate(new Uri(tfile, UriKind.Relative));
        }
        #endregion
    }
}
