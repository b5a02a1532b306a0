using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MileRex;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Setup.Installing;

namespace ElriLia.Model.Shared.Setup
{
    /// <summary>
    /// The setup run of the current flow of control: what the setup door was asked to do. The
    /// starters, which are built without arguments, and the installer read it.
    /// </summary>
    public static partial class Controller
    {
        private static readonly AsyncLocal<RunParameters> _run = new AsyncLocal<RunParameters>();

        public static RunParameters Run
        {
            get => _run.Value ??= new RunParameters();
            set => _run.Value = value;
        }

        /// <summary>
        /// Uninstalls the program of the run. False when it was not installed there.
        /// </summary>
        public static Task<bool> ApplyDelete(UIInteractionClass uiInteraction)
        {
            var installDirectory = Run.InstallDirectory;
            return Task.Run(() => Installer.Delete(installDirectory, new Progress(uiInteraction)));
        }

        public class RunParameters
        {
            public string ProgramId { get; set; }
            public string SetupDirectory { get; set; }
            public string InstallDirectory { get; set; }
            public string TargetGroup { get; set; }
            public bool SaveUserFiles { get; set; }
            public bool AutoRenewActive { get; set; }
            public MainFileShortcutLevel ShortcutLevel { get; set; }
            /// <summary>The task the starters run; an install runs Full.</summary>
            public SetupTaskEnum SetupTask { get; set; } = SetupTaskEnum.Full;
            public bool GrantUserAccess { get; set; }
            /// <summary>A distribution built from disk keeps its main file as it is.</summary>
            public bool SkipMainFileSetup { get; set; }
            /// <summary>A distribution built from disk keeps its version instead of taking the installed one.</summary>
            public bool SkipSetOldVer { get; set; }
            /// <summary>The auto-renew check choice a distribution build is given; the built Setup.ini keeps the program's AutoRenew flag.</summary>
            public bool? AutoRenewCheckOn { get; set; }
            /// <summary>Where the task installs; a station setup sets Station.</summary>
            public Destinations Destination { get; set; }
            /// <summary>Files an earlier check named; a repair restores only these.</summary>
            public IEnumerable<ICheckVerError> CheckVerErrors { get; set; }
            public UIInteractionClass UIInteraction { get; set; }
            public IWindowManager WindowManager { get; set; }
            /// <summary>What an auto renewal does; its other settings as the renew tools give them.</summary>
            public ElriLia.Model.Shared.Enums.RenewOptionsEnum RenewOptions { get; set; }
            public bool DebugEmulation { get; set; }
            /// <summary>How long a closed program is waited for, in milliseconds.</summary>
            public int RenewWaitTimeout { get; set; } = 5000;
            /// <summary>The programs closed with each program: "ID:app1:app2;ID2:app3", or "!ALL_OTHERS".</summary>
            public string CloseLinkedApps { get; set; } = "AUTO";
            /// <summary>Held while a renewal runs, so that no second one starts beside it.</summary>
            internal System.IO.FileStream RenewLock { get; set; }
        }
    }
}
