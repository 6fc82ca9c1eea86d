/*
 * Sets up the application. Every unhandled exception except ApplicationShouldExit is shown in a
 * message box. The root frame is a toolkit TransitionFrame that becomes the visual only after its
 * first navigation, so the splash screen stays until then. On each launch, settings defaults are
 * added only where a key is missing, the "root" and "trash" folders are made if absent, and
 * IsAppStart is set true and saved. FileTextForTransfer is the shared slot that note pages use to
 * hand text between them.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace Notepad
{
    public partial class App : Application
    {
        /// <summary>
        /// Created once in InitializePhoneApplication, and not shown until its first page has
        /// navigated.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Set by NoteEditor before it opens the title page, then read and cleared by NoteEditor
        /// when it is reached with filepath and directory.
        /// </summary>
        public string FileTextForTransfer { get; set; }

        public App()
        {
            // 全局处理未捕获的异常。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 显示当前设计时
            if (Debugger.IsAttached)
            {
                // 显示设计时的帧频计数器。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 防止应用程序处于空闲状态。
                Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // 启动应用程序时执行的代码 (例如，从“开始”菜单)
        // 应该只执行一次。
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Add throws ArgumentException when the key already exists. Each try block therefore
            // writes a default only on the first launch and keeps any value saved since.
            IsolatedStorageSettings ApplicationSettings = IsolatedStorageSettings.ApplicationSettings;
            
            try {
                ApplicationSettings.Add("HasRunBefore", true);
            }
            catch (System.ArgumentException) { }

            try { ApplicationSettings.Add("DisplayNoteTitleSetting", true); }
            catch (System.ArgumentException) { }

            try { ApplicationSettings.Add("DisplayFilePathSetting", false); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("DisplayBackDirectorySetting", true); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("DisplayFileExtensionSetting", false); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("OpenToFoldersListSetting", false); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("QuickSaveByDefaultSetting", false); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("BackKeyUpDirectorySetting", false); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("IsAppStart", true); }
            catch (System.ArgumentException) { }
            try { ApplicationSettings.Add("IsFirstClose", true); }
            catch (System.ArgumentException) { }

            // NoteEditor's landing case uses "root\\" and hides its app bar for "trash", so both
            // folders are made sure of here.
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isf.DirectoryExists("root"))
                {
                    isf.CreateDirectory("root");
                }

                if (!isf.DirectoryExists("trash"))
                {
                    isf.CreateDirectory("trash");
                }
            }
			
            // Unlike the defaults above, this key is reset on every launch; Save writes all the
            // changes to storage.
            ApplicationSettings["IsAppStart"] = true;
		    ApplicationSettings.Save();
        }

        // 应用程序激活(被带到前台)时执行的代码
        // 此代码不执行首次启动。
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 应用程序停用(发送到后台)时执行的代码
        // 此代码不在应用程序关闭时执行。
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 应用程序关闭(例如，用户点击“后退”)时执行的代码
        // 应用程序停用时不会调用此代码。
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航至某个页面失败时执行的代码
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
        }


        /// <summary>
        /// ApplicationShouldExit is skipped so that shutdown goes through without a message.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Necessary to allow Microsoft.Phone.Tasks.LaunchUriTask to
            // shut down the application gracefully.
            if (e.ExceptionObject.GetType() != typeof(ApplicationShouldExit))
            {
                MessageBox.Show(e.ExceptionObject.Message, "An error ocurred", MessageBoxButton.OK);
            }
        }


        // 初始化电话应用程序(例如，Windows Phone 专用事件)
        private void InitializePhoneApplication()
        {
            // The flag keeps the frame and its handlers from being created twice.
            if (phoneApplicationInitialized)
                return;

            // 创建框架，但先不将它设置为 RootVisual；这允许闪屏
            // 保持活动状态，直到准备呈现应用程序。
            RootFrame = new TransitionFrame();
            // Handled once: CompleteInitializePhoneApplication sets the root visual and then
            // unhooks itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航失败
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // 完成初始化应用程序(例如，要求身份验证的情况)
        // 确保不向此函数重复添加处理程序。
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Ensure we don't initialize again
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #region 电话应用程序初始化

        // 避免双重初始化
        private bool phoneApplicationInitialized = false;

        #endregion
    }
}
