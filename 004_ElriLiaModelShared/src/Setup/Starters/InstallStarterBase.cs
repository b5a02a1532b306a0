using MileRex.Core.Comparer;
using MileRex.Core.Routine.NdPath.NdOsRouting.OsRouteOperators.OsNavigaeOperators.OsWrite;
using MileRex.Model.Shared;
using MileRex.Model.Shared.ApiInvoke;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.NLog;
using MileRex.Model.Shared.Starters;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Code.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Code.Model.Shared.Setup;
using ElriLia.Code.Model.Shared.Setup.FilesBags;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Requests;
using ElriLia.Model.Shared.Setup.FilesBags;
using System.Runtime.Versioning;

namespace ElriLia.Model.Shared.Setup.Starters;

/// <summary>
/// Starter for installs. It shares the remote starter base with RenewStarter, typed here with
/// InstallFilesBag, FileItem and FileItemsList.
/// </summary>
public abstract class InstallStarterBase : RemotableStarterBase<InstallFilesBag, FileItem, FileItemsList>
{
    private void CheckSetupIni()
    {
    }
}
