/*
 * Keeps the usingGPS check box on the settings page in step with the stored Settings.usingGPS
 * value, which this page writes as the strings "Yes" or "No".
 */
using System.Windows;
using miraTra.commonClass;
using Microsoft.Phone.Controls;

namespace miraTra.pages
{
    public partial class appSetting : PhoneApplicationPage
    {
        public appSetting()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only the exact string "No" unchecks the box, and any other stored value shows it
            // checked.
            if (Settings.usingGPS.Value == "No")
            {
                this.usingGPS.IsChecked = false;
            }
            else
            {
                this.usingGPS.IsChecked = true;
            }
        }

        private void usingGPS_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it with true treats a null state as
            // unchecked and stores "No".
            if (usingGPS.IsChecked == true)
            {
                Settings.usingGPS.Value = "Yes";
            }
            else
            {
                Settings.usingGPS.Value = "No";
            }
        }
    }
}
