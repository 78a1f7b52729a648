/*
 * Shows a route's details as a list of label/value rows. Every time the page is navigated to,
 * initContent reads the route from Settings.busNode and clears a page-local MainVM. It then adds
 * one ItemViewModel for each detail: weekday and holiday first and last runs, interval, fare
 * method, one-way distance, notes, operator and phone. Finally it binds the list to MainListBox,
 * and the page title combines the route's busID and busLabel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using miraTra.ViewModels;
using miraTra.commonClass;

namespace miraTra.pages
{
    public partial class busInformation : PhoneApplicationPage
    {
        private string busID = "";
        /// <summary>
        /// A page-local view model, separate from App.ViewModel, so these detail rows never mix
        /// with the main list.
        /// </summary>
        MainVM viewModel = new MainVM();
        private ClassBusNode obn;
        ItemViewModel ivm;
        
        public busInformation()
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
        }

        private void initContent()
        {
            busID = NavigationContext.QueryString["busID"];

            obn = Settings.busNode.Value;
            // OnNavigatedTo runs on every arrival, including a return to this page, so clearing
            // first keeps the rows from being added twice.
            viewModel.Items.Clear();
            
            PageTitle.Text = String.Format("{0} {1}",obn.busID,obn.busLabel);
            ivm = new ItemViewModel();
            ivm.LineOne = "平日";
            ivm.LineTwo = String.Format("首班:{0} 末班:{1}", obn.RouteInfo.WeekdayFirst,obn.RouteInfo.WeekdayLast);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "假日";
            ivm.LineTwo = String.Format("首班:{0} 末班:{1}", obn.RouteInfo.HolidayFirst, obn.RouteInfo.HolidayLast);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "發車間距";
            ivm.LineTwo = String.Format("{0}分鐘", obn.RouteInfo.GridSpacing);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "收費方式";
            ivm.LineTwo = String.Format("{0}", obn.RouteInfo.ChargingMethods);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "單程里程";
            // An empty mileage is shown as "0 公里" instead of a bare unit; a null value takes the
            // else branch and is formatted as " 公里".
            if (obn.RouteInfo.One_wayMileage == "")
                ivm.LineTwo = "0 公里";
            else
                ivm.LineTwo = String.Format("{0} 公里", obn.RouteInfo.One_wayMileage);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "備註";
            ivm.LineTwo = String.Format("{0}", obn.RouteInfo.Notes);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "營運單位";
            ivm.LineTwo = String.Format("{0}", obn.RouteInfo.OperatingUnits);
            viewModel.Items.Add(ivm);

            ivm = new ItemViewModel();
            ivm.LineOne = "聯絡電話";
            ivm.LineTwo = String.Format("{0}", obn.RouteInfo.Phone);
            // Removes every '|' from the phone text, so "a|b" becomes "ab".
            ivm.LineTwo = ivm.LineTwo.Replace("|", "");
            viewModel.Items.Add(ivm);

            // Bound after all eight rows are added; the page's DataContext is not changed, only
            // the list's.
            MainListBox.DataContext = viewModel;
        }
    }
}
