using System.Collections.Generic;

namespace MileRex.Model.Shared.SpecialTaskData;

/// <summary>
/// What the support request window starts with: the installed programs to choose from (id and
/// name) and the files to attach.
/// </summary>
public class SpecialDataSupportRequest
{
    public IEnumerable<KeyValuePair<string, string>> InstalledPrograms { get; set; }

    public IEnumerable<string> Files { get; set; }
}
