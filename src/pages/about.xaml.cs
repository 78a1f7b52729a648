/*
 * Code-behind for the about page. Each time the page is navigated to, it shows the assembly
 * version. Its tap handlers open a store search for the publisher's apps, the location privacy
 * page, the store review screen, or a prefilled feedback email.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Reflection;
using System.Xml.Linq;

namespace miraTra.pages
{
    public partial class about : PhoneApplicationPage
    {
        public about()
        {
            InitializeComponent();
        }

        // 當網頁正從尋訪中退出時執行。
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        // 當網頁即將顯示時執行。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string vi = assembly.FullName;
            string[] vis = vi.Split(',');
            // The second comma-separated field of the assembly full name has the form "
            // Version=..."; splitting that field on '=' leaves only the version number.
            softVersion.Text=string.Format("版本 {0}",vis[1].Split('=')[1]);
        }

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {
            // Searches the store for the apps of the publisher that the app's manifest names.
            MarketplaceSearchTask task = new MarketplaceSearchTask();
            task.ContentType = MarketplaceContentType.Applications;
            // Reads the Publisher attribute of the App element in the manifest, so the search term
            // follows whatever publisher the manifest names.
            XDocument manifest = XDocument.Load(Application.GetResourceStream(new Uri("WMAppManifest.xml", UriKind.Relative)).Stream);
            task.SearchTerms = manifest.Root.Element("App").Attribute("Publisher").Value;
            task.Show();
        }

        private void StackPanel_Tap_1(object sender, GestureEventArgs e)
        {
            string clickUrl = "/pages/locationPrivacy.xaml";
            // Relative URI within the app package; NavigationService adds the page to the back
            // stack, so the Back button returns here.
            NavigationService.Navigate(new Uri(clickUrl, UriKind.Relative));
        }

        private void StackPanel_Tap_2(object sender, GestureEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }

        private void StackPanel_Tap_3(object sender, GestureEventArgs e)
        {
            // Opens the mail composer with the recipient, subject and body filled in; the user
            // still decides whether to send it.
            EmailComposeTask task = new Microsoft.Phone.Tasks.EmailComposeTask();
            task.To = "feedback@busapp.example";
            task.Subject = "我有公車小達人建議";
            task.Body = "請說明您所遇到的問題與建議";
            task.Show();
        }
    }
}
