using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Lst;
using System.Collections.Generic;
using System.Linq;

namespace ElriLia.Model.Setup.Starters;

/// <summary>
/// Besides reading the program files of a list, all behaviour comes from AutoRenewStarterBase.
/// </summary>
public class AutoRenewStarter : AutoRenewStarterBase
{
    /// <summary>
    /// The program files (exe flag "1") of the list lstFileName + ".lst" in programPath, upper-cased.
    /// </summary>
    protected override IEnumerable<string> GetExeFilesFromLst(string programPath, string lstFileName)
    {
        var installableLstFile = new InstallableLstFile();
        installableLstFile.LoadLst(lstFileName + ".lst", programPath);
        return installableLstFile.ItemsDict.Values.Where(m => m.Exe == "1").Select(m => m.FullName.ToUpper()).ToHashSet();
    }
}
