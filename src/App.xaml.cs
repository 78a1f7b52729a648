/*
 * Boots the phone application: the constructor hooks the global exception handler, loads the XAML
 * resources, and then builds the root navigation frame. That frame becomes the visible root only
 * after its first navigation completes. A single MainVM is created lazily through the static
 * ViewModel property, and it is filled with data when the app is reactivated and has no data
 * loaded yet. Navigation failures and unhandled exceptions only break into an attached debugger;
 * otherwise nothing further is done with them here.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using miraTra.ViewModels;

namespace miraTra
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for ViewModel; it stays null until the getter first runs, so the view
        /// model is built on first use rather than at startup.
        /// </summary>
        private static ViewModels.MainVM viewModel = null;
        public static MainVM ViewModel
        {
            get
            {
                if (viewModel == null)
                {
                    viewModel = new MainVM();
                }

                return viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // 全域例外處理常式。
            UnhandledException += Application_UnhandledException;
            
            // 標準 Silverlight 初始化。
            InitializeComponent();

            // 電話特定初始化。
            InitializePhoneApplication();

            // 偵錯時停用閒置偵測。
            if (Debugger.IsAttached)
            {
                // Keeps the phone from locking the screen while a debugger is attached, which
                // would otherwise suspend the app during a debugging session.
                PhoneApplicationService.Current.UserIdleDetectionMode = Microsoft.Phone.Shell.IdleDetectionMode.Disabled;
            }
        }

        // 在應用程式第一次啟動時 (例如，從 [開始] 功能表啟動使用者時) 執行。
        // 啟動 (Launching) 事件不會在還原 (Tombstoned) 啟動應用程式時執行。
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 在應用程式被切換且回到作用中時執行
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // LoadData appends to Items rather than replacing them, so this check keeps a later
            // activation from adding the sample rows a second time.
            if (!ViewModel.IsDataLoaded)
            {
                ViewModel.LoadData();
            }
        }

        // 在應用程式已取消啟用時執行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 在應用程式正在結束時執行 (例如，在按 [返回] 時結束使用者)
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 在瀏覽導覽失敗時執行
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 瀏覽失敗；中斷到偵錯工具
                Debugger.Break();
            }
        }

        // 當發生未處理的例外狀況時要執行的程式碼
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 發生未處理的例外狀況;請中斷到偵錯工具
                Debugger.Break();
            }
        }

        #region 電話應用程式初始化

        // 避免重複初始化電話應用程式
        private bool phoneApplicationInitialized = false;

        // 請勿使用下列程式碼加入額外的初始化
        // 請改置於應用程式建構函式。
        private void InitializePhoneApplication()
        {
            // The flag turns repeated calls into a no-op, so the frame is created and its
            // Navigated and NavigationFailed handlers are attached only once.
            if (phoneApplicationInitialized)
                return;

            // 建立框架 (但尚未將其指派到 RootVisual; 使啟動畫面保留    
            //仍處於作用中狀態)
            RootFrame = new PhoneApplicationFrame();
            // RootFrame is assigned to RootVisual only in CompleteInitializePhoneApplication,
            // after the first navigation finishes, so the splash screen stays visible until the
            // first page is ready.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 處理導覽失敗
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;



            // 確保不再次初始化
            phoneApplicationInitialized = true;
        }

        // 請勿使用下列程式碼加入額外的初始化
        // 它會置於應用程式的啟動畫面之後
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 建立根目錄視覺效果，以便讓 RootVisual 的視覺效果再開啟啟動畫面的後面。
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 移除此處理常式的關係，不再需要
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
