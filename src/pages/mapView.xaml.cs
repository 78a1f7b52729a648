/*
 * Shows a bus route's stations as pushpins on a map, can add the phone's position, and lets the
 * app bar switch between the first, second or both station lists. On navigation, initContent loads
 * the route from Settings.busNode and draws the pins, then initMap centres on a station chosen in
 * Settings.stationID, on a GPS fix, or on the first station of the first list. Redraws follow one
 * order: cleanAllPin removes every map child but the first, refreshStationPin adds pins for
 * refreshStationPinMode, refreshCurrentPin adds the position pin, and refreshMap recentres unless
 * notCenterCurrent is set. Each GeoCoordinateWatcher is stopped after its first reading.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using miraTra.commonClass;
using miraTra.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;

namespace miraTra.pages
{
    public partial class mapView : PhoneApplicationPage
    {
        private MainVM viewModel = new MainVM();
        /// <summary>
        /// Replaced on every StartWatchGPS call and stopped after its first position reading or
        /// when the page is left.
        /// </summary>
        private GeoCoordinateWatcher watcher;
        private int gpsRetry = 0;
        /// <summary>
        /// The single position pin, reused across redraws; each redraw removes it with the other
        /// pins before refreshCurrentPin adds it back.
        /// </summary>
        private Pushpin pin = new Pushpin();
        /// <summary>
        /// Coordinates of the position pin and map centre kept as text, set from a GPS fix or from
        /// the first station, and parsed by refreshCurrentPin and refreshMap.
        /// </summary>
        private String _Latitude = "";
        private String _Longitude = "";
        private ClassBusNode obn;
        private ItemViewModel ivm;
        private LocationRect currentLocationRect;
        private bool isStart = false;
        private DispatcherTimer dt;
        /// <summary>
        /// While true, refreshMap leaves the centre alone; initMap sets it when a station was
        /// chosen, and showStation's timer clears it two seconds later so a GPS fix in that window
        /// does not pull the view off the station.
        /// </summary>
        private Boolean notCenterCurrent;
        private IApplicationBarIconButton appBtnPosition;
        //更新站牌方式 1:去程 2:回程 3:去回程同時
        private int refreshStationPinMode = 1;

        public mapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A watcher still waiting for its first fix is stopped; initMap starts one again when the
        /// page is shown with GPS on.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (watcher != null) { watcher.Stop(); }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // initContent must run first because initMap reads obn, which initContent loads.
            initContent();
            initMap();
        }

        private void initContent()
        {
            appBtnPosition = ApplicationBar.Buttons[0] as IApplicationBarIconButton;
            obn = Settings.busNode.Value;
            PageTitle.Text = String.Format("{0} {1} {2}", obn.busID, obn.busLabel, obn.busFromTo);
            refreshPageTitle();
            refreshStationPin();
        }

        /// <summary>
        /// Modes 1 and 3 both take the first list and mode 2 the second; a first list running from
        /// station A to station Z gives "busID label A &gt; Z".
        /// </summary>
        private void refreshPageTitle()
        {
            String label1 = "";
            String label2 = "";
            // The first and last station of the chosen direction; a direction with no stations (a
            // loop route has no return list) leaves both blank.
            if (refreshStationPinMode == 1 || refreshStationPinMode == 3)
            {
                if (obn.busStation1.Count > 0)
                {
                    label1 = obn.busStation1[0].stationName;
                    label2 = obn.busStation1[obn.busStation1.Count - 1].stationName;
                }
            }
            else if (obn.busStation2.Count > 0)
            {
                label1 = obn.busStation2[0].stationName;
                label2 = obn.busStation2[obn.busStation2.Count - 1].stationName;
            }
            PageTitle.Text = String.Format("{0} {1} {2} > {3}", obn.busID, obn.busLabel, label1, label2);
        }

        private void initMap()
        {
            // Create a custom map tile layer
            MapTileLayer mapLayer = new MapTileLayer();
            GoogleTileSource googleTs = new GoogleTileSource();
            mapLayer.TileSources.Add(googleTs);
            map1.ZoomLevel = 15;
            // Set the map's ZoomBarVisibility property to Visible
            map1.ZoomBarVisibility = Visibility.Visible;
            pin.Location = null;
            // A station chosen on the schedule page takes priority: GPS, if on, only adds the
            // position pin, because notCenterCurrent keeps the fix from moving the centre.
            if (Settings.stationID.Value != String.Empty) 
            {
                notCenterCurrent = true;
                if (Settings.usingGPS.Value != "No")
                {
                    StartWatchGPS();
                }
                showStation();
                return;
            }
            // With GPS on and no station chosen, drawing and centring wait for
            // watcher_PositionChanged.
            if (Settings.usingGPS.Value != "No")
            {
                StartWatchGPS();
                return;
            }
            // This is reached only with GPS off, so refreshCurrentPin returns at once and the map
            // centres on the first station of the first list, where gps2 is the latitude and gps1
            // the longitude.
            if (obn.busStation1.Count > 0)
            {
                _Latitude = obn.busStation1[0].gps2;
                _Longitude = obn.busStation1[0].gps1;
                cleanAllPin();
                refreshStationPin();
                refreshCurrentPin();
                refreshMap();
            }
        }

        /// <summary>
        /// Redraws the station pins, then centres on the station whose stationID matches
        /// Settings.stationID in the list picked by stationDirection, "0" for the first list and
        /// anything else for the second; coordinates that fail to parse leave the centre unchanged.
        /// </summary>
        private void showStation()
        {
            String targetStationID = Settings.stationID.Value;
            cleanAllPin();
            refreshStationPin();
            if (Settings.stationDirection.Value == "0")
            {
                foreach (ClassStationNode cs in obn.busStation1)
                {
                    if (targetStationID == cs.stationID)
                    {
                        try
                        {
                            double gpsLat = double.Parse(cs.gps2);
                            double gpsLon = double.Parse(cs.gps1);
                            map1.Center = new GeoCoordinate(gpsLat, gpsLon);
                        }
                        catch
                        {
                            break;
                        }
                        break;
                    }
                }
            }
            else
            {
                foreach (ClassStationNode cs in obn.busStation2)
                {
                    if (targetStationID == cs.stationID)
                    {
                        try
                        {
                            double gpsLat = double.Parse(cs.gps2);
                            double gpsLon = double.Parse(cs.gps1);
                            map1.Center = new GeoCoordinate(gpsLat, gpsLon);
                        }
                        catch
                        {
                            break;
                        }
                        break;
                    }
                }
            }
            // The timer stops itself on its first Tick, so it fires once; after those 2000 ms a
            // GPS fix may recentre the map again.
            dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromMilliseconds(2000);
            dt.Tick += delegate(object d, System.EventArgs e)
            {
                dt.Stop();
                notCenterCurrent = false;
            };
            dt.Start();
        }

        private void map1_ViewChangeEnd(object sender, MapEventArgs e)
        {
        }

        /// <summary>
        /// Removes children from the end down to index 1 and keeps the first one; with 5 children
        /// it removes indices 4, 3, 2 and 1, and with 0 or 1 children the loop does not run.
        /// </summary>
        private void cleanAllPin()
        {
            for (int i = map1.Children.Count; i > 1; i--)
            {
                map1.Children.RemoveAt(i - 1);
            }
        }

        /// <summary>
        /// Green pins mark the first list and blue pins the second, and mode 3 draws both; a
        /// station whose gps fields fail to parse gets no pin.
        /// </summary>
        private void refreshStationPin()
        {
            if (refreshStationPinMode == 1 || refreshStationPinMode == 3)
            {
                foreach (ClassStationNode cs in obn.busStation1)
                {
                    try
                    {
                        double gpsLat = Double.Parse(cs.gps2);
                        double gpsLon = Double.Parse(cs.gps1);
                        Pushpin pp = new Pushpin();
                        pp.Location = new GeoCoordinate(gpsLat, gpsLon);
                        pp.Background = new SolidColorBrush(Colors.Green);
                        pp.Content = cs.stationName;
                        map1.Children.Add(pp);
                    }
                    catch
                    {
                    }
                }
            }
            if (refreshStationPinMode == 2 || refreshStationPinMode == 3)
            {
                foreach (ClassStationNode cs in obn.busStation2)
                {
                    try
                    {
                        double gpsLat = Double.Parse(cs.gps2);
                        double gpsLon = Double.Parse(cs.gps1);
                        Pushpin pp = new Pushpin();
                        pp.Location = new GeoCoordinate(gpsLat, gpsLon);
                        pp.Background = new SolidColorBrush(Colors.Blue);
                        pp.Content = cs.stationName;
                        map1.Children.Add(pp);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Adds the black position pin at the last stored coordinates, and adds nothing when GPS is
        /// off or the coordinates fail to parse.
        /// </summary>
        private void refreshCurrentPin()
        {
            if (Settings.usingGPS.Value == "No") { return; }
            try
            {
                double _lat;
                double _long;
                _lat = double.Parse(_Latitude);
                _long = double.Parse(_Longitude);
                pin.Location = new GeoCoordinate(_lat, _long);
                pin.Background = new SolidColorBrush(Colors.Black);
                pin.Content = "我在這裡";
                map1.Children.Add(pin);
            }
            catch
            {
            }
        }

        /// <summary>
        /// When GPS is off, the user is asked first: OK stores "Yes" and starts watching, Cancel
        /// leaves it off. When GPS is already on, a new watcher is started to get a fresh fix.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            //是否立即啟動定位服務?
            if (Settings.usingGPS.Value == "No")
            {
                MessageBoxResult rets = MessageBox.Show("您尚未允許本軟體使用定位服務，您是否需要立即啟用定位服務?", "", MessageBoxButton.OKCancel);
                if (rets == MessageBoxResult.OK)
                {
                    Settings.usingGPS.Value = "Yes";
                    StartWatchGPS();
                }
            }
            else
            {
                StartWatchGPS();
            }
        }

        private void StartWatchGPS()
        {
            // Each call stops the last watcher, then creates a new one and attaches its handlers to
            // it.
            if (watcher != null) { watcher.Stop(); }
            watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            watcher.PositionChanged +=new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
            watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            gpsRetry = 0;
            watcher.Start();
        }

        /// <summary>
        /// Only the Disabled status produces a toast; every other status is ignored.
        /// </summary>
        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            //Disabled 您手機尚未啟用位置服務，您可以使用 設定 > 系統 > 位置 功能，來設定是否要開啟位置服務
            //Initializing 正在向/從衛星傳輸數據
            //NoData 此設備提供位置數據，但是位置數據目前不可用
            //Ready 接收位置數據
            if (e.Status == GeoPositionStatus.Disabled)
            {
                ClassMainData.toastMessage("警告訊息", "您手機尚未啟用位置服務，您可以使用 設定 > 系統 > 位置 功能，來設定是否要開啟位置服務");
            }
        }

        /// <summary>
        /// Stops the watcher after this first reading, so the map shows a one-time fix until the
        /// position button asks for another, then runs a full redraw in the usual order.
        /// </summary>
        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            gpsRetry++;
            _Latitude =e.Position.Location.Latitude.ToString();
            _Longitude =e.Position.Location.Longitude.ToString();
            ((GeoCoordinateWatcher)sender).Stop();
            cleanAllPin();
            refreshStationPin();
            refreshCurrentPin();
            refreshMap();
        }

        /// <summary>
        /// isStart is set only once both coordinates parse, and the centre moves only when
        /// notCenterCurrent is false.
        /// </summary>
        private void refreshMap()
        {
            try
            {
                double centerlat = double.Parse(_Latitude);
                double centerlon = double.Parse(_Longitude);
                isStart = true;
                if (notCenterCurrent == false)
                {
                    map1.Center = new GeoCoordinate(centerlat, centerlon);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each of the three buttons sets its mode (1, 2 or 3), redraws the station and position
        /// pins and updates the title, and leaves the map centre unchanged.
        /// </summary>
        private void ApplicationBarIconButton_Click1(object sender, EventArgs e)
        {
            refreshStationPinMode = 1;
            cleanAllPin();
            refreshStationPin();
            refreshCurrentPin();
            refreshPageTitle();
        }

        private void ApplicationBarIconButton_Click2(object sender, EventArgs e)
        {
            refreshStationPinMode = 2;
            cleanAllPin();
            refreshStationPin();
            refreshCurrentPin();
            refreshPageTitle();
        }

        private void ApplicationBarIconButton_Click3(object sender, EventArgs e)
        {
            refreshStationPinMode = 3;
            cleanAllPin();
            refreshStationPin();
            refreshCurrentPin();
            refreshPageTitle();
        }
    }
}
