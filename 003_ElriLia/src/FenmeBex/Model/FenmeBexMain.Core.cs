using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.UIInteraction;
using Licensing;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.VersionsStuff;

namespace FenmeBex.Model
{
    /// <summary>
    /// The library's state and its door to the host: the shared instance, the window manager
    /// (splash, news, support request and renew settings windows), the audit.
    /// </summary>
    public sealed partial class FenmeBexMain
    {
        /// <summary>The vendor whose registry branch holds the registration facts.</summary>
        private const string VendorId = "Ralvenor";

        /// <summary>Where the audit of a program's runs goes, in its folder.</summary>
        public const string AuditFileName = "Audit.log";

        /// <summary>One audit at a time writes the audit and run list files.</summary>
        private static readonly object AuditLock = new object();

        private static FenmeBexMain _instance;

        private readonly SplashHelper _splashHelper = SplashHelper.Instance;
        private readonly PathManager _pathManager = PathManager.Current;
        private readonly IniGeneralRoot _iniGeneralRoot = new IniGeneralRoot();
        private readonly SystemInfo _sysInfo = new SystemInfo();
        private readonly RunLauncher _runLauncher = new RunLauncher();
        private SetupProgramInfo _setupInfo = LoadSetupInfo();

        /// <summary>
        /// The instance the hosts share; until a host gives its window manager (Init), one without
        /// windows.
        /// </summary>
        public static FenmeBexMain Instance => _instance ??= new FenmeBexMain(new SilentWindowManager());

        public RequestInteraction RequestInteraction { get; set; }

        /// <summary>The library's settings file.</summary>
        public string FileName => SetupIni.FilePath;

        public void Init(IWindowManager windowManager)
        {
            _windowsManager = windowManager;
            uiInteractionClass = new UIInteractionClass(windowManager, true);
            SupportHelper.WindowManager = windowManager;
        }

        /// <summary>
        /// The program of the library's settings (the current program of AutoRenewSetupAsync()).
        /// </summary>
        private static SetupProgramInfo LoadSetupInfo()
        {
            var setupInfo = new SetupProgramInfo(SupportHelper.GetExecutablePath());
            setupInfo.Load();
            return setupInfo;
        }

        string GetProgIdFromIni() => SetupIni.ProgramId;

        /// <summary>
        /// "{program id}_{version mask}.exe".
        /// </summary>
        string BuildFilenameFromProgramInfo(SetupProgramInfo programInfo) =>
            $"{programInfo.ProgramId}_{VersionMaskHelper.ConvertVersionToRenewMask(programInfo.ProgramVersion)}.exe";

        public void SplashProgressSync(int progress) => SplashProgressAsync(progress).GetAwaiter().GetResult();

        /// <summary>
        /// The auto-renew settings of the program, in the window manager's settings window.
        /// </summary>
        public void RenewSettings(string programPath)
        {
            var programInfo = new SetupProgramInfo(programPath);
            programInfo.Load();
            var settings = new SpecialDataRenewSettings(new AutoRenewIniRegistryProgram(programPath), new InstCfgIni(programPath));
            _windowsManager.ExecAutoRenewSetupWindowAsync(uiInteractionClass, programInfo, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Closes the library's windows (the splash).
        /// </summary>
        public void Close()
        {
            if (SplashVisible())
                SplashHide();
        }

        /// <summary>
        /// Closes the windows; the shared instance is made anew on its next use.
        /// </summary>
        public void Dispose()
        {
            Close();
            if (_instance == this)
                _instance = null;
        }

        Task NewsShowContentForProgramAsync(string programPath, string caption, string content, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback, bool secondCall) =>
            _windowsManager.ExecNewsWindowAsync(uiInteractionClass, WriteNewsContent(content), caption, false, pHideMessage, showDocCallback);

        void NewsShowContentForProgram(string programPath, string caption, string content, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback, bool secondCall) =>
            _windowsManager.ExecNewsWindow(uiInteractionClass, WriteNewsContent(content), caption, false, pHideMessage, showDocCallback);

        /// <summary>
        /// The news window shows a file: the text read (and converted) is written to one.
        /// </summary>
        private static string WriteNewsContent(string content)
        {
            var fileName = Path.Combine(Path.GetTempPath(), $"FenmeBexNews_{Guid.NewGuid():N}.htm");
            File.WriteAllText(fileName, content);
            return fileName;
        }

        /// <summary>
        /// The audit of a run: the program in programPath (the current program when empty), its run
        /// facts and its registration request go to the audit file in its folder.
        /// </summary>
        private Task AuditAsync(string kind, string programPath) => Task.Run(() =>
        {
            if (string.IsNullOrEmpty(programPath))
                programPath = ProgramPath;
            var ini = new SetupIni(null, programPath);
            lock (AuditLock)
            {
                RunAuditProgramStartEnd(ini.ProgramId, runList =>
                {
                    var registration = new ProductRegistrationInfo(kind, VendorId, ini.ProgramId, ini.LastVersion, _windowsManager, out _);
                    File.AppendAllLines(Path.Combine(programPath, AuditFileName), new[] { registration.ToEi1Request().RequestBody }.Concat(runList).Append(""));
                });
            }
        });
    }
}
