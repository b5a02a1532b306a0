using System.Threading;
using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;

namespace FenmeBex.Model
{
    /// <summary>
    /// The splash of the tools library: what it shows (program, status, progress, about-box
    /// colours) and its window, which the window manager opens. Progress and status reach the
    /// window through the subscriptions of SetupSubscriptionManager.
    /// </summary>
    public class SplashHelper
    {
        public static SplashHelper Instance { get; } = new SplashHelper();

        /// <summary>The window manager of the library's host, SupportHelper's.</summary>
        public IWindowManager WindowManager => SupportHelper.WindowManager;

        public SplashInfoData SplashInfo { get; } = new SplashInfoData();

        public ProgressExInfo ProgramProgressExInfo { get; } = new ProgressExInfo();

        public WaitScreenInfoData WaitScreenInfo { get; } = new WaitScreenInfoData();

        public bool IsVisible => _splashInteraction != null;

        private UIInteractionClass _splashInteraction;

        public async Task PreloadAsync()
        {
            var splash = await WindowManager.ExecSplashWindowAsync(new UIInteractionClass(WindowManager), null, SplashInfo.ProgramName, SplashInfo.Status ?? "", 0, true);
            Shown(splash);
        }

        public void Preload() =>
            Shown(WindowManager.ExecSplashWindow(new UIInteractionClass(WindowManager), null, SplashInfo.ProgramName, SplashInfo.Status ?? "", 0, true));

        /// <summary>
        /// Closes the splash window (open until its progress is full).
        /// </summary>
        public void Hide()
        {
            _splashInteraction?.ProgressInteraction.ReportProgressMax();
            _splashInteraction = null;
        }

        /// <summary>
        /// Shows the splash with the given text as its status.
        /// </summary>
        public void ShowWaitScreen(string text)
        {
            SplashInfo.Status = text;
            if (!IsVisible)
                Preload();
        }

        private void Shown(UIInteractionClass splash)
        {
            _splashInteraction = splash;
            // Opened with showMiliseconds 0, the splash closes itself at full progress: then it is no longer visible.
            if (splash.ProgressInteraction is ProgressInteractionAuto progress)
                progress.OnApplyReportProgress += value => { if (value >= progress.Maximum) Interlocked.CompareExchange(ref _splashInteraction, null, splash); };
            SetupSubscriptionManager.Instance.SubscribeToMessageBoxRequest(splash.ExecAction);
            SetupSubscriptionManager.Instance.SubscribeToStatusRequest(splash.ExecAction);
        }

        public class SplashInfoData
        {
            public string ProgramName { get; set; }
            public string ProgramName1 { get; set; }
            public string Status { get; set; }
            public uint Color { get; set; }
            public string ProgramVersion { get; set; }
            public bool IsAboutBox { get; set; }
        }

        public class ProgressExInfo
        {
            public int MaxProgress { get; set; }
            public int Progress { get; set; }
        }

        public class WaitScreenInfoData
        {
            public string StartupProgram => "Starting the program...";
        }
    }
}
