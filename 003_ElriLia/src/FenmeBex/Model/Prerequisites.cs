using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex.Model.Shared.Ini;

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
            groups.AddRange(IniFile.Read(FilePath).Sections.Select(s => s.SectionName));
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
            var groups = IniFile.Read(IniGeneralRoot.FilePath).Sections
                .Where(s => !s.SectionName.StartsWith("Lang.MUI.") || languages.Contains(s.SectionName.Substring(9).ToLower()))
                .ToList();
            var missing = groups.Where(s => !File.Exists(Path.Combine(AdditinalFilesPath, s.Keys["File"] ?? ""))).ToList();
            var resultsFile = SupportHelper.GetResultsIniFile();
            var results = IniFile.Read(resultsFile);
            foreach (var section in groups)
                results.Sections.RemoveSection(section.SectionName);
            foreach (var section in missing)
                results[section.SectionName]["En"] = section.Keys["En"];
            IniFile.Write(resultsFile, results);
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
            var data = IniFile.Read(file);
            data.Sections.RemoveSection(section);
            IniFile.Write(file, data);
        }

        /// <summary>Empty when the file, section or key is missing.</summary>
        public string GetValueString(string section, string key, string file) =>
            IniFile.Read(file)[section][key] ?? "";

        public string GetEmployeeNumber() =>
            GetValueString("Users", System.Environment.UserName,
                Path.Combine(ElriLia.Model.Shared.PathManager.Current.ProgramsDirectory, ElriLia.Model.Shared.ProgramStatistic.EmployeeCollection.FileName));
    }
}
