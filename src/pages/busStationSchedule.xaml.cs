/*
 * Shows the stations of the bus route held in Settings.busNode as two lists, one for each
 * direction, then posts a query for live bus positions and marks the stations where a bus is
 * reported. OnNavigatedTo runs initContent before getSysLocs because the completion handler
 * updates list items by index, so the lists must already be filled. The two tap handlers split the
 * sender's Tag string on ClassMainData.re_tab into five fields, in the same order that LineSix is
 * built. The location tap stores the station in Settings and opens the map page, and the favorite
 * tap appends a new entry to the saved favorites file.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using miraTra.commonClass;
using miraTra.ViewModels;
using Microsoft.Phone.Controls;

namespace miraTra.pages
{
    public partial class busStationSchedule : PhoneApplicationPage
    {
        private String busID = "";
        /// <summary>
        /// viewModel1 backs allStation1 (the first direction) and viewModel2 backs allStation2 (the
        /// second); refreshBusSchedule indexes into their Items by station position.
        /// </summary>
        private MainVM viewModel1 = new MainVM();
        private MainVM viewModel2 = new MainVM();
        /// <summary>
        /// Holds the saved favorites; initContent reloads them on each navigation, and favorite_Tap
        /// checks this list for an existing entry before adding one.
        /// </summary>
        private ClassFavoriteBus ofb = new ClassFavoriteBus();
        private ClassBusNode obn;
        private ClassBusQueryResultNode obqrn = new ClassBusQueryResultNode();
        /// <summary>
        /// getSysLocs replaces this client with a new instance on every call, so each request gets
        /// its own client and completion handler.
        /// </summary>
        private WebClient webClient = new WebClient();
        private global::miraTra.ItemViewModel ivm;

        public busStationSchedule()
        {
            InitializeComponent();
        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            initContent();
            getSysLocs();
        }

        /// <summary>
        /// Rebuilds both lists from scratch each time the page is shown; the Clear calls keep
        /// repeated navigations from duplicating rows.
        /// </summary>
        private void initContent()
        {
            ofb.ReadDefinition();
            obn = Settings.busNode.Value;
            thisPage.Title = String.Format("{0} {1}", obn.busID, obn.busLabel);
            viewModel1.Items.Clear();
            foreach (ClassStationNode item in obn.busStation1)
            {
                ivm = new ItemViewModel();
                ivm.LineOne = item.stationName;
                ivm.LineSeven = item.mStationID;
                // Every row starts with the empty image here, and refreshBusSchedule swaps in the
                // bus-on-station image for stations where a bus is reported.
                ivm.LineThree = "/miraTra;component/Images/empty.png";
                ivm.LineFour = "/miraTra;component/Images/location.png";
                ivm.LineFive = "/miraTra;component/Images/favorite.png";
                // A null mStationID is replaced on the shared station node itself, so the Tag
                // string always has five fields; LineSeven was assigned before this and keeps the
                // null.
                if (item.mStationID == null)
                {
                    item.mStationID = System.String.Empty;
                }
                // Packs busID, stationID, the direction "0" for this list, the station name and
                // mStationID, separated by tabs; for example busID 100, stationID 5, name A and an
                // empty mStationID give "100\t5\t0\tA\t".
                ivm.LineSix = String.Format("{0}\t{1}\t{2}\t{3}\t{4}", obn.busID, item.stationID, "0", item.stationName, item.mStationID);
                viewModel1.Items.Add(ivm);
            }
            viewModel2.Items.Clear();
            foreach (ClassStationNode item in obn.busStation2)
            {
                ivm = new ItemViewModel();
                ivm.LineOne = item.stationName;
                ivm.LineSeven = item.mStationID;
                ivm.LineThree = "/miraTra;component/Images/empty.png";
                ivm.LineFour = "/miraTra;component/Images/location.png";
                ivm.LineFive = "/miraTra;component/Images/favorite.png";
                if (item.mStationID == null)
                {
                    item.mStationID = System.String.Empty;
                }
                // Same layout as the first list, but with direction "1", which viewStationMap_Tap
                // passes on and mapView reads as the second list.
                ivm.LineSix = String.Format("{0}\t{1}\t{2}\t{3}\t{4}", obn.busID, item.stationID, "1", item.stationName, item.mStationID);
                viewModel2.Items.Add(ivm);
            }
            this.allStation1.DataContext = viewModel1;
            this.allStation2.DataContext = viewModel2;
        }

        /// <summary>
        /// Builds a multipart/form-data body by hand with two fields, pathId set to the route's
        /// mbusID and queryType set to RealTimeBusLocation, and posts it asynchronously; the
        /// progress bar spins until the completion handler runs.
        /// </summary>
        private void getSysLocs()
        {
            this.perfProBar.IsIndeterminate = true;
            // Dropping the old client and creating a new one means the handler attached below is
            // the only one on the client that sends this request.
            webClient = null;
            GC.Collect();
            webClient = new WebClient();
            String postData = "";
            String boundary = "---------------------------7d935033608e2";
            StringBuilder sb = new StringBuilder();
            // Each part opens with a boundary line, then a Content-Disposition header naming the
            // field, a blank line and the value.
            sb.AppendFormat("--{0}\r\n", boundary);
            sb.AppendFormat("Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}\r\n", "pathId", obn.mbusID);
            sb.AppendFormat("--{0}\r\n", boundary);
            sb.AppendFormat("Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}\r\n", "queryType", "RealTimeBusLocation");
            sb.AppendFormat("--{0}\r\n", boundary);
            postData = sb.ToString();
            webClient.Headers[HttpRequestHeader.ContentLength] = sb.Length.ToString();
            // The boundary named in Content-Type must match the one written between the parts, or
            // the server cannot split the fields apart.
            webClient.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=" + boundary;
            UriBuilder uribuilder = new UriBuilder("http://www.transit-query.example/mLab/khbus/QueryMobileBusNo.php");
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(getSysLocs_UploadStringComplete);
            webClient.UploadStringAsync(uribuilder.Uri, "POST", postData);
        }

        /// <summary>
        /// Reading e.Result throws when the request failed, and a JSON parse error also throws;
        /// both land in the catch, which shows the exception message in a dialog.
        /// </summary>
        private void getSysLocs_UploadStringComplete(object sender, UploadStringCompletedEventArgs e)
        {
            perfProBar.IsIndeterminate = false;
            try
            {
                if (e.Result != null)
                {
                    using (var memoryStream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(e.Result)))
                    {
                        DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ClassBusQueryResultNode));
                        obqrn = (ClassBusQueryResultNode)(ser.ReadObject(memoryStream));
                        refreshBusSchedule();
                        perfProBar.IsIndeterminate = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("更新資料發生錯誤:{0}", ex.Message), "錯誤提醒", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// For each station name in BusStatus1 or BusStatus2, findStationName looks up its position
        /// in direction 0 or 1, and that row gets the status text and the bus image; a negative
        /// index skips the name. The index is used directly in Items, which relies on initContent
        /// having added the rows in the same order as busStation1 and busStation2.
        /// </summary>
        private void refreshBusSchedule()
        {
            int idx = -1;
            foreach (String item in obqrn.BusStatus1)
            {
                idx = obn.findStationName(0, item);
                if (idx >= 0)
                {
                    ivm = viewModel1.Items[idx];
                    ivm.LineTwo = "正在這裡";
                    ivm.LineThree = "/miraTra;component/Images/busOnStation.png";
                    viewModel1.Items[idx] = ivm;
                }
            }
            foreach (String item in obqrn.BusStatus2)
            {
                idx = obn.findStationName(1, item);
                if (idx >= 0)
                {
                    ivm = viewModel2.Items[idx];
                    ivm.LineTwo = "正在這裡";
                    ivm.LineThree = "/miraTra;component/Images/busOnStation.png";
                    viewModel2.Items[idx] = ivm;
                }
            }
        }

        /// <summary>
        /// Stores the tapped station's ID and direction in Settings, where mapView.initMap and
        /// showStation read them, and passes only busID in the query string.
        /// </summary>
        private void viewStationMap_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            String strData = r.Tag as String;
            String[] strArray = ClassMainData.re_tab.Split(strData);
            String busID = strArray[0];
            String stationID = strArray[1];
            String direction = strArray[2];
            String label = strArray[3];
            String mStationID = strArray[4];
            // A non-empty stationID makes mapView centre on this station, and direction "0"
            // selects its first station list.
            Settings.stationID.Value = stationID;
            Settings.stationDirection.Value = direction;
            String naviString;
            naviString = String.Format("/pages/mapView.xaml?busID={0}", busID);
            NavigationService.Navigate(new Uri(naviString, UriKind.Relative));
        }

        /// <summary>
        /// Adds the station only when findFavorite returns -1 for its bus, station and direction,
        /// then writes the whole list to file; tapping a station that is already saved does
        /// nothing. The route fields come from obn rather than from the busID in the Tag.
        /// </summary>
        private void favorite_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            String strData = r.Tag as String;
            String[] strArray = ClassMainData.re_tab.Split(strData);
            String busID = strArray[0];
            String stationID = strArray[1];
            String direction = strArray[2];
            String label = strArray[3];
            String mStationID = strArray[4];
            int p = -1;
            p = ofb.findFavorite(busID, stationID, direction);
            if (p == -1)
            {
                ClassFavoriteBusNode ofbn = new ClassFavoriteBusNode();
                ofbn.busID = obn.busID;
                ofbn.busLabel = obn.busLabel;
                ofbn.busFromTo = obn.busFromTo;
                ofbn.mbusID = obn.mbusID;
                ofbn.direction = direction;
                ofbn.stationID = stationID;
                ofbn.mStationID = mStationID;
                ofbn.stationName = label;
                ofb.Items.Add(ofbn);
                ofb.writeFile();
                MessageBox.Show("已經加入到我到最愛中", "通知訊息", MessageBoxButton.OK);
            }
        }
    }
}
