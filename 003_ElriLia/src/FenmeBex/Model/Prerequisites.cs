using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IniParser;
using IniParser.Model;

namespace FenmeBex.Model
{
    /// <summary>
    /// The prerequisites of the library's programs: Prereq.ini in SupportHelper.PrereqExtraPath, one
    /// group (section) each, with the file that must be there (File, relative to that folder) and
    /// the text shown when it is not (En).
    /// </summary>
    public class IniGeneralRoot
    {
        public static string FilePath => Path.Combine(SupportHelper.PrereqExtraPath, "Prereq.ini");

        public void GetAllGroups(List<string> groups)
        {
            if (File.Exists(FilePath))
                groups.AddRange(new FileIniDataParser().ReadFile(FilePath, Encoding.UTF8).Sections.Select(s => s.SectionName));
        }
    }

    /// <summary>
    /// Checks the prerequisites and writes each group whose file is missing, with its text, into
    /// the results ini, in place of the results of the groups' last check.
    /// </summary>
    public class chkPreq
    {
        public string LanguageMUI { get; set; }

        public string AdditinalFilesPath { get; set; }

        /// <summary>
        /// The interface-language groups (Lang.MUI.xx) are checked only for the languages in
        /// LanguageMUI.
        /// </summary>
        public bool IsPrerequisitesOK()
        {
            if (!File.Exists(IniGeneralRoot.FilePath))
                return true;
            var languages = (LanguageMUI ?? "").Split(' ');
            var groups = new FileIniDataParser().ReadFile(IniGeneralRoot.FilePath, Encoding.UTF8).Sections
                .Where(s => !s.SectionName.StartsWith("Lang.MUI.") || languages.Contains(s.SectionName.Substring(9).ToLower()))
                .ToList();
            var missing = groups.Where(s => !File.Exists(Path.Combine(AdditinalFilesPath, s.Keys["File"] ?? ""))).ToList();
            var resultsFile = SupportHelper.GetResultsIniFile();
            var results = File.Exists(resultsFile) ? new FileIniDataParser().ReadFile(resultsFile, Encoding.UTF8) : new IniData();
            foreach (var section in groups)
                results.Sections.RemoveSection(section.SectionName);
            foreach (var section in missing)
                results[section.SectionName]["En"] = section.Keys["En"];
            new FileIniDataParser().WriteFile(resultsFile, results, Encoding.UTF8);
            return missing.Count == 0;
        }
    }

    /// <summary>
    /// The ini files of the current user and the user's employee number ([Users] of Employees.ini,
    /// by user name).
    /// </summary>
    public class CurrentUser
    {
        public void ClearIniFile(string file, string section)
        {
            if (!File.Exists(file))
                return;
            var data = new FileIniDataParser().ReadFile(file, Encoding.UTF8);
            data.Sections.RemoveSection(section);
            new FileIniDataParser().WriteFile(file, data, Encoding.UTF8);
        }

        /// <summary>Empty when the file, section or key is missing.</summary>
        public string GetValueString(string section, string key, string file) =>
            File.Exists(file) ? new FileIniDataParser().ReadFile(file, Encoding.UTF8)[section][key] ?? "" : "";

        public string GetEmployeeNumber() =>
            GetValueString("Users", System.Environment.UserName,
                Path.Combine(ElriLia.Model.Shared.PathManager.Current.ProgramsDirectory, ElriLia.Model.Shared.ProgramStatistic.EmployeeCollection.FileName));
    }
}
