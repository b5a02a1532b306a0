using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ElriLia.Model.Shared;
using MileRex.Model.Shared.Ini;
using NLog;

namespace FenmeBex.Model
{
    /// <summary>
    /// Starts the programs the tools library hands its work to (the installer of a program, with its
    /// switches). A program name in quotes is taken without them.
    /// </summary>
    public static class TaskLib
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts fileName with arguments in workingDirectory (the program's own folder when null);
        /// with wait, returns its exit code, otherwise 0 once it runs.
        /// </summary>
        public static async Task<int> ExecuteAsync(string workingDirectory, string fileName, string arguments, string title, bool wait)
        {
            fileName = fileName.Trim('"');
            Log.Info($"[{title}] {fileName} {arguments}");
            var startInfo = new ProcessStartInfo(fileName, arguments ?? "")
            {
                WorkingDirectory = string.IsNullOrEmpty(workingDirectory) ? Path.GetDirectoryName(fileName) : workingDirectory,
                UseShellExecute = false,
            };
            using var process = Process.Start(startInfo);
            if (!wait)
                return 0;
            await process.WaitForExitAsync();
            return process.ExitCode;
        }

        public static Task<int> ExecuteAsync(string workingDirectory, string fileName, string arguments) =>
            ExecuteAsync(workingDirectory, fileName, arguments, fileName, true);

        /// <summary>
        /// Starts the program and does not wait for it.
        /// </summary>
        public static void ExecuteTask(string workingDirectory, string fileName, string arguments) =>
            ExecuteAsync(workingDirectory, fileName, arguments, fileName, false).GetAwaiter().GetResult();

        /// <summary>
        /// Brings the program's installer up to the template's, as RenewTaskLib does.
        /// </summary>
        public static void ExecuteTask(string installFile, string programPath) =>
            RenewTaskLib.ExecuteAsync(installFile, programPath).GetAwaiter().GetResult();

        public static bool ExistsSetupProgramm(string installFile) =>
            !string.IsNullOrEmpty(installFile) && File.Exists(Path.Combine(PathManager.Current.TemplatePath, installFile));

        /// <summary>
        /// A program set up from a distribution with InstCfg.ini (stations) is modular.
        /// </summary>
        public static Task<PROGRAM_TYPE> IsSetupProgramModularAsync(string programPath) =>
            Task.Run(() => File.Exists(Path.Combine(programPath, InstCfgIni.DefaultFileName)) ? PROGRAM_TYPE.PT_MODULAR : PROGRAM_TYPE.PT_STANDARD);
    }

    public static class RenewTaskLib
    {
        /// <summary>
        /// Copies the installer from the template directory into the program folder when the
        /// template's is newer or the folder has none.
        /// </summary>
        public static Task ExecuteAsync(string installFile, string programPath) => Task.Run(() =>
        {
            if (string.IsNullOrEmpty(installFile))
                return;
            var source = Path.Combine(PathManager.Current.TemplatePath, installFile);
            var target = Path.Combine(programPath, installFile);
            if (!File.Exists(source) || Path.GetFullPath(source) == Path.GetFullPath(target))
                return;
            if (!File.Exists(target) || File.GetLastWriteTimeUtc(source) > File.GetLastWriteTimeUtc(target))
                File.Copy(source, target, true);
        });
    }
}
