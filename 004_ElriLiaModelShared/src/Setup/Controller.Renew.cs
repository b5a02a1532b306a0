using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MileRex;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Requests;

namespace ElriLia.Model.Shared.Setup
{
    /// <summary>
    /// The steps of an auto renewal of the run's program.
    /// </summary>
    public static partial class Controller
    {
        /// <summary>
        /// Lets the renewal replace the program's files: read-only ones become writable.
        /// </summary>
        public static Task ApplyOsSettings(RenewOsSettings settings) => Task.Run(() =>
        {
            foreach (var file in Directory.EnumerateFiles(settings.ProgramPath, "*", SearchOption.AllDirectories)
                         .Where(m => File.GetAttributes(m).HasFlag(FileAttributes.ReadOnly)))
                File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
        });

        /// <summary>
        /// Holds the lock file of the renewal until it finishes (a second renewal of the program
        /// fails to open it) and shows the status, the operation when none is given.
        /// </summary>
        public static Task NotifyStarted(string renewOperation, UIInteractionClass uiInteraction, string transferFilesPath, string status) => Task.Run(() =>
        {
            Run.RenewLock = new FileStream(transferFilesPath, FileMode.Create, FileAccess.Write, FileShare.None);
            uiInteraction.SendData(ActionReceiverNames.NameOfActualAction, status ?? renewOperation);
        });

        /// <summary>
        /// Downloads the update packages of the request and applies them in order, as an update
        /// file is applied; the applied packages are then removed. It stops at a package that does not apply.
        /// </summary>
        public static Task ApplyRenewal(RequestRenew request, UIInteractionClass uiInteraction) => Task.Run(() =>
        {
            var bag = FilesCatalog.Catalog.FilesBag;
            bag.DownloadRemoteFiles(uiInteraction, bag.RemoteFiles.Where(m => request.RenewFiles.Any(f => f.RemotePath == m.FullPath)).ToList());
            var progress = new Progress(uiInteraction);
            foreach (var command in request.RenewCommands)
            {
                progress.ChangeDescription(command.ToString());
                if (!Installer.ApplyPackage(Path.Combine(bag.TargetSaveDirectory, command.FileName), Run.InstallDirectory, progress))
                    return;
            }
            foreach (var command in request.RenewCommands)
            {
                try
                {
                    File.Delete(Path.Combine(bag.TargetSaveDirectory, command.FileName));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    request.DeleteAfterRenewFileNames.Add(command.FileName);
                }
            }
        });

        /// <summary>
        /// Releases the renewal's lock file and tells of the package files left behind.
        /// </summary>
        public static Task NotifyFinished(UIInteractionClass uiInteraction, MessageBoxConfirm messageBoxConfirm) => Task.Run(() =>
        {
            var renewLock = Run.RenewLock;
            Run.RenewLock = null;
            renewLock?.Dispose();
            if (renewLock != null)
                File.Delete(renewLock.Name);
            if (messageBoxConfirm.DeletedStillPresentFileNames?.Any() == true)
                uiInteraction.ResultMessagesHandler.HandleMessage(messageBoxConfirm.Message, ResultMessageType.Warning);
        });

        /// <summary>
        /// Downloads the update packages of the catalog the interaction carries.
        /// </summary>
        public static Task<bool> ApplyDownload(UIInteractionClass uiInteraction) => Task.Run(() =>
        {
            var catalog = (FilesCatalog)uiInteraction.RequestItems;
            catalog.FilesBag.DownloadRemoteFiles(uiInteraction, catalog.UpdateBatchesList.SelectMany(m => m.Packages).ToList());
            return true;
        });
    }
}
