using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.UIInteraction;

namespace ElriLia.Model.Shared.Setup.FilesBags
{
    /// <summary>
    /// The update files of a program: the downloaded ones against the FTP distribution of its
    /// auto-renew settings.
    /// </summary>
    public partial class AutoRenewFilesBag
    {
        public AutoRenewFilesBag(string programId, string programLastVersion, DirectoryMap directoryMap, IAutoRenewIni autoRenewIni, RenewIniList renewIniList, UIInteractionClass uiInteraction, OSRouteMode oSRouteMode)
            : base(programId, programLastVersion, directoryMap, autoRenewIni, renewIniList, uiInteraction, oSRouteMode)
        {
        }
    }
}
