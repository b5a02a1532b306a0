/*
 * Wraps one support request attachment in a file list and writes FullName and ShortName straight
 * through to it. Two wrappers are equal when their full paths match ignoring case, which the
 * owning list uses to skip duplicates. RemoveCommand passes this wrapper back to the owner's
 * removal callback.
 */
using Ralvenor.UI.Common.Commands;
using System;
using System.Windows.Input;
using ElriLia.Model.SupportRequest;

namespace MileRex.ViewModels.ModelViewModels
{
    public class FileViewModel
    {
        readonly Action<FileViewModel> _removeFromListAction;
        SupportRequestAttachment _attachment;

        public FileViewModel(SupportRequestAttachment attachment, Action<FileViewModel> removeFromListAction)
        {
            _attachment = attachment;
            _removeFromListAction = removeFromListAction;
        }

        public SupportRequestAttachment Attachment => _attachment;

        public string FullName
        {
            get => _attachment.FullName;
            set => _attachment.FullName = value;
        }
        
        public string ShortName
        {
            get => _attachment.Name;
            set => _attachment.Name = value;
        }

        /// <summary>
        /// Hashing ignores case as Equals does, so two paths differing only in case hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(FullName ?? string.Empty);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FileViewModel;
            // Two null paths also compare equal, which matches the hash mapping null to an empty
            // string; "C:\Docs\a.txt" equals "c:\docs\A.TXT".
            return other != null && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase);
        }

        public ICommand RemoveCommand => new RelayCommand(m => RemoveFile());

        void RemoveFile()
        {
            _removeFromListAction.Invoke(this);
        }
    }
}
