using System.IO;
using System.Linq;
using System.Text;
using IniParser;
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
            if (!File.Exists(filePath))
            {
                Errors = new ICheckVerError[0];
                return;
            }
            var section = new FileIniDataParser().ReadFile(filePath, Encoding.UTF8).Sections.GetSectionData("Errors");
            Errors = section == null ? new ICheckVerError[0] : section.Keys
                .Select(k => k.Value == "Absent" ? (ICheckVerError)new FileAbsentError(k.KeyName) : new FileChangedError(k.KeyName))
                .ToArray();
        }
    }
}
