using System.Collections.Generic;
using MileRex.Model.Shared.Localization;

namespace MileRex.Model.Shared.MessageBox
{
    /// <summary>
    /// The message that confirms the end of a renewal: the files it had to remove and could not.
    /// </summary>
    public class MessageBoxConfirm
    {
        public MessageBoxConfirm(string caption) => Caption = caption;

        public string Caption { get; }

        public List<string> DeletedStillPresentFileNames { get; set; }

        public string Message => Msg.RenewFilesNotDeleted(string.Join(", ", DeletedStillPresentFileNames ?? new List<string>()));
    }
}
