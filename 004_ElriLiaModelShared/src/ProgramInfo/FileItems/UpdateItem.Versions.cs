using BatchDTO;
using MileRex.Model.Shared.VersionsStuff;
using UpdateItemList = UpdateItemOrdering.UpdateItemList;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
    /// <summary>
    /// An update package: the versions its name gives and the batch it is applied in.
    /// </summary>
    public partial class UpdateItem
    {
        /// <summary>Weight of a command that copies files.</summary>
        public const int DefaultWeight = 1;

        /// <summary>Weight of a command that applies one package.</summary>
        public const int ApplyWeight = 1;

        public const int DefaultMinFilesCountInSubDir = 1;

        public static readonly RenewFileVersion StartAppVersion = new RenewFileVersion("0.0");

        public static readonly UpdateItem StartAppFileItem = new UpdateItem(new RenewFileNameInfo(string.Empty, StartAppVersion, StartAppVersion, 0));

        public UpdateItem(string fileName, bool isRemote, string fullPath) : base(fileName, isRemote, fullPath)
        {
            _renewFileNameInfoBase = RenewFileNameInfo.Parse(fileName);
        }

        private UpdateItem(RenewFileNameInfo info) : base(info.ShortenName, false)
        {
            _renewFileNameInfoBase = info;
        }

        public UpdateItemInfo UpdateItemInfo => new UpdateItemInfo(_renewFileNameInfoBase);

        public RenewFileVersion VersionFrom => _renewFileNameInfoBase.VersionFrom;

        public RenewFileVersion VersionTo => _renewFileNameInfoBase.VersionTo;

        /// <summary>The version whose files the package holds.</summary>
        public RenewFileVersion IncludesVersion => _renewFileNameInfoBase.VersionTo;

        /// <summary>How many packages were joined into this one.</summary>
        public int DepthLevel => _underlyingItems?.Length ?? 0;

        public int MinFilesCountInSubDir { get; set; } = DefaultMinFilesCountInSubDir;

        /// <summary>The batch this package is applied in; set when the batches are built.</summary>
        public BatchUpdateInfo Update { get; set; }

        /// <summary>
        /// The command that applies this package alone.
        /// </summary>
        internal UpdateItemList LastCommand
        {
            get
            {
                var command = new UpdateItemList { Title = FileName, VersionFrom = VersionFrom, VersionTo = VersionTo, ApplyWeight = Weight, Update = Update ?? new BatchUpdateInfo() };
                command.Add(this);
                return command;
            }
        }

        /// <summary>
        /// Tells the interaction of the current run which update file it is at.
        /// </summary>
        public void SendAutomationData() =>
            ElriLia.Model.Shared.Setup.Controller.Run.UIInteraction?.SendData(MileRex.Model.Shared.Agents.ActionReceiverNames.CurrentDownloadedFile, FileName);

        public override string ToString() => $"{FileName} ({VersionFrom}->{VersionTo})";
    }
}
