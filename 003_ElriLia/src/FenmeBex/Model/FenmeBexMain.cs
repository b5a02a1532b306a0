using FenmeBex.WpfMessageBox;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.ProgramInfo;
using ElriLia.Model.Shared.ProgramStatistic;
using ElriLia.Model.Shared.Setup;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace FenmeBex.Model
{
    public sealed partial class FenmeBexMain
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Properties

        private IWindowManager _windowsManager;
        private ProgramInfoLight _programInfoLight;
        SetupIni _setupIni;
        UIInteractionClass uiInteractionClass;
        private Dictionary<string, FileRefresher> _verIniFileRefreshers;

        #endregion

        #region Constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="windowsManager"></param>
        /// <param name="doLoggerInit">Auto-initialize logger from ini file </param>
        public FenmeBexMain(IWindowManager windowsManager, bool doLoggerInit = true)
        {
            using var _ = new PerformanceLogger(Log, nameof(FenmeBexMain) + "-Ctor");

            RequestInteraction = new MileRex.Model.Shared.UIInteraction.RequestInteraction();
            SetupSubscriptionManager.Instance.SetBroker("");

            _windowsManager = windowsManager;
            uiInteractionClass = new MileRex.Model.Shared.UIInteraction.UIInteractionClass(windowsManager, true);

#if !WPF_APP
            if (SupportHelper.LoggerConfigurationGetCurrentFileName("") == null || doLoggerInit)
                SupportHelper.LoggerConfigurationInit();
#else
            LoggerConfigurationManager.SetAppVersionForLogger(Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3)
                ?? "No App Version");
            LoggerConfigurationManager.InitLoggerConfiguration("");
            LoggerConfigurationManager.InitProgramToolsIni(this.SetupIni);

#endif
        }

        #endregion

        #region ToolsMain part;
        public static string Version => typeof(FenmeBexMain).Assembly.GetName().Version?.ToString();

        public string ProgramId => GetValueFromProgramInfo(m => m.ProgramId);

        private string ProgramName => GetValueFromProgramInfo(m => m.ProgramName);
        private string ProgramVersion => GetValueFromProgramInfo(m => m.Version);
        private string ProgramPath => GetValueFromProgramInfo(m => m.ProgramPath);
        private string ProgramMask => GetValueFromProgramInfo(m => m.IndexMask);


        /// <summary>
        /// Set the language (if tools support it)
        /// </summary>
        /// <param name="language"></param>
        public void SetLanguge(string language)
        {
            LocalizationManager.Instance.SetCurrentUiCulture(language);
            SetupSubscriptionManager.Instance.SetLanguage(language);
        }

        private string GetValueFromProgramInfo(Func<ProgramInfoLight, string> getValueFunc)
        {
            LoadProgramInfo();
            return getValueFunc(this._programInfoLight);
        }

        void LoadProgramInfo()
        {
            if (null == this._programInfoLight)
            {
                this._programInfoLight = new ProgramInfoLight();
                this._programInfoLight.LoadLight();
            }
        }

        SetupIni SetupIni
        {
            get
            {
#if WPF_APP

                if (this._setupIni == null)
                    this._setupIni = Priledor.StandardTools.Ini.IniContainer.GetSetupIniGet<SetupIni>();

                return this._setupIni;
#else
                if (null == this._setupIni)
                    this._setupIni = SupportHelper.GetSetupIni();

                return this._setupIni;
#endif
            }
        }

        /// <summary>
        /// Set the application window handle
        ///
        /// this will be used for all dialogboxes created by the library
        /// </summary>
        /// <param name="handle">the new window (or native object handle)</param>
        /// <returns>the previous window (or native object handle) or 0 on failure</returns>
        public IntPtr SetApplicationHandle(IntPtr handle)
        {
            var result = this._windowsManager.MainWindowHandle;
            this._windowsManager.SetMainWindow(handle);
            return result;
        }

        /// <summary>
        /// Shutdown the tools library
        ///
        /// If you call a function inside the library after shutdown the operation continues
        /// but a new library instance is created for ex
        /// (called tools.library.reinit() !. tools.library is variable name in vbscript)
        /// </summary>
        /// <returns></returns>
        public bool ToolsShutdown()
        {
            return true;
        }

        /// <summary>
        /// Startup the tools library
        ///
        /// The library does nothing if it is already started
        ///
        /// When using the ocx/activex the library is automatically started when the control is loaded
        ///
        /// This function throws an exception if the license file is invalid.
        /// </summary>
        public void ToolsStartup()
        {
            Directory.CreateDirectory(PathManager.Current.ProgramsDirectory);
            Directory.CreateDirectory(Path.Combine(SupportHelper.GetExecutablePath(), "Logs"));
        }

        /// <summary>
        /// Calculate the CRC32 for the given file (by file name)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>the computed CRC32 for the file specified by FileName</returns>
        public uint CrcFileGet(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            return Crc32.CalcCRC(bytes);
        }

        /// <summary>
        /// Find the path to a product
        /// </summary>
        /// <param name="programId">the ID of the program (style product.version.subversion.build.tag)</param>
        /// <param name="programPath">will contain the path if the prog was found. Otherwise it contains an empty string</param>
        /// <param name="findOptions">specifies where to search, may be a combination of the C_SFATH_?? constants : C_SFATH_INI search for the program in the setup ini
        /// C_SFATH_REG search for the program via the registry (may be set by the self renewal)
        /// C_SFATH_DIR search in subdirectories of the standard program dir
        /// C_SFATH_REGISTRYORINI if already found in ini, then simply return. Otherwise search in registry.
        /// C_SFATH_INIORDIR if already found in ini, then simply return. Otherwise search in directory.
        /// C_SFATH_INIAFTERREGISTRY if already found in ini, then simply return. Otherwise search in registry and if not found in registry search in ini.
        ///
        /// </param>
        /// <returns>ture if desired programId is found, otherwise false</returns>
        public bool FindProgram(string programId, out string programPath, int findOptions)
        {
            using var _ = new PerformanceLogger(Log, nameof(FindProgram));
            bool result = SupportHelper.FindProgram(programId, out programPath, findOptions);
            return result;
        }

        /// <summary>
        /// Retrieves the setup information for the specified products
        ///
        /// uses the latest information from updated.ini and priledor.ini files!!!
        /// </summary>
        /// <param name="programIds"></param>
        /// <param name="loadUpdatesList"></param>
        /// <returns>the setup information for the specified products</returns>
        public async Task<ProgramInfoFull[]> GetProgramsInfoAsync(string[] programIds = null, bool loadUpdatesList = false)
        {
            using var _ = new PerformanceLogger(Log, nameof(GetProgramsInfoAsync));

            var installProgramCol = new List<ProgramInfoFull>();

            var cacheInstalledGlobalLink = SupportHelper.GetInstalledGlobalLink(programIds);
            var pil = new ProgramInfoLight();
            await pil.LoadLightAsync(programIds);

            // load updates info separately (if needed)
            if (loadUpdatesList)
                await pil.LoadUpdatesAsync(programIds);

            foreach (var progInfo in pil.ListProgramInfo)
            {
                var ip = new ProgramInfoFull(progInfo.ProgramPath);
                ip.ProgrammMask = progInfo.IndexMask;
                ip.Name = progInfo.ProgramName;
                ip.CurVersion = progInfo.Version;
                ip.ProgramPath = progInfo.ProgramPath;
                {
                    var thisProgGlobalLinkIni = cacheInstalledGlobalLink[ip.ProgramPath].SetupIni;
                    if (thisProgGlobalLinkIni != null)
                    {
                        ip.MaintenanceEndDate = thisProgGlobalLinkIni.MaintenanceEndDate;
                        ip.LastDateEdition = thisProgGlobalLinkIni.LastDateEdition;
                        ip.LastDateEdition = ip.LastDateEdition == default ? ip.MaintenanceEndDate : ip.LastDateEdition;
                        ip.PersonalCertificateEndDate = thisProgGlobalLinkIni.PersonalCertificateEndDate;
                        ip.PersonalCertificateStartDate = thisProgGlobalLinkIni.PersonalCertificateStartDate;
                    }
                    else
                    {
                        ip.MaintenanceEndDate = progInfo.MaintenanceEndDate;
                        ip.LastDateEdition = progInfo.LastDateEdition;
                    }
                }
                ip.UpdatesList = progInfo.UpdatesList;

                if (progInfo.ProgramMask.ContainsUnicode("BL"))
                    ip.UpdatesList.Clear();

                installProgramCol.Add(ip);
            }

            return installProgramCol.ToArray();
        }

        /// <summary>
        /// Install a program
        /// </summary>
        /// <param name="programId"> programID, style product.version.subversion.build.tag ?</param>
        /// <param name="programPath">will contain the path if the prog was found. Otherwise it contains an empty string</param>
        /// <returns>see ProgramInstallEnum Zero is success</returns>
        public async Task<int> InstallProgramAsync(string programId, string programPath)
        {
            using var _ = new PerformanceLogger(Log, nameof(InstallProgramAsync));

            int result;
            try
            {
#if WPF_APP

                result = await TaskLib.ExecuteAsync(
                    Path.Combine(programPath, this.SetupIni.ProgrammInstallFile),
                    programPath,
                    "/W",
                    Path.Combine(programPath, this.SetupIni.ProgrammInstallFile),
                    true);
#else
                var ini = this.SetupIni as CommonSetupIni;
                var nl = ini!.NumLanguage.Value;
                switch (ini.NumLanguage.Value)
                {
                    case 0: // normal version (all)
                        break;

                    case 2: // dynamic language ui resource setting
                        {
                            nl = -1;
                        }
                        break;

                    default:
                        break;
                }

                result = await TaskLib.ExecuteAsync(
                    @programPath,
                    Path.Combine(programPath, this.SetupIni.ProgrammInstallFile),
                    $"/W:{nl},\"{programPath.TrimEnd('\\')}\"",
                    Path.Combine(programPath, this.SetupIni.ProgrammInstallFile),
                    true);

                if (this.SetupIni is RealEstateAdvLbSetupIni rle)
                {
                    if (rle.SAdvantageStartFlag == "Y")
                        await UpdatingTasksWin.ExecuteSimpleHiddenAsync();
                }

#endif
            }
            catch (Exception exc)
            {
                var msgSub = MessageSubscriberBase.GetInstance();
                int nr = msgSub.OnError((uint)ErrorCodes.ExecProgramFailed, programPath.TrimEnd('\\'));
                result = nr;
            }

            return result;
        }

        public async Task<int> UpdateProgramAsync(string programPath, ElriLia.Model.Shared.ProgramInfo.FileItems.UpdateItem updateItem)
        {
            using var _ = new PerformanceLogger(Log, nameof(UpdateProgramAsync));
            int result;
            try
            {
#if WPF_APP
                result = await TaskLib.ExecuteAsync(
                    Path.Combine(programPath, updateItem.Property),
                    programPath,
                    "/W" + updateItem.Guid,
                    Path.Combine(programPath, updateItem.Property),
                    false);
#else
                result = await TaskLib.ExecuteAsync(
                    programPath,
                    Path.Combine(programPath, updateItem.Property),
                    "/W" + updateItem.Guid,
                    Path.Combine(programPath, updateItem.Property),
                    true);
#endif
            }
            catch (Exception exc)
            {
                var msgSub = MessageSubscriberBase.GetInstance();
                int nr = msgSub.OnError((uint)ErrorCodes.ExecProgramFailed, programPath.TrimEnd('\\'));
                result = nr;
            }

            return result;
        }

        /// <summary>
        /// execute selfrenew process
        /// </summary>
        /// <param name="programPath"></param>
        /// <param name="flags">bitwise combination of the flags PR_STARTPROGRAM_??</param>
        /// <returns></returns>
        public async Task<int> AutoRenewAsync(string programPath, uint flags)
        {
            using var _ = new PerformanceLogger(Log, nameof(AutoRenewAsync));

            int result;
            int intflags = (int)flags;
            string commandLine = "";

            if (0 != ((uint)PROGRAM_START_FLAGS.PR_STARTPROGRAM_SILENT & flags))
            {
                _splashHelper.ShowWaitScreen(_splashHelper.WaitScreenInfo.StartupProgram);

                commandLine = commandLine + " /S";
            }
            if (0 != ((uint)PROGRAM_START_FLAGS.PR_STARTPROGRAM_CHECK & flags))
            {
                commandLine = commandLine + " /C";
            }
            if (0 != ((uint)PROGRAM_START_FLAGS.PR_STARTPROGRAM_REPAIR & flags))
            {
                commandLine = commandLine + " /R";
            }
            if (0 != ((uint)PROGRAM_START_FLAGS.PR_STARTPROGRAM_DISPLAYWINDOWSPLASH & intflags))
            {
                commandLine = commandLine + " /W";
            }
            if (0 != ((uint)PROGRAM_START_FLAGS.PR_STARTPROGRAM_FORCESHOWMSGBOX & intflags))
            {
                commandLine = commandLine + " /O";
            }
#if WPF_APP
            if (SessionState.Instance.AsUser)
            {
                commandLine = commandLine + " /ICA /T=1120";
            }

            if (IniContainer.Instance.Setup.SetupIni.ProgramStandardTools.UseAgentLnk)
            {
                if (SessionState.Instance.UninstallingProgramId != ProgramId)
                {
                    commandLine += SessionState.Instance.IcaDialog == SessionState.EnumIcaDialogTypes.ShowIca
                        ? " /ICD"
                        : " /ICA";
                }
            }
#else
            if (((CommonSetupIni)this.SetupIni).CallPartner == 1 && !SupportHelper.HasICA())
            {
                commandLine = commandLine + " /T=1120=1121=1122";
                // this is a partner programm show a different parter dialog
            }
            else
            {
                if (SupportHelper.HasICA())
                {
                    // we have ICA
                    // skip /ICA parameter and only use /ICD
                    commandLine = commandLine + " /ICD";
                }
                else
                {
                    // we do not have ICA
                    // use /ICA /ICD parameter and use select type of dialog box by the renew/setup main module
                    commandLine = commandLine + " /ICA /ICD /T=1100"; // for no ICA
                }
            }
#endif

            var unc = ContentManager.ToUncPathDef(Path.Combine(programPath, this.SetupIni.ProgrammInstallFile));

            result = await TaskLib.ExecuteAsync(programPath, Path.Combine(PathManager.Current.TemplatePath, this.SetupIni.ProgrammInstallFile), unc + commandLine);

            return result;
        }

        /// <summary>
        /// Check a programm
        /// </summary>
        /// <param name="programPath"></param>
        /// <returns></returns>
        public async Task<KeyValuePair<int, IEnumerable<MileRex.CheckVersion.ErrorResults.ICheckVerError>>> CheckProgramAsync(string programPath)
        {
            using var _ = new PerformanceLogger(Log, nameof(CheckProgramAsync));

            int result = await TaskLib.ExecuteAsync(null, Path.Combine(programPath, this.SetupIni.ProgrammInstallFile), "/C /S", "renew.exe", true);
            ICheckVerError[] errorInfo = Array.Empty<ICheckVerError>();

            if (result == (uint)PROGRAM_INSTALL.RENEW_EXIT_INCONSISTENT)
            {
                // renew.exe was called in Setup only mode - inconsistency is detected, one or more files need to be replaced
                // we need read errors list now (programPath.PrgErrorIni)
                var _setupIniErrors = new SetupIniErrors();
                _setupIniErrors.ReadFile(Path.Combine(programPath, this.SetupIni.ProgrammErrorsIni));
                errorInfo = _setupIniErrors.Errors;
            }

            return new KeyValuePair<int, IEnumerable<ICheckVerError>>(result, errorInfo);
        }

        /// <summary>
        /// Setup the basic station - Asynchronius Variant
        /// </summary>
        /// <param name="programPath">the directory for setting up the basic station</param>
        /// <param name="programName">name of tool or setup file (eg. setup.exe, onpremiss.exe)</param>
        /// <returns></returns>
        public async Task<int> StationSetupAsync(string programPath, string programName)
        {
            using var _ = new PerformanceLogger(Log, nameof(StationSetupAsync));

            ElriLia.Model.Shared.PathManager.Current.SetTemplatePath(programPath);
            int result;

            using (TaskPerformanceCounterLogger.Log("StationSetupAsync-RunSetupAsync", Log))
            {
                result = await SupportHelper.RunSetupAsync(programName);
            }

            return result;
        }

        public async Task<int> CheckRenewExAsync(string programPath, string renewPath, double intervaInHours = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(CheckRenewExAsync));

            var result = await CheckRenewEx.CheckRenewAsync(@programPath, renewPath, intervaInHours);
            return result;
        }

        /// <summary>
        /// Download the versions info file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<int> DownloadVersionsInfoAsync(string fileName)
        {
            using var _ = new PerformanceLogger(Log, nameof(DownloadVersionsInfoAsync));

            int result;
            {
                result = await SupportHelper.SyncVersionsIni(fileName);
            }
            return result;
        }

        public async Task<int> DeleteProgramAsync(string programPath)
        {
            using var _ = new PerformanceLogger(Log, nameof(DeleteProgramAsync));

            int result;

            string localProgFileName = Path.Combine(programPath, this.SetupIni.ProgrammInstallFile);
            string fileName;
            string templFileName = ContentManager.ToUncPathDef(localProgFileName);

            // Check is uninstall method ...
            var szUninstallMethod = this.SetupIni.ProgramMethodUninstall;
            if (szUninstallMethod == "2")
            {
                // use extern uninstall program
                fileName = this.SetupIni.ProgrammUninstallFile; // example: "Setup.exe";
                if (fileName == "")
                    fileName = "un" + this.SetupIni.ProgrammInstallFile; // example: "unRenew.exe";// or "unSetup.exe"
                fileName = Path.Combine(programPath, fileName);
            }
            else
            {
                // Attempt to default/old method ...
                fileName = Path.Combine(programPath, this.SetupIni.ProgrammInstallFile); // example: "Renew.exe";// or "Setup.exe"
            }

            using var deleteProgramBackup = MenuStorageManager.Current.StartDelProg(programPath, ProgramId);

            result = await TaskLib.ExecuteAsync(null, fileName, $"/S /U {templFileName}", "", true);

            return result;
        }

        /// <summary>
        /// Repair a product
        /// </summary>
        /// <param name="programPath"></param>
        /// <returns></returns>
        public async Task<int> RepairProgramAsync(string programPath)
        {
            using var _ = new PerformanceLogger(Log, nameof(RepairProgramAsync));

            using var repairProgramBackup = MenuStorageManager.Current.StartRepairProg(programPath, ProgramId);

            string fileName = Path.Combine(programPath, this.SetupIni.ProgrammInstallFile);
            string templPath = ContentManager.ToUncPathDef(programPath);

            return await TaskLib.ExecuteAsync(null, fileName, $"/R{templPath}");
        }

        /// <summary>
        /// Setup the last self renew Dll` for current program
        /// </summary>
        /// <returns></returns>
        public async Task AutoRenewSetupAsync()
        {
            using var _ = new PerformanceLogger(Log, nameof(AutoRenewSetupAsync));

            await AutoRenewSetupAsync(this._setupInfo);
        }

        /// <summary>
        /// Setup the last self renew Dll` for program in the template directory
        /// </summary>
        /// <param name="programPath"></param>
        /// <returns></returns>
        public async Task AutoRenewSetupAsync(string programPath)
        {
            using var _ = new PerformanceLogger(Log, "AutoRenewSetupAsync");

            PathManager.Current.SetTemplatePath(programPath);
            var programInfo = new SetupProgramInfo(programPath);
            programInfo.Load();
            await AutoRenewSetupAsync(programInfo);
        }

        async Task AutoRenewSetupAsync(SetupProgramInfo programInfo)
        {
            using (TaskPerformanceCounterLogger.Log("AutoRenewSetupAsync-SetupRenewLoadAndCopy", Log))
            {
                await RenewTaskLib.ExecuteAsync(programInfo.SetupIni.ProgrammInstallFile, programInfo.ProgramPath);
            }

            await AutoRenewSetupAsyncNew(programInfo);
        }

        /// <summary>
        /// Setup the last self renew Dll` for current program
        /// </summary>
        /// <returns></returns>
        public async Task AutoRenewSetupAsyncNew()
        {
            using var _ = new PerformanceLogger(Log, nameof(AutoRenewSetupAsyncNew));
            await AutoRenewSetupAsyncNew(this._setupInfo);
        }

        /// <summary>
        /// Setup the last self renew Dll` for program in the template directory
        /// </summary>
        /// <param name="programPath"></param>
        /// <returns></returns>
        public async Task AutoRenewSetupAsyncNew(string programPath)
        {
            using var _ = new PerformanceLogger(Log, nameof(AutoRenewSetupAsyncNew));

            PathManager.Current.SetTemplatePath(programPath);
            var programInfo = new SetupProgramInfo(programPath);
            programInfo.Load();
            await AutoRenewSetupAsyncNew(programInfo);
        }

        async Task AutoRenewSetupAsyncNew(SetupProgramInfo programInfo)
        {
            int result = (int)ErrorCodes.ExecProgramFailed;

            var strBroker = SetupIni.ProgramStandardTools.Broker;

            if (TaskLib.ExistsSetupProgramm(SetupIni.ProgrammInstallFile))
            {
                string packageName = strBroker.Contains(".") ? "" : GetProgIdFromIni() + ".exe";

                using (TaskPerformanceCounterLogger.Log("AutoRenewSetupAsyncNew-AutoRenewSetupAsync", Log))
                {
                    result = await SupportHelper.AutoRenewSetupAsync(packageName, true, programInfo);
                }
            }

            if (0 != result)
            {
                Log.Warn($"AutoRenewSetupAsyncNew:selfRenewResult {result}");
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="programPath"></param>
        /// <param name="files"></param>
        /// <param name="color">StatusColor - or default value </param>
        /// <returns></returns>
        public async Task SupportRequestAsync(string programPath, string files, int color = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(SupportRequestAsync));

            PathManager.Current.SetTemplatePath(programPath);

            var programInfo = new SetupProgramInfo(programPath);
            await programInfo.LoadAsync();

            await SupportRequestAsync(programInfo, files, color);
        }

        public async Task SupportRequestAsync(SetupProgramInfo programInfo, string files, int color = 0)
        {
            using (TaskPerformanceCounterLogger.Log("SupportRequestAsync-SetupRenewLoadAndCopy", Log))
                await RenewTaskLib.ExecuteAsync(programInfo.SetupIni.ProgrammInstallFile, programInfo.ProgramPath);

            using (TaskPerformanceCounterLogger.Log("SupportRequestAsync-SupportHelper.SupportRequestAsync", Log))
                await SupportRequestAsyncNew(programInfo, files, color);
        }

        /// <summary>
        /// Launch support request dialog for a program in the template directory
        ///
        /// pay attention to proper selfrenew dlls and then run this procedure
        /// </summary>
        /// <param name="programPath"></param>
        /// <param name="files"></param>
        /// <param name="color"></param>
        public void SupportRequest(string programPath, string files, int color = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(SupportRequest));

            PathManager.Current.SetTemplatePath(programPath);
            var programInfo = new SetupProgramInfo(programPath);
            programInfo.Load();
            SupportRequest(programInfo, files, color);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="programInfo"></param>
        /// <param name="files"></param>
        /// <param name="color"></param>
        public void SupportRequest(SetupProgramInfo programInfo, string files, int color = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(SupportRequest));

            TaskLib.ExecuteTask(programInfo.SetupIni.ProgrammInstallFile, programInfo.ProgramPath);

            Task.Run(() => SupportRequestAsyncNew(programInfo, files, color)).GetAwaiter().GetResult();
        }

        /// <summary>Launch support request dialog for a program in the template directory pay attention to proper selfrenew dlls and then run this procedure</summary>
        /// <param name="programPath"></param>
        /// <param name="files"></param>
        /// <param name="color">StatusColor - or default value </param>
        public async Task SupportRequestAsyncNew(string programPath, string files, int color = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(SupportRequestAsyncNew));

            PathManager.Current.SetTemplatePath(programPath);
            var programInfo = new SetupProgramInfo(programPath);
            await programInfo.LoadAsync();

            await SupportRequestAsyncNew(programInfo, files, color);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="programInfo"></param>
        /// <param name="files"></param>
        /// <param name="color">StatusColor - or default value </param>
        /// <returns></returns>
        public async Task SupportRequestAsyncNew(SetupProgramInfo programInfo, string files, int color = 0)
        {
            using var _ = new PerformanceLogger(Log, nameof(SupportRequestAsyncNew));

            var szSupportFiles = new List<string>();
            var szTempStr = files;

            while (szTempStr != "")
            {
                var szTmpFile = szTempStr.InterceptFirst();
                szTempStr = szTempStr.CutFirst();
                szSupportFiles.Add(szTmpFile);
            }

            var szFileToCheck = Path.Combine(programInfo.ProgramPath, SupportHelper.ExternalSupportIni);
            var supportFileInAttachmentsFolder = this._pathManager.GetAttachmentsFolderFileName(SupportHelper.ExternalSupportIni);
            var supportFileInAppDataFolder = FileExtendedSync.GetFileExactName(szFileToCheck);
            if (supportFileInAppDataFolder != null) // external custom support. define specific dialog window (contain own fields texts)
            {
                uiInteractionClass.UISaveMessageParameters();

                ProgramInfoLight pil = null;

                pil = new ProgramInfoLight();
                await pil.LoadLightAsync(new [] { programInfo.ProgramId });

                var mod = await TaskLib.IsSetupProgramModularAsync(pil.ListProgramInfo[0].ProgramPath);

                if (mod == PROGRAM_TYPE.PT_MODULAR || mod == PROGRAM_TYPE.PT_MODULAR_LB)
                    await SupportHelper.ShowExternalSupportDialog(uiInteractionClass, programInfo, szSupportFiles, color);
                else
                    await SupportHelper.ShowExternalSupportDialog(uiInteractionClass, programInfo, szSupportFiles);

                uiInteractionClass.UIRestoreMessageParameters();
            }
            else if (supportFileInAttachmentsFolder != null)
            {
                uiInteractionClass.UISaveMessageParameters();

                ProgramInfoLight pil = null;

                pil = new ProgramInfoLight();
                await pil.LoadLightAsync(new [] { programInfo.ProgramId });

                var mod = await TaskLib.IsSetupProgramModularAsync(pil.ListProgramInfo[0].ProgramPath);

                if (mod == PROGRAM_TYPE.PT_MODULAR || mod == PROGRAM_TYPE.PT_MODULAR_LB)
                    await SupportHelper.ShowExternalSupportDialog(uiInteractionClass, programInfo, szSupportFiles, color);
                else
                    await SupportHelper.ShowExternalSupportDialog(uiInteractionClass, programInfo, szSupportFiles);

                uiInteractionClass.UIRestoreMessageParameters();
            }
            else
            {
                // well known procedure
                uiInteractionClass.UISaveMessageParameters();

                var programInfoToLoad = new ProgramInfoLight();
                programInfoToLoad.SetSupportChannel(SupportHelper.InternalSpoor);
                ProgramInfoLight pil = null;
                await programInfoToLoad.LoadSupportChannelAsync();
                pil = programInfoToLoad;

                var mod = await TaskLib.IsSetupProgramModularAsync(pil.ListProgramInfo[0].ProgramPath);
                if (mod == PROGRAM_TYPE.PT_MODULAR || mod == PROGRAM_TYPE.PT_MODULAR_LB)
                {
                    await SupportHelper.ShowSupportDialog(uiInteractionClass, programInfo, szSupportFiles, (EnumStatusColorTypes)color);
                }
                else
                {
                    await SupportHelper.ShowSupportDialog(uiInteractionClass, programInfo, szSupportFiles);
                }

                uiInteractionClass.UIRestoreMessageParameters();
            }
        }

        /// <summary>
        /// Show 'News' for program that smth was executed
        /// </summary>
        /// <param name="programPath">Path to the program</param>
        /// <param name="caption">"Editor's Comments" can be changed on your preference - title of the file displays after</param>
        /// <param name="oemToAnsi"></param>
        /// <param name="pHideMessage">pointer to a BOOL value signalling the message to close if set to TRUE (can't be set in this call)</param>
        /// <param name="showDocCallback"></param>
        /// <param name="secondCall"></param>
        /// <returns></returns>
        public async Task NewsShowForProgramAsync(string programPath, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback = null, bool secondCall = false)
        {
            using var _ = new PerformanceLogger(Log, nameof(NewsShowForProgramAsync));

            string fileName = HtmlError.ErrorNewsFile;
            var fullFilePath = Path.Combine(programPath, fileName);

            // 1. try to show 'errors' for report
            if (File.Exists(fullFilePath))
            {
                await NewsShowAsync(fullFilePath, caption, oemToAnsi, pHideMessage, showDocCallback);
            }

            // 2. show 'news'
            fileName = HtmlNews.NewsFile;
            fullFilePath = Path.Combine(programPath, fileName);
            if (File.Exists(fullFilePath))
            {
                await NewsShowAsync(fullFilePath, caption, oemToAnsi, pHideMessage, showDocCallback);
            }
        }

        /// <summary>
        /// Show 'News' file
        /// </summary>
        /// <param name="fileName">Path to File with news</param>
        /// <param name="caption">"Editor's Comments" can be changed on your preference - title of the Dialogbox</param>
        /// <param name="oemToAnsi"></param>
        /// <param name="pHideMessage">pointer to a BOOL value signalling the message to close if set to TRUE (can't be set in this call)</param>
        /// <param name="showDocCallback"></param>
        /// <param name="secondCall"></param>
        /// <returns></returns>
        public async Task NewsShowAsync(string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback = null, bool secondCall = false)
        {
            using var _ = new PerformanceLogger(Log, nameof(NewsShowAsync));

            var programPath = Path.GetDirectoryName(fileName);
            var fullNewsPath = Path.Combine(programPath, fileName);

            if (File.Exists(fullNewsPath))
            {
                if (oemToAnsi)
                {
                    var szBufNews = File.ReadAllText(fullNewsPath, Encoding.Default);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 1);

                    await NewsShowContentForProgramAsync(programPath, caption, szBufNews, pHideMessage, showDocCallback, secondCall);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 0);
                }
                else
                {
                    // No conversion for short ini-entries that are not shown
                    var szBufNews = File.ReadAllText(fullNewsPath);

                    szBufNews =
                        szBufNews.Replace("ó","ó").
                                  Replace("ñ","ñ").
                                  Replace("þ","þ").
                                  Replace("û","û").
                                  Replace("\b", "").
                                  Replace("\v", "").
                                  Replace("\b", "").
                                  Replace("\v", "").
                                  Replace("\n", "\n").
                                  Replace("\r", "\r");

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 1);

                    await NewsShowContentForProgramAsync(programPath, caption, szBufNews, pHideMessage, showDocCallback, secondCall);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 0);
                }
            }
        }

        /// <summary>
        /// Show 'News' for a program in the template directory
        /// </summary>
        /// <param name="programPath">Path to the program</param>
        /// <param name="caption">"Editor's Comments" can be changed on your preference - title of the file displays after</param>
        /// <param name="oemToAnsi"></param>
        /// <param name="pHideMessage">pointer to a BOOL value signalling the message to close if set to TRUE (can't be set in this call)</param>
        /// <param name="showDocCallback"></param>
        /// <param name="secondCall"></param>
        /// <returns></returns>
        public void  NewsShowForProgram(string programPath, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback = null, bool secondCall = false)
        {
            using var _ = new PerformanceLogger(Log, nameof(NewsShowForProgram));

            string fileName = HtmlError.ErrorNewsFile;
            var fullFilePath = Path.Combine(programPath, fileName);

            // 1. try to show 'errors' for report
            if (File.Exists(fullFilePath))
            {
                NewsShow(fullFilePath, caption, oemToAnsi, pHideMessage, showDocCallback);
            }

            // 2. show 'news'
            fileName = HtmlNews.NewsFile;
            fullFilePath = Path.Combine(programPath, fileName);
            if (File.Exists(fullFilePath))
            {
                NewsShow(fullFilePath, caption, oemToAnsi, pHideMessage, showDocCallback);
            }
        }

        /// <summary>
        /// Show 'News' file
        /// </summary>
        /// <param name="fileName">Path to File with news</param>
        /// <param name="caption">"Editor's Comments" can be changed on your preference - title of the Dialogbox</param>
        /// <param name="oemToAnsi"></param>
        /// <param name="pHideMessage">pointer to a BOOL value signalling the message to close if set to TRUE (can't be set in this call)</param>
        /// <param name="showDocCallback"></param>
        /// <param name="secondCall"></param>
        /// <returns></returns>
        public void NewsShow(string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback = null, bool secondCall = false)
        {
            using var _ = new PerformanceLogger(Log, nameof(NewsShow));

            var programPath = Path.GetDirectoryName(fileName);
            var fullNewsPath = Path.Combine(programPath, fileName);

            if (File.Exists(fullNewsPath))
            {
                if (oemToAnsi)
                {
                    var szBufNews = File.ReadAllText(fullNewsPath, Encoding.Default);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 1);

                    NewsShowContentForProgram(programPath, caption, szBufNews, pHideMessage, showDocCallback, secondCall);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 0);
                }
                else
                {
                    // No conversion for short ini-entries that are not shown
                    var szBufNews = File.ReadAllText(fullNewsPath);

                    szBufNews =
                        szBufNews.Replace("ó","ó").
                                  Replace("ñ","ñ").
                                  Replace("þ","þ").
                                  Replace("û","û").
                                  Replace("\b", "").
                                  Replace("\v", "").
                                  Replace("\b", "").
                                  Replace("\v", "").
                                  Replace("\n", "\n").
                                  Replace("\r", "\r");

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 1);

                    NewsShowContentForProgram(programPath, caption, szBufNews, pHideMessage, showDocCallback, secondCall);

                    if (pHideMessage != IntPtr.Zero)
                        Marshal.WriteInt32(pHideMessage, 0);
                }
            }
        }

        /// <summary>
        ///Show splash. ElriLia will take only narrow size for it
        /// </summary>
        /// <param name="programName">what an app name should be shown</param>
        /// <param name="status">App status, such as "Installing .. Doing..."</param>
        /// <param name="showMiliseconds">0 - automatic hides, anything less = never hides</param>
        /// <param name="showStatusPanel">Check it if need to show horizontal status panel for app</param>
        /// <returns></returns>
        public async Task SplashShowAsync(string programName, string status, int showMiliseconds, bool showStatusPanel)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashShowAsync));

            await Task.Run(() =>
            {
                if (programName.Length != 0)
                {
                    _splashHelper.SplashInfo.ProgramName = programName;
                    _splashHelper.SplashInfo.ProgramName1 = programName;
                    MessageSubscriberBase.GetInstance().ProgramName = programName;
                }

                if (status.Length != 0)
                {
                    _splashHelper.SplashInfo.Status = status;
                    MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, status);
                }
            });

            await SplashShowAsync(programName, "", status, showMiliseconds, showStatusPanel);
        }

        public async Task SplashShowAsync(string programName, string programId, string status, int showMiliseconds, bool showStatusPanel)
        {
            UIInteractionClass uiic = null;

            if (this._programInfoLight == null)
            {
                this._programInfoLight = new ProgramInfoLight();
                this._programInfoLight.SetProgramIdFilter(programId);
                await this._programInfoLight.LoadLightAtClIniByProgramIdAsync();
                await this._programInfoLight.LoadAsync();
            }

            if (!SplashHelper.Instance.IsVisible)
            {
                uiic = new UIInteractionClass(new ElriLia.Model.Shared.UIInteraction.SilentWindowManager());
                SetupSubscriptionManager.Instance.SubscribeToMessageBoxRequest(uiic.ExecAction);
                SetupSubscriptionManager.Instance.SubscribeToStatusRequest(uiic.ExecAction);
                await SplashHelper.Instance.PreloadAsync();
                uiic?.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.Progress, "0"));
            }

            if (status.Length != 0)
            {
                _splashHelper.SplashInfo.Status = status;
                uiic?.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.SplashInfo, status));
            }
        }

        /// <summary>
        /// Show splash. ElriLia will take only narrow size for it
        /// </summary>
        /// <param name="programName"></param>
        /// <param name="status"></param>
        /// <param name="showMiliseconds"></param>
        /// <param name="showStatusPanel"></param>
        public void SplashShow(string programName, string status, int showMiliseconds, bool showStatusPanel)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashShow));

            if (programName.Length != 0)
            {
                _splashHelper.SplashInfo.ProgramName = programName;
                _splashHelper.SplashInfo.ProgramName1 = programName;
                MessageSubscriberBase.GetInstance().ProgramName = programName;
            }

            if (status.Length != 0)
            {
                _splashHelper.SplashInfo.Status = status;
                MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, status);
            }

            SplashShow(programName, "", status, showMiliseconds, showStatusPanel);
        }

        public void SplashShow(string programName, string programId, string status, int showMiliseconds, bool showStatusPanel)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashShow));

            UIInteractionClass uiic = null;

            if (this._programInfoLight == null)
            {
                this._programInfoLight = new ProgramInfoLight();
                this._programInfoLight.SetProgramIdFilter(programId);
                this._programInfoLight.LoadLightAtClIniByProgramId();
                this._programInfoLight.Load();
            }

            if (!SplashHelper.Instance.IsVisible)
            {
                uiic = new UIInteractionClass(new ElriLia.Model.Shared.UIInteraction.SilentWindowManager());
                SetupSubscriptionManager.Instance.SubscribeToMessageBoxRequest(uiic.ExecAction);
                SetupSubscriptionManager.Instance.SubscribeToStatusRequest(uiic.ExecAction);
                SplashHelper.Instance.Preload();
                uiic?.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.Progress, "0"));
            }

            if (status.Length != 0)
            {
                _splashHelper.SplashInfo.Status = status;
                uiic?.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.SplashInfo, status));
            }
        }

        /// <summary>
        /// Hide splash
        /// </summary>
        public void SplashHide()
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashHide));

            SetupSubscriptionManager.Instance.UnsubscribeFromActionRequest();
            ElriLia.Model.Shared.UIInteraction.MessageProcessingDynamicState.ResetMessageCall();
            SplashHelper.Instance.Hide();
            SetupSubscriptionManager.Instance.UnsubscribeFromStatusRequest();
        }

        public bool SplashVisible()
        {
            return SplashHelper.Instance.IsVisible;
        }

        /// <summary>
        /// Check is splash available
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task SplashProgressAsync(int progress)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashProgressAsync));
            await Task.Run(() =>
            {
                MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.Progress, progress.ToString());

                if (this._splashHelper.ProgramProgressExInfo.MaxProgress == 0)
                    this._splashHelper.ProgramProgressExInfo.MaxProgress = 100;

                if (progress >= 0)
                    this._splashHelper.ProgramProgressExInfo.Progress = progress;
                if (progress == -1)
                    this._splashHelper.ProgramProgressExInfo.Progress = 0;
            });
        }

        public async Task SplashProgressExAsync(int type, int value)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashProgressExAsync));

            await Task.Run(() =>
            {
                if (this._splashHelper.ProgramProgressExInfo.MaxProgress == 0)
                    this._splashHelper.ProgramProgressExInfo.MaxProgress = 100;

                switch ((ExecAction)type)
                {
                    case ExecAction.Progress:
                        {
                            MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.Progress, value.ToString());

                            if (this._splashHelper.ProgramProgressExInfo.MaxProgress == 0)
                                this._splashHelper.ProgramProgressExInfo.MaxProgress = 100;

                            if (value >= 0)
                                this._splashHelper.ProgramProgressExInfo.Progress = value;
                            if (value == -1)
                                this._splashHelper.ProgramProgressExInfo.Progress = 0;
                        }
                        break;

                    case ExecAction.SplashInfo:
                        {
                            _splashHelper.SplashInfo.Status = value.ToString();
                            MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, value.ToString());
                        }
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task SplashStatusAsync(string status)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashStatusAsync));

            await Task.Run(() =>
            {
                _splashHelper.SplashInfo.Status = status;
                MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, status);
            });
        }

        public void SplashProgress(int progress)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashProgress));

            MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.Progress, progress.ToString());

            if (this._splashHelper.ProgramProgressExInfo.MaxProgress == 0)
                this._splashHelper.ProgramProgressExInfo.MaxProgress = 100;

            if (progress >= 0)
                this._splashHelper.ProgramProgressExInfo.Progress = progress;
            if (progress == -1)
                this._splashHelper.ProgramProgressExInfo.Progress = 0;
        }

        public void SplashProgressEx(int type, int value)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashProgressEx));
            {
                if (this._splashHelper.ProgramProgressExInfo.MaxProgress == 0)
                    this._splashHelper.ProgramProgressExInfo.MaxProgress = 100;

                switch ((ExecAction)type)
                {
                    case ExecAction.Progress:
                        MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.Progress, value.ToString());

                        if (value >= 0)
                            this._splashHelper.ProgramProgressExInfo.Progress = value;
                        if (value == -1)
                            this._splashHelper.ProgramProgressExInfo.Progress = 0;

                        break;

                    case ExecAction.SplashInfo:
                        _splashHelper.SplashInfo.Status = value.ToString();
                        MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, value.ToString());

                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// вывод информации
        /// </summary>
        /// <param name="status"></param>
        public void SplashStatus(string status)
        {
            using var _ = new PerformanceLogger(Log, nameof(SplashStatus));
            {
                _splashHelper.SplashInfo.Status = status;
                MessageSubscriberBase.GetInstance().OnAction((int)ExecAction.SplashInfo, status);
            }
        }

        /// <summary>
        /// Show the "AboutBox" for current program with all the details.
        /// </summary>
        /// <param name="programName"></param>
        /// <param name="programVersion"></param>
        /// <param name="developYears">Specify years of development</param>
        /// <param name="developers">Specify information regarding developers</param>
        /// <param name="supportEmail">Specify Support email</param>
        /// <param name="color"></param>
        public void AboutBox(string programName, string programVersion, string developYears, string supportEmail, string developers, uint color)
        {
            using var _ = new PerformanceLogger(Log, nameof(AboutBox));

            this._splashHelper.SplashInfo.Color = color;
            this._splashHelper.SplashInfo.ProgramVersion = programVersion;

            var unc = ContentManager.ToUncPathDef(Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile));
            string commandLineOption = $"/aboutbox \"{programName}\" \"{programVersion}\" \"{developYears}\" \"{supportEmail}\" \"{developers}\"";
            TaskLib.ExecuteTask(PathManager.Current.TemplatePath, unc, commandLineOption);
        }

        /// <summary>Show the "AboutBox" for current program with all the details.
        ///
        ///Language text-resources only!!!
        /// </summary>
        /// <param name="programName"></param>
        /// <param name="programId"></param>
        /// <param name="programVersion"></param>
        /// <param name="developYears">Specify years of development</param>
        /// <param name="developers">Specify information regarding developers</param>
        /// <param name="supportEmail">Specify Support email</param>
        /// <param name="color"></param>
        public void AboutBox2(string programName, string programId, string programVersion, string developYears, string supportEmail, string developers, uint color)
        {
            using var _ = new PerformanceLogger(Log, nameof(AboutBox2));

            this._splashHelper.SplashInfo.Color = color;
            this._splashHelper.SplashInfo.ProgramVersion = programVersion;

            if (this._programInfoLight == null)
            {
                this._programInfoLight = new ProgramInfoLight();
                this._programInfoLight.SetProgramIdFilter(programId);
                this._programInfoLight.LoadLightAtClIniByProgramId();
                this._programInfoLight.Load();
            }

            var pil = this._programInfoLight;
            if (pil != null)
            {
                var msk = pil.ListProgramInfo[0].ProgramMask;

                var arr1 = msk?.Language.ToUnicodeString().FromUnicode();
                if (arr1 == null || arr1.Length == 0)
                {
                    arr1 = new byte[] { 0x00 };
                }

                if (arr1[0] != (byte)C_LANG.C_LANG_DEFAULT &&
                    arr1[0] != (byte)C_LANG.C_LANG_ENGLISH)
                    this._splashHelper.SplashInfo.IsAboutBox = true;
                else
                    this._splashHelper.SplashInfo.IsAboutBox = false;
            }
            else
                this._splashHelper.SplashInfo.IsAboutBox = false;

            // обработка строк, приходящих из шарпа разбивается по-разному
            var unc = ContentManager.ToUncPathDef(Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile));
            if (!unc.EndsWithUnicode("\""))
                unc = "\"" + unc + "\"";

            if (unc.StartsWithUnicode("\""))
                unc = unc.Trim('"');

            var str = $"/aboutbox2 \"{programName}\" \"{programVersion}\" \"{developYears}\" \"{supportEmail}\" \"{developers}\"";

            Task.Run(() => TaskLib.ExecuteAsync(
                    PathManager.Current.TemplatePath,
                    unc,
                    str,
                    Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile),
                    true)).GetAwaiter().GetResult();
        }

        /// <summary>Show the "AboutBox" for current program with all the details.
        ///
        ///Language text-resources only!!!
        /// </summary>
        /// <param name="programName"></param>
        /// <param name="programVersion"></param>
        /// <param name="developYears">Specify years of development</param>
        /// <param name="developers">Specify information regarding developers</param>
        /// <param name="supportEmail">Specify Support email</param>
        /// <param name="color"></param>
        public async Task AboutBoxAsync(string programName, string programVersion, string developYears, string supportEmail, string developers, uint color)
        {
            using var _ = new PerformanceLogger(Log, nameof(AboutBoxAsync));

            this._splashHelper.SplashInfo.Color = color;
            this._splashHelper.SplashInfo.ProgramVersion = programVersion;

            var unc = ContentManager.ToUncPathDef(Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile));
            string commandLineOption = $"/aboutbox \"{programName}\" \"{programVersion}\" \"{developYears}\" \"{supportEmail}\" \"{developers}\"";
            await TaskLib.ExecuteAsync(PathManager.Current.TemplatePath, unc, commandLineOption);
        }

        /// <summary>Show the "AboutBox" for current program with all the details.
        ///
        ///Language text-resources only!!!
        /// </summary>
        /// <param name="programName"></param>
        /// <param name="programId"></param>
        /// <param name="programVersion"></param>
        /// <param name="developYears">Specify years of development</param>
        /// <param name="developers">Specify information regarding developers</param>
        /// <param name="supportEmail">Specify Support email</param>
        /// <param name="color"></param>
        public async Task AboutBox2Async(string programName, string programId, string programVersion, string developYears, string supportEmail, string developers, uint color)
        {
            using var _ = new PerformanceLogger(Log, nameof(AboutBox2Async));

            this._splashHelper.SplashInfo.Color = color;
            this._splashHelper.SplashInfo.ProgramVersion = programVersion;

            if (this._programInfoLight == null)
            {
                this._programInfoLight = new ProgramInfoLight();
                this._programInfoLight.SetProgramIdFilter(programId);
                await this._programInfoLight.LoadLightAtClIniByProgramIdAsync();
                await this._programInfoLight.LoadAsync();
            }

            var pil = this._programInfoLight;
            if (pil != null)
            {
                var msk = pil.ListProgramInfo[0].ProgramMask;
                var arr1 = msk?.Language.ToUnicodeString().FromUnicode();
                if (arr1 == null || arr1.Length == 0)
                {
                    arr1 = new byte[] { 0x00 };
                }

                if (arr1[0] != (byte)C_LANG.C_LANG_DEFAULT &&
                    arr1[0] != (byte)C_LANG.C_LANG_ENGLISH)
                    this._splashHelper.SplashInfo.IsAboutBox = true;
                else
                    this._splashHelper.SplashInfo.IsAboutBox = false;
            }
            else
                this._splashHelper.SplashInfo.IsAboutBox = false;

            // обработка строк, приходящих из шарпа разбивается по-разному
            var unc = ContentManager.ToUncPathDef(Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile));
            if (!unc.EndsWithUnicode("\""))
                unc = "\"" + unc + "\"";

            if (unc.StartsWithUnicode("\""))
                unc = unc.Trim('"');

            var str = $"/aboutbox2 \"{programName}\" \"{programVersion}\" \"{developYears}\" \"{supportEmail}\" \"{developers}\"";

            await
                TaskLib.ExecuteAsync(
                    PathManager.Current.TemplatePath,
                    unc,
                    str,
                    Path.Combine(this.ProgramPath, this.SetupIni.ProgrammInstallFile),
                    true);
        }

        /// <summary>
        /// Проверяем требования программы - должны быть установлены пререквизиты.
        /// </summary>
        /// <param name="isForX64"></param>
        /// <returns></returns>
        public int CheckPrerequisites(bool isForX64)
        {
            using var _ = new PerformanceLogger(Log, nameof(CheckPrerequisites));

            // Get list of prerequisites
            var grpList = new List<string>();
            this._iniGeneralRoot.GetAllGroups(grpList);

            var muiLangSpaceSeparatedTwoLetters = string.Join(" ", from grp in grpList
                                                   where grp.StartsWith("Lang.MUI.")
                                                   select grp.Substring(9, 2).ToLower());

            var chkPreq = new chkPreq();
            chkPreq.LanguageMUI = muiLangSpaceSeparatedTwoLetters;
            chkPreq.AdditinalFilesPath = SupportHelper.PrereqExtraPath;

            // Clear errors (to make sure we have no duplicates)
            var currentUool = new CurrentUser();
            currentUool.ClearIniFile(SupportHelper.GetResultsIniFile(), "Errors");

            // Check the prerequisites
            chkPreq.IsPrerequisitesOK();

            var errorList = string.Join("\n", from grp in grpList
                             where grp.StartsWith("Lang.") && !grp.StartsWith("Lang.MUI.")
                             let text = currentUool.GetValueString(grp, "En", SupportHelper.GetResultsIniFile())
                             where text != ""
                             select text);
            var errorList2 = string.Join("\n", from grp in grpList
                              where grp.StartsWith("Editor")
                              let text = currentUool.GetValueString(grp, "En", SupportHelper.GetResultsIniFile())
                              where text != ""
                              select text);

            if (!string.IsNullOrEmpty(errorList))
            {
                var askEng = new MessageBoxRequestEventArgs(
                                "Continue installation?",
                                "The installer must complete the following actions before setup can continue:\n\n" + errorList,
                                null,
                                null,
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.YesNo,
                                0);

                if (!new RequestInteraction().ConfirmSetup(askEng, uiInteractionClass.InvokeNavigationLocal))
                {
                    return (int)ErrorCodes.UserCancelled;
                }
            }

            if (!string.IsNullOrEmpty(errorList2))
            {
                var askMui = new MessageBoxRequestEventArgs(
                                "Continue installation?",
                                "The installer must complete the following actions before setup can continue:\n\n" + errorList2,
                                null,
                                null,
                                MessageBoxIcon.Exclamation,
                                MessageBoxButtons.YesNo,
                                0);

                if (!new RequestInteraction().ConfirmSetup(askMui, uiInteractionClass.InvokeNavigationLocal))
                {
                    return (int)ErrorCodes.UserCancelled;
                }

                Log.Info($"Tooltowel:ErrorList2\n{errorList2}");
            }

            return 0;
        }

        private string GetSfxStubTemplateFileName()
        {
            var templateFilename = SupportHelper.GetExecutablePath() + "priledor.MetroTestIcon.exe";

            return templateFilename;
        }

        public async Task<int> BuildDistribAsync(string programPath, string targetFolder)
        {
            using var _ = new PerformanceLogger(Log, nameof(BuildDistribAsync));

            var progInfo = new SetupProgramInfo(programPath);
            progInfo.Load();

            var templateFilename = this.GetSfxStubTemplateFileName();

            var filename = BuildFilenameFromProgramInfo(progInfo);
            if (string.IsNullOrEmpty(targetFolder))
            {
                targetFolder = progInfo.ProgramPath;
            }
            else if (targetFolder.EndsWith("\\"))
            {
                targetFolder = targetFolder.Substring(0, targetFolder.Length - 1);
            }

            if (!Directory.Exists(targetFolder))
                Directory.CreateDirectory(targetFolder);

            var targetFilename = Path.Combine(targetFolder, filename);
            Log.Info($"[Doing BuildDistrib FileCopy][sLocal:{templateFilename}, sRemote:{targetFilename}]");
            File.Copy(templateFilename, targetFilename, true);

            using (var sw = new BinaryWriter(new FileStream(targetFilename, FileMode.Open, FileAccess.ReadWrite)))
            {
                sw.BaseStream.Seek(sw.BaseStream.Length, SeekOrigin.Begin);
                using (var sri = new StreamReader(progInfo.SetupIni.FilePath, Encoding.Default))
                {
                    sw.Write(Encoding.Default.GetBytes(sri.ReadToEnd().Replace("\t", "")));
                }

                sw.BaseStream.Flush();
                Log.Info($"[Done BuildDistrib FileCopy][sLocal:{templateFilename}, sRemote:{targetFilename}]");
            }

            return 0;
        }

        /// <summary>
        /// Convert program path to program id
        /// </summary>
        /// <param name="programPath"></param>
        /// <returns></returns>
        private string ProgPathToProgId(string programPath)
        {
            var loc = new LibConverter();
            string szProgId = "";
            string szProgIdName = "";
            int progNr;

            var res = SupportHelper.FindProgram(programPath, out szProgId, (int)(PathFlags.C_SFATH_INI));
            if (!res)
            {
                res = SupportHelper.FindProgram(programPath, ref szProgId, ref szProgIdName, (int)(PathFlags.C_SFATH_INI | PathFlags.C_SFATH_CT_SETUP));

                if (res)
                {
                    progNr = int.Parse(szProgId);
                    szProgId = loc.IdExistToProId(progNr);
                }
            }

            return szProgId;
        }

        /// <summary>
        /// Collects Program information and sends Start audit
        /// Call this method if user click RUN button
        /// </summary>
        /// <param name="programPath">"" - will be resolve like this. FindProgram(Installation dir of a program)</param>
        /// <returns></returns>
        public async Task AuditProgramStart(string programPath = "")
        {
            await AuditAsync("Start", programPath);
        }

        public async Task AuditProgramEnd(string programPath = "")
        {
            await AuditAsync("End", programPath);
        }

        private void RunAuditProgramStartEnd(string programId, Action<RunInfoList> runFix)
        {
            // collect Run Informations
            var runinfoColl = new RunInfoCollection();

            // program info
            var programInfo = new RunProgramInfo();
            programInfo.Id = programId;
            if (SupportHelper.FindProgram(programId, out var programDir, (int)PathFlags.C_SFATH_INI))
                programInfo.ProgramDisk = Path.Combine(programDir, SetupIni.DefaultFileName);

            var progPath = Path.GetDirectoryName(programInfo.ProgramDisk);
            programInfo.ProgramSize = (long)SupportHelper.GetDirectorySize(progPath);
            runinfoColl.AddRunProgram(programInfo);
            _sysInfo.GetRunInfo(runinfoColl);

            var cu = new CurrentUser();
            var emplCol = new EmployeeCollection();

            emplCol.Load();

            // employee infos
            var empInfo = new EmployeeInfo();

            if (emplCol.Count > 0)
            {
                empInfo.Nummer = cu.GetEmployeeNumber();
                if (emplCol.ExistsEmployee(empInfo.Nummer))
                {
                    empInfo = emplCol.Item(empInfo.Nummer);
                }
            }

            runinfoColl.AddEmployee(empInfo);

            var runList = runinfoColl.CreateList(100);

            if (_sysInfo.GetRunList(runList))
            {
                // send audit if we have run info
                runFix(runList);
            }

            _runLauncher.SaveRunList(runinfoColl);
        }

        #endregion

    }
}
