/*
 * Keeps the local update folder's file list for the auto-renew flow. DoReadExistingFilesList scans
 * TargetSaveDirectory and wraps each path as a non-remote UpdateItem. PackFilesList then keeps the
 * highest version for each shortened name, plus any manifest file. The base class builds items and
 * lists through the two factory overrides, and its ExistingFiles property calls the reader lazily.
 * IsRemoteUpdatable and IsMasterVersionItem test single items against the ini settings and the
 * program id. IsRemoteUpdatable also remembers the first shortened name it sees and queues stale
 * local copies for deletion on the shared directory map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ftp;
using ElriLia.Model.Shared.Automation;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Shared.Extensions;
using Path = System.IO.Path;

namespace ElriLia.Model.Shared.Setup.FilesBags
{
    public partial class AutoRenewFilesBag : FilesBagBase<UpdateItem, UpdateItemsList>
    {
	    /// <summary>
	    /// Set by the first IsRemoteUpdatable call to that item's shortened name; later calls leave
	    /// it unchanged.
	    /// </summary>
	    private string _firstShortenName;

		protected override FtpDistribSource FtpDistribSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _autoRenewIni.DownloadSource; }
		}

        public override string TargetSaveDirectory
        {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get { return _directoryMap.TargetSaveDistrUpdateDirectory15; }
        }

        /// <summary>
        /// Returns the same folder as TargetSaveDirectory.
        /// </summary>
        public string TargetSaveDirectoryOld
        {
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        get { return _directoryMap.TargetSaveDistrUpdateDirectory15; }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override UpdateItemsList DoReadExistingFilesList()
		{
			var fileListProvider  = new FileListProvider();

			var locFiles = fileListProvider.GetFiles(TargetSaveDirectory);

			// Each path is passed as both the name and the full path, whereas the base reader
			// passes only the file name as the name.
			var listForPack = from f in locFiles let fileItemBag = new UpdateItem(f, false, f) select fileItemBag;

			return BuildFileItemsList(PackFilesList(listForPack).ToList());
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<UpdateItem> PackFilesList(IEnumerable<UpdateItem> filesList)
        {
	        // Files are grouped by shortened name so that several versions of one file fall into
	        // the same group.
	        var fileGroups = filesList.GroupBy(m => m.UpdateItemInfo.ShortenName);

			// The manifest group is left out of version packing; manifest items are added back
			// separately below.
			var fileUpdateGroups = fileGroups.Where(g => g.Key != ProgramInformation.ManifestFileName);
					
			// Manifest items are picked by their actual file name and appended as they are,
			// whatever their version.
			var maniFileList = filesList.Where(m => Path.GetFileName(m.FullPath) == ProgramInformation.ManifestFileName);

			// Within each group the items are ordered by Version and the last one is kept. For
			// example, a group holding versions 1.2 and 1.5 keeps 1.5. A null version sorts first,
			// so an unversioned file survives only in a group with no versioned file.
			return fileUpdateGroups.Select(g => g.OrderBy(m => m.UpdateItemInfo.Version).Last()).Concat(maniFileList);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override UpdateItem BuildFileItem(string fileName, bool isRemote, string fullPath)
        {
            return new UpdateItem(fileName, isRemote, fullPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override UpdateItemsList BuildFileItemsList(IEnumerable<UpdateItem> items)
        {
            return new UpdateItemsList(items);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRemoteUpdatable(UpdateItem m)
        {
	        // A remote item whose shortened name equals the ini program name qualifies on its own,
	        // whatever the other checks give.
	        var bRemoteCanUpdate = m.IsRemote && m.UpdateItemInfo.ShortenName == _autoRenewIni.ProgramName;

	        _firstShortenName = _firstShortenName == null ? m.UpdateItemInfo.ShortenName : _firstShortenName;

	        var existingUpdateItem = ExistingFiles.FirstOrDefault(rw => rw.UpdateItemInfo.ShortenName == m.UpdateItemInfo.ShortenName);

	        // True when a local copy with the same shortened name is at the same or a higher
	        // version; this blocks the version-based path below.
	        var bAnyLocFileVersionIsMoreThanRemote = existingUpdateItem != null && existingUpdateItem.UpdateItemInfo.Version >= m.UpdateItemInfo.Version;

	        // Whenever a local copy exists, its path under ExistingTempApplyOriginPathUpdate is
	        // queued for deletion, whether or not the item turns out to qualify.
	        if (existingUpdateItem != null) _directoryMap.AddToDeleteAllExistingOldVersion(new FileInfo(Path.Combine(_directoryMap.ExistingTempApplyOriginPathUpdate, existingUpdateItem.FullPath)));

	        var lastDateModify = AutoRenewServices.FetchCurUpdateDate(_autoRenewIni.ProgramPath24);

	        var timeDifferenceSecs = lastDateModify != null ? (lastDateModify.Value - DateTimeHelper.DateMarkerNow()).TotalSeconds : 0;

	        var v1 = AutoRenewServices.FetchMasterVersion(_programId, ProgramLastVersion, _autoRenewIni.ProgramPath24);

	        var v2 = AutoRenewServices.FetchMasterVersion(_programId, ProgramLastVersion, _autoRenewIni.ProgramPath24, false);

	        // v1 and v2 differ only by the trailing false argument; the check holds only when v1
	        // is non-null and differs from v2.
	        var isCRNotEquals = v1 != null && v1 != v2;

	        // Example: for a non-matching remote name at version 2.0, v1 differs from v2, local
	        // copy 1.0 and current version 1.5, the result is true. If the local copy were 2.0, or
	        // the item's version null, it would be false.
	        return bRemoteCanUpdate || (isCRNotEquals && !bAnyLocFileVersionIsMoreThanRemote && (m.UpdateItemInfo.Version != null && m.UpdateItemInfo.Version.Value.Compare(_autoRenewIni.CurrentProgramVersionName) > 0));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMasterVersionItem(UpdateItem m)
        {
	        // Compared case-insensitively against the tied shortened name of the structure master
	        // version.
	        var b1 = String.Compare(FileVersionByFileNameHelper.Tie(ProgramInformation.StructureUpdateMasterVersion.ShortenName), m.UpdateItemInfo.ShortenName, StringComparison.InvariantCultureIgnoreCase) == 0;

	        // A file named after the program id counts as a master item only if its version is
	        // present and differs from the current program version.
	        var b2 = m.UpdateItemInfo.ShortenName == _programId && m.UpdateItemInfo.Version != null && m.UpdateItemInfo.Version.Value.Compare(_autoRenewIni.CurrentProgramVersionName) != 0;

	        return b1 || b2;
        }
    }
}
