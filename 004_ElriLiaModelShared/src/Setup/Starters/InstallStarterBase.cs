/*
 * Gives install starters a step that refreshes the local distribution from the remote server.
 */
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;

using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Shared.Setup.Starters;

public abstract class InstallStarterBase : RemotableStarterBase<InstallFilesBag, FileItem, FileItemsList>
{
    /// <summary>
    /// Downloads the distribution's files from its FTP server into the distribution folder.
    /// </summary>
    protected void ReloadingDistrib()
    {
        // A timeout while reading the remote list throws ConnectException before any file is
        // downloaded, so installDistribData keeps its previous value in that case.
        _filesBag.ReadRemoteFilesList(out var isTimeout);
        if (isTimeout)
            throw new ConnectException(Msg.ServerNotAnswering(_filesBag.ProgramLastVersion));
        _filesBag.DownloadRemoteFiles(UI);
        installDistribData = new InstallDistribData(DirectoryMap.TargetSaveDistrUpdateDirectory15);
    }

    private void CheckSetupIni()
    {
    }
}
