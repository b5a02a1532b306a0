using System.Linq;
using MileRex.CheckVersion.ErrorResults;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// The errors ini an installer's check leaves: in [Errors], one key per file (relative to the
    /// program folder) with "Absent" or "Changed".
    /// </summary>
    public class SetupIniErrors
    {
        public ICheckVerError[] Errors { get; private set; } = new ICheckVerError[0];

        public void ReadFile(string filePath)
        {
            var section = IniFile.Read(filePath).Sections.GetSectionData("Errors");
            Errors = section == null ? new ICheckVerError[0] : section.Keys
                .Select(k => k.Value == "Absent" ? (ICheckVerError)new FileAbsentError(k.KeyName) : new FileChangedError(k.KeyName))
                .ToArray();
        }
    }
}
