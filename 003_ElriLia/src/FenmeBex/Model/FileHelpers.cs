using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.ProgramInfo;
using MileRex.Model.Shared.Ini;
using Ralvenor.Localization;

namespace FenmeBex.Model
{
    public static class ContentManager
    {
        /// <summary>
        /// The full path of a file, as programs started from another folder need it.
        /// </summary>
        public static string ToUncPathDef(string path) => Path.GetFullPath(path);
    }

    public static class FileExtendedSync
    {
        /// <summary>
        /// The path of the file as the file system spells it (case), or null when it is missing.
        /// </summary>
        public static string GetFileExactName(string path)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(directory))
                return null;
            return Directory.EnumerateFiles(directory).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class Crc32
    {
        public static uint CalcCRC(byte[] bytes) => System.IO.Hashing.Crc32.HashToUInt32(bytes);
    }

    /// <summary>The error report a setup leaves in the program folder.</summary>
    public static class HtmlError
    {
        public static string ErrorNewsFile => "Errors.htm";
    }

    /// <summary>The news a setup leaves in the program folder.</summary>
    public static class HtmlNews
    {
        public static string NewsFile => "News.htm";
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        /// <summary>
        /// Sets the UI culture and the language of the text tables named like its language
        /// ("ru-RU" gives Russian); a language without a table keeps the current one.
        /// </summary>
        public void SetCurrentUiCulture(string language)
        {
            CultureInfo.CurrentUICulture = new CultureInfo(language);
            if (Enum.TryParse<LocalizationLanguage>(new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out var lang))
                Localizer.Instance.SelectLang(lang);
        }
    }

    public class LibConverter
    {
        /// <summary>
        /// The id of the installed program of that number (its place among the installed programs,
        /// from 1); empty when there is none.
        /// </summary>
        public string IdExistToProId(int programNumber)
        {
            var pil = new ProgramInfoLight();
            pil.LoadLight();
            return programNumber >= 1 && programNumber <= pil.ListProgramInfo.Count ? pil.ListProgramInfo[programNumber - 1].ProgramId : "";
        }
    }

    public static class CheckRenewEx
    {
        /// <summary>
        /// 1 when the distribution in renewPath holds a newer version than the one installed in
        /// programPath, 0 when not or when the last check is more recent than the interval
        /// (kept in the program's Setup.ini, [Renew] LastCheck).
        /// </summary>
        public static Task<int> CheckRenewAsync(string programPath, string renewPath, double intervalInHours) => Task.Run(() =>
        {
            var parser = new IniParser.FileIniDataParser();
            var iniFile = Path.Combine(programPath, SetupIni.DefaultFileName);
            var data = parser.ReadFile(iniFile);
            if (intervalInHours > 0 && DateTime.TryParse(data["Renew"]["LastCheck"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var last)
                && DateTime.UtcNow - last < TimeSpan.FromHours(intervalInHours))
                return 0;
            data["Renew"]["LastCheck"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            parser.WriteFile(iniFile, data);
            var installed = new SetupIni(null, programPath).LastVersion;
            var available = new SetupIni(null, renewPath).ProgramVersion;
            return Version.TryParse(installed, out var i) && Version.TryParse(available, out var a) && a > i ? 1 : 0;
        });
    }

    /// <summary>
    /// Keeps the Start-menu and desktop shortcuts of a program while it is deleted or repaired: those
    /// missing afterwards from a program that is still installed are put back.
    /// </summary>
    public class MenuStorageManager
    {
        public static MenuStorageManager Current { get; } = new MenuStorageManager();

        public IDisposable StartDelProg(string programPath, string programId) => new MenuBackup(programPath);

        public IDisposable StartRepairProg(string programPath, string programId) => new MenuBackup(programPath);

        private sealed class MenuBackup : IDisposable
        {
            private readonly string _programPath;
            private readonly Dictionary<string, byte[]> _shortcuts;

            public MenuBackup(string programPath)
            {
                _programPath = programPath;
                _shortcuts = (new SetupIni(null, programPath).Shortcuts ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)
                    .Where(File.Exists).ToDictionary(f => f, File.ReadAllBytes);
            }

            public void Dispose()
            {
                if (!new SetupIni(null, _programPath).IsInstalled)
                    return;
                foreach (var shortcut in _shortcuts.Where(s => !File.Exists(s.Key)))
                    File.WriteAllBytes(shortcut.Key, shortcut.Value);
            }
        }
    }

    public static class UpdatingTasksWin
    {
        /// <summary>
        /// Runs the Windows scheduled task that updates the program's data, without a window; there
        /// is no such task elsewhere.
        /// </summary>
        public static async Task ExecuteSimpleHiddenAsync()
        {
            if (OperatingSystem.IsWindows())
                await TaskLib.ExecuteAsync(null, "schtasks.exe", "/Run /TN \"RalvenorUpdating\"", "schtasks", true);
        }
    }
}
