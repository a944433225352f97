/*
 * Sets up the phone application. The constructor hooks the unhandled-exception handler, loads the
 * XAML and builds the root navigation frame, which becomes the visible root only after its first
 * navigation completes. On launch, a message box warns when no network is available. With a
 * debugger attached, it shows the frame-rate counter, keeps the screen awake, and breaks into the
 * debugger on navigation failures and unhandled exceptions; without one, those two handlers do
 * nothing.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Net.NetworkInformation;
namespace EnChDictory
{
    public partial class App : Application
    {

        /// <summary>
        /// 提供对手机框架的根框架的轻松访问。
        /// </summary>
        /// <returns>手机框架的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        // 指示手机应用程序初始化是否已完成的特定于手机的变量。
        // 用于确保应用程序的初始化仅发生一次

        private bool phoneApplicationInitialized = false;

        // 构造函数
        public App()
        {
            // 处理未捕获的异常
            UnhandledException += Application_UnhandledException;

            // The exception handler is attached before this call, so errors raised while the XAML
            // loads already reach it.
            InitializeComponent();

            // 特定于手机的初始化
            InitializePhoneApplication();

            // 显示在调试过程中的图形分析信息
            if (Debugger.IsAttached)
            {
                // 显示当前帧速率计数器
                Current.Host.Settings.EnableFrameRateCounter = true;

                // 调试时禁用空闲检测，防止屏幕关闭。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // 启动应用程序时执行的代码(例如，来自“开始”)
        // 在应用程序缓存激活时，将不执行此代码
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The check runs only on a fresh launch, and the warning does not stop startup;
            // nothing else reads the result.
            if (!hasInternet)
            {
                MessageBox.Show("本程序需要有网络支持，你的手机目前尚未接入网络！");
            }
        }
        

        /// <summary>
        /// Reports only whether some network connection is available, not whether a given server
        /// answers; the search button repeats the same check before every lookup.
        /// </summary>
        private static bool hasInternet
        {
            get
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                    return true;
                return false;
            }
        }

        // 激活应用程序时要执行的代码(从任务切换器切回时)
        // 首次启动应用程序时，不会执行此代码
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 停用应用程序时要执行的代码(潜在地，在任务开关中选择另一个应用程序时)
        // 应用程序关闭时，不会执行此代码
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 终止应用程序时执行的代码(例如，当用户键入后退时)
        // 此代码在应用程序暂停时不执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {

        }

        // 导航失败时要执行的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // The failure has an effect only while a debugger is attached; in a normal run nothing
            // happens here.
            if (Debugger.IsAttached)
            {
                // 导航失败时中断进入调试程序
                Debugger.Break();
            }
        }

        // 出现未处理异常时要执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is neither marked as handled nor logged; the only effect is pausing an
            // attached debugger.
            if (Debugger.IsAttached)
            {
                // 发生未处理的异常时中断进入调试程序
                Debugger.Break();
            }
        }

        #region 特定于手机的应用程序初始化

        /// <summary>
        /// 创建根框架并注册导航事件，确保只初始化一次。
        /// </summary>
        private void InitializePhoneApplication()
        {
            // The flag is set at the end of this method, so a second call returns at once and
            // keeps the existing frame and its handlers.
            if (phoneApplicationInitialized)
                return;

            // 创建框架，但暂不将其设置为根视觉对象
            RootFrame = new PhoneApplicationFrame();
            // The frame is not made the root visual here; the first Navigated event does that, so
            // the screen switches to the frame only once it holds a page.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航失败
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保没有重新初始化
            phoneApplicationInitialized = true;
        }

        // 请勿向此方法添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置要呈现的根视觉对象
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 停止侦听以后的导航
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion
    }
}
