using System.Collections.Generic;
using System.IO;
using System.Linq;
using BatchDTO;
using MileRex.Model.Shared.VersionsStuff;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems;

public partial class UpdateItemsList
{
    /// <summary>The update packages of the list.</summary>
    private List<UpdateItem> Files => this;

    public IEnumerable<UpdateItem> AllFiles => EnumerateAllFiles();

    /// <summary>The version the updates of the list lead to.</summary>
    public string ComputedRemoteUpdateMasterVersion => LastVersionToItem.VersionTo?.ToString();

    private static bool IsMinVersionFromCandidate(UpdateItem m) => m.VersionFrom is not null and not RenewFileVersion.NeedRenewFileVersion;

    private static bool IsLastVersionFromCandidate(UpdateItem m) => m.Weight != 0;

    private static bool IsLastVersionToCandidate(UpdateItem m) => m.Weight != 0;

    /// <summary>
    /// Records the batch the package is applied in: from its start version to the latest version its
    /// group includes, in the folder of its file.
    /// </summary>
    private void BuildSubBatch(UpdateItem updateItem, IEnumerable<RenewFileVersion> includesVersions)
    {
        updateItem.Update = new BatchUpdateInfo {
            VersionFrom = updateItem.VersionFrom?.ToString(),
            VersionTo = includesVersions.Where(static v => v is not null).DefaultIfEmpty(updateItem.VersionTo).Max()?.ToString(),
            WorkingPath = Path.GetDirectoryName(updateItem.FullPath ?? string.Empty) is { Length: > 0 } dir ? dir : SoftwareModel.DefaultTempFolderString
        };
    }
}
