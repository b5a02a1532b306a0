using System.Linq;
using System.Threading;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;
using UpdateItemOrdering;

namespace ElriLia.Model.Shared.Setup
{
    /// <summary>
    /// The update packages an auto renewal of the current run can apply, with the files bag they
    /// are downloaded through.
    /// </summary>
    internal class FilesCatalog
    {
        private static readonly AsyncLocal<FilesCatalog> _catalog = new AsyncLocal<FilesCatalog>();

        public static FilesCatalog Catalog
        {
            get => _catalog.Value;
            set => _catalog.Value = value;
        }

        public AutoRenewFilesBag FilesBag { get; private set; }

        /// <summary>The batches of packages; each leads from the installed version to the latest one.</summary>
        public UpdateItemList[] UpdateBatchesList { get; set; }

        /// <summary>
        /// Reads the distribution's packages that start at the installed version or later and
        /// orders the lightest chain of them to the latest version; none when there is no newer one.
        /// </summary>
        public static FilesCatalog Read(AutoRenewFilesBag filesBag, string installedVersion)
        {
            filesBag.ReadRemoteFilesList(out _);
            var installed = new RenewFileVersion(installedVersion);
            var newer = new UpdateItemsList(filesBag.RemoteFiles.Where(m => m.VersionFrom != null && m.VersionFrom.CompareTo(installed) >= 0));
            return new FilesCatalog
            {
                FilesBag = filesBag,
                UpdateBatchesList = newer.Count == 0 ? new UpdateItemList[0] : new[] { newer.BuildUpdateBatch(installedVersion) }
            };
        }
    }
}
