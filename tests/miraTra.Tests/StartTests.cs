/*
 * Drives the app through the Phone harness, which renders the current screen as text and simulates
 * taps and the back key. The tests cover the start page, the route list, route information,
 * settings, the about page and the add-favourite icon. Each test wipes the store first, so the
 * route list is seeded from the package. Show, Tap and Back return the rendered text, and the
 * asserts search it for page headers such as "== MainPage ==", for rows that begin with "- ", and
 * for launcher tasks, which appear as "** " lines.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using miraTra.commonClass;
using Xunit;

namespace miraTra.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainPageInTheRootFrameAndBackThereClosesTheApp()
        {
            Phone.CleanStore();
            Phone phone = new Phone();
            Assert.StartsWith("== MainPage ==", phone.Show());
            Assert.Same(phone.App.RootFrame, Application.Current.RootVisual);
            // Back on the first page returns false, which means the app closes instead of
            // navigating.
            Assert.False(phone.Screen.Back());
        }

        [Fact]
        public void RouteListIsSeededFromThePackageThenReadFromTheStore()
        {
            Phone.CleanStore();
            // The row for 60 shows its label, its id, a bracketed figure and the icon that taps
            // reach it by.
            Assert.Contains("- 金獅湖－鳳山 60 [5] (busInformation.png)", new Phone().Show());
            ClassBus bus = new ClassBus();
            bus.ReadDefinition();
            bus.Items[1].busLabel = "改過的路線";
            // A new Phone shows the edited label, so after seeding the list comes from the store
            // file and not from the package.
            bus.writeFile();
            Assert.Contains("- 改過的路線 60", new Phone().Show());
        }

        [Fact]
        public void RouteInformationShowsEveryRowAndBackReturnsToTheList()
        {
            Phone.CleanStore();
            Phone phone = new Phone();
            // A tap is matched by icon name and route id, and this one opens that route's
            // information page.
            string shown = phone.Tap("busInformation.png", "紅3");
            Assert.Contains("紅3 高雄車站－前鎮高中", shown);
            Assert.Contains("- 平日 首班:06:00 末班:22:30", shown);
            Assert.Contains("- 假日 首班:06:30 末班:22:00", shown);
            Assert.Contains("- 發車間距 10-15分鐘", shown);
            Assert.Contains("- 收費方式 一段票", shown);
            Assert.Contains("- 單程里程 8.6 公里", shown);
            Assert.Contains("- 備註 行經捷運紅線各站", shown);
            Assert.Contains("- 營運單位 高雄市公車處", shown);
            Assert.Contains("- 聯絡電話 077491234", shown);
            Assert.StartsWith("== MainPage ==", phone.Back());
            // Route 60 still renders a distance row, showing 0.
            Assert.Contains("- 單程里程 0 公里", phone.Tap("busInformation.png", "60"));
        }

        [Fact]
        public void SettingsTurnGpsOnAndOffAndShowItAgain()
        {
            Phone.CleanStore();
            // Starting from No makes the checkbox begin unchecked.
            Settings.usingGPS.Value = "No";
            Phone phone = new Phone();
            Assert.Contains("[ ] 使用定位服務", phone.Tap("設定"));
            phone.Tap("使用定位服務");
            Assert.Equal("Yes", Settings.usingGPS.Value);
            phone.Back();
            Assert.False(phone.Screen.Back());
            // A new run: nothing of the last one is left in memory.
            IsolatedStorageSettings.ApplicationSettings.Clear();
            // After the refresh the Yes chosen earlier still shows, so the choice outlives the
            // cleared ApplicationSettings.
            Settings.usingGPS.ForceRefresh();
            phone = new Phone();
            Assert.Contains("[x] 使用定位服務", phone.Tap("設定"));
            // A second tap turns the option back off and stores No.
            Assert.Contains("[ ] 使用定位服務", phone.Tap("使用定位服務"));
            Assert.Equal("No", Settings.usingGPS.Value);
        }

        [Fact]
        public void AboutShowsTheVersionPrivacyReviewFeedbackAndMoreApps()
        {
            Phone.CleanStore();
            Phone phone = new Phone();
            Assert.Contains("版本 1.0.0.0", phone.Tap("關於"));
            Assert.Contains("您的位置資訊不會被儲存，也不會傳送給任何人。", phone.Tap("位置隱私權"));
            // Back returns to the About page so that the next taps find its items.
            phone.Back();
            Assert.Contains("** MarketplaceReviewTask", phone.Tap("評分與評論"));
            Assert.Contains("** EmailComposeTask to feedback@busapp.example, subject 我有公車小達人建議, body 請說明您所遇到的問題與建議", phone.Tap("意見回饋"));
            Assert.Contains("** MarketplaceSearchTask Applications: miraTra", phone.Tap("更多應用程式"));
        }

        [Fact]
        public void AddFavouriteIconOpensThatRoutesStopList()
        {
            Phone.CleanStore();
            // The add-favourite icon leads to the stop schedule page, where every stop is listed
            // with the empty.png marker.
            string shown = new Phone().Tap("addFavoritor.png", "60");
            Assert.Contains("== busStationSchedule ==", shown);
            Assert.Contains("60 金獅湖－鳳山", shown);
            Assert.Contains("- (empty.png) 金獅湖站", shown);
        }
    }
}
