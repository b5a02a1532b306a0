using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;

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
