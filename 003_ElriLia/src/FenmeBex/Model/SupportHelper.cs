using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.ProgramInfo;
using ElriLia.Model.Shared.Setup;
using ElriLia.Model.Shared.UIInteraction;
using ElriLia.Model.SupportRequest;
using MileRex.Impl;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using NLog;
using NLog.Targets;

namespace FenmeBex.Model
{
    /// <summary>
    /// The engine of the tools library: its settings (the Setup.ini of the library's folder), its
    /// log, the installed programs, setups and the support dialogs, which the window manager shows.
    /// </summary>
    public static class SupportHelper
    {
        /// <summary>The window manager the host gave the library (FenmeBexMain.Init); until then one without windows.</summary>
        public static IWindowManager WindowManager { get; set; } = new SilentWindowManager();

        /// <summary>The ini of an external support service in a program folder: [Support] Mail, SmtpHost, SmtpPort.</summary>
        public static string ExternalSupportIni => "Support.ini";

        /// <summary>The internal support channel: the library's own program.</summary>
        public static string InternalSpoor => GetSetupIni().ProgramId;

        public static string PrereqExtraPath => Path.Combine(GetExecutablePath(), "Prereq");

        /// <summary>The library's folder, with a trailing separator.</summary>
        public static string GetExecutablePath() => AppContext.BaseDirectory;

        public static string GetResultsIniFile() => Path.Combine(GetExecutablePath(), "Results.ini");

        public static SetupIni GetSetupIni()
        {
            var ini = new RealEstateAdvLbSetupIni(null, GetExecutablePath());
            return ini.SAdvantageStartFlag != null ? ini : new CommonSetupIni(null, GetExecutablePath());
        }

        /// <summary>The file of the log target of that name (the first file target for ""); null when there is none.</summary>
        public static string LoggerConfigurationGetCurrentFileName(string targetName)
        {
            var targets = LogManager.Configuration?.AllTargets.OfType<FileTarget>() ?? Enumerable.Empty<FileTarget>();
            var target = targets.FirstOrDefault(t => targetName == "" || t.Name == targetName);
            return target?.FileName.Render(LogEventInfo.CreateNullEvent());
        }

        /// <summary>The log goes to Logs/FenmeBex.log in the library's folder.</summary>
        public static void LoggerConfigurationInit()
        {
            var fileName = Path.Combine(GetExecutablePath(), "Logs", "FenmeBex.log");
            LogManager.Setup().LoadConfiguration(b => b.ForLogger().WriteToFile(fileName));
        }

        /// <summary>A Citrix (ICA) session.</summary>
        public static bool HasICA() =>
            (Environment.GetEnvironmentVariable("SESSIONNAME") ?? "").StartsWith("ICA", StringComparison.OrdinalIgnoreCase);

        public static long GetDirectorySize(string path) =>
            Directory.Exists(path) ? new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;

        /// <summary>
        /// The folder of the installed program of that id; empty when none is installed.
        /// </summary>
        public static bool FindProgram(string programId, out string programPath, int findOptions)
        {
            var pil = new ProgramInfoLight();
            pil.SetProgramIdFilter(programId);
            pil.LoadLightAtClIniByProgramId();
            programPath = pil.ProgramPath ?? "";
            return programPath != "";
        }

        /// <summary>
        /// The id and name of the program installed in programPath.
        /// </summary>
        public static bool FindProgram(string programPath, ref string programId, ref string programName, int findOptions)
        {
            var pil = new ProgramInfoLight();
            pil.LoadLight();
            var item = pil.ListProgramInfo.FirstOrDefault(m => string.Equals(Path.GetFullPath(m.ProgramPath), Path.GetFullPath(programPath), StringComparison.OrdinalIgnoreCase));
            if (item == null)
                return false;
            programId = item.ProgramId;
            programName = item.ProgramName;
            return true;
        }

        /// <summary>
        /// For each installed program (by folder), the setup ini of the distribution it was set up
        /// from; null when that is gone.
        /// </summary>
        public static Dictionary<string, InstalledGlobalLink> GetInstalledGlobalLink(string[] programIds)
        {
            var pil = new ProgramInfoLight();
            pil.LoadLightAsync(programIds).GetAwaiter().GetResult();
            return pil.ListProgramInfo.ToDictionary(m => m.ProgramPath, m =>
            {
                var setupDirectory = new SetupIni(null, m.ProgramPath).SetupDirectory;
                var setupIni = string.IsNullOrEmpty(setupDirectory) ? null : new SetupIni(null, setupDirectory);
                return new InstalledGlobalLink(setupIni != null && setupIni.Exists ? setupIni : null);
            });
        }

        /// <summary>
        /// Sets up the station of the distribution in the template directory; 0 when done.
        /// </summary>
        public static Task<int> RunSetupAsync(string programName) => Task.Run(() =>
        {
            var ui = new UIInteractionClass(new ProgressInteractionAuto(), WindowManager.UiInteraction.UserQuestionsHandler);
            new Setup(RunMode.Interactive, MainFileShortcutLevel.None, false, false, false, ui).RunStationSetup(PathManager.Current.TemplatePath);
            return ui.ResultMessagesHandler.ContainsErrors ? 1 : 0;
        });

        /// <summary>
        /// Downloads the versions list of the template program's distribution (the server its
        /// AutoRenew.ini names) into fileName; 1 when it cannot be had.
        /// </summary>
        public static Task<int> SyncVersionsIni(string fileName) => Task.Run(() =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            try
            {
                return new FileRefresher(n => n.GetListFileFullPath(), fileName, TimeSpan.Zero, new AutoRenewIniRegistry(PathManager.Current.TemplatePath)).AttemptRefresh();
            }
            catch (Exception exc)
            {
                LogManager.GetCurrentClassLogger().Warn(exc, $"SyncVersionsIni {fileName}");
                return 1;
            }
        });

        /// <summary>
        /// Sets up self-renew for the program: the renew package (when named) comes from the template
        /// directory and the install record turns auto-renew on. 1 when the package is missing.
        /// </summary>
        public static Task<int> AutoRenewSetupAsync(string packageName, bool activate, SetupProgramInfo programInfo) => Task.Run(() =>
        {
            if (!string.IsNullOrEmpty(packageName))
            {
                var source = Path.Combine(PathManager.Current.TemplatePath, packageName);
                if (!File.Exists(source))
                    return 1;
                var target = Path.Combine(programInfo.ProgramPath, packageName);
                // The template folder is often the program folder itself: the package is there already.
                if (Path.GetFullPath(source) != Path.GetFullPath(target))
                    File.Copy(source, target, true);
            }
            var ini = new SetupIni(programInfo.ProgramId, programInfo.ProgramPath);
            ini.AutoRenewActive = activate;
            ini.Save();
            return 0;
        });

        /// <summary>
        /// The support request of the wizard, through the window manager, for the installed programs.
        /// </summary>
        public static Task ShowSupportDialog(UIInteractionClass uiInteraction, SetupProgramInfo programInfo, List<string> files, EnumStatusColorTypes color = EnumStatusColorTypes.Default)
        {
            var pil = new ProgramInfoLight();
            pil.LoadLight();
            var request = new SpecialDataSupportRequest
            {
                InstalledPrograms = pil.ListProgramInfo.Select(m => new KeyValuePair<string, string>(m.ProgramName, m.ProgramPath)).ToList(),
                Files = files,
            };
            return WindowManager.ExecSupportRequestWindowAsync(uiInteraction, programInfo, request);
        }

        /// <summary>
        /// The same request to the external support service the program's support ini names: its
        /// mail address and mail server.
        /// </summary>
        public static Task ShowExternalSupportDialog(UIInteractionClass uiInteraction, SetupProgramInfo programInfo, List<string> files, int color = 0)
        {
            var iniFile = FileExtendedSync.GetFileExactName(Path.Combine(programInfo.ProgramPath, ExternalSupportIni)) ?? PathManager.Current.GetAttachmentsFolderFileName(ExternalSupportIni);
            var support = IniFile.Read(iniFile)["Support"];
            SupportRequestSender.SupportMail = support["Mail"] ?? SupportRequestSender.SupportMail;
            SupportRequestSender.SmtpHost = support["SmtpHost"] ?? SupportRequestSender.SmtpHost;
            if (int.TryParse(support["SmtpPort"], out var port))
                SupportRequestSender.SmtpPort = port;
            return ShowSupportDialog(uiInteraction, programInfo, files, (EnumStatusColorTypes)color);
        }
    }

    public class InstalledGlobalLink
    {
        public InstalledGlobalLink(SetupIni setupIni) => SetupIni = setupIni;

        public SetupIni SetupIni { get; }
    }
}
