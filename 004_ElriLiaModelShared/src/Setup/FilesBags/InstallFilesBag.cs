/*
 * Specializes the generic files bag for installs: the FTP distribution is the auto-renew settings'
 * download source, local files live in the directory map's main saved-distribution folder, and
 * both sides become FileItem entries in a FileItemsList. The factory builds any bag subclass by
 * reflection from the seven shared constructor arguments.
 */
using System;
using System.Collections.Generic;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.ProgramInfo.FileItems;

namespace ElriLia.Model.Shared.Setup.FilesBags
{
    /// <summary>
    /// The files of an install: the local distribution folder against the FTP distribution of the
    /// auto-renew settings.
    /// </summary>
    public class InstallFilesBag : FilesBagBase<FileItem, FileItemsList>
    {
        public InstallFilesBag(string programId, string programLastVersion, DirectoryMap directoryMap, IAutoRenewIni autoRenewIni, RenewIniList renewIniList, UIInteractionClass uiInteraction, OSRouteMode oSRouteMode)
            : base(programId, programLastVersion, directoryMap, autoRenewIni, renewIniList, uiInteraction, oSRouteMode)
        {
        }

        /// <summary>
        /// Install bags read the settings' download source.
        /// </summary>
        protected override FtpDistribSource FtpDistribSource => _autoRenewIni.DownloadSource;

        /// <summary>
        /// Files are saved to the main saved-distribution folder.
        /// </summary>
        public override string TargetSaveDirectory => _directoryMap.TargetSaveDistrMainDirectory;

        /// <summary>
        /// Every local and remote entry becomes a plain FileItem with its name, side and full path.
        /// </summary>
        protected override FileItem BuildFileItem(string fileName, bool isRemote, string fullPath) => new FileItem(fileName, isRemote, fullPath);

        protected override FileItemsList BuildFileItemsList(IEnumerable<FileItem> items) => new FileItemsList(items);
    }

    /// <summary>
    /// Activator.CreateInstance looks for a T constructor taking these seven arguments in this
    /// order; a T without one fails only at run time, not at compile time.
    /// </summary>
    public static class FilesBagFactory
    {
        /// <summary>
        /// The files bag of type T for a program's updates.
        /// </summary>
        public static T NewUpdatesFilesBag<T, TFileItem, TFileItemsList>(string programId, string programLastVersion, DirectoryMap directoryMap, IAutoRenewIni autoRenewIni, RenewIniList renewIniList, UIInteractionClass uiInteraction, OSRouteMode oSRouteMode)
            where T : FilesBagBase<TFileItem, TFileItemsList>
            where TFileItem : MileRex.Model.Shared.IFileItem
            where TFileItemsList : FileItemsListBase<TFileItem>, new() =>
            (T)Activator.CreateInstance(typeof(T), programId, programLastVersion, directoryMap, autoRenewIni, renewIniList, uiInteraction, oSRouteMode);
    }
}
