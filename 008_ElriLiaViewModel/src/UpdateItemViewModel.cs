/*
 * Exposes an UpdateItem for data binding. The file name, remote flag and full path write straight
 * through to the wrapped item and raise change notifications. The version values and masks are
 * read-only views into the item's RenewFileNameInfo and raise no notifications.
 */
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using Ralvenor.UI.Common.ViewModels;

namespace ElriLia.ViewModel {
    public class UpdateItemViewModel : ViewModelExt {
        private UpdateItem _updateItem;

        public UpdateItemViewModel(UpdateItem updateItem) {
            _updateItem = updateItem;
        }

        /// <summary>
        /// The same instance that was passed in, so edits made through the setters are visible to
        /// anyone holding it.
        /// </summary>
        public UpdateItem UpdateItem => _updateItem;

        public string FileName {
            get { return _updateItem.FileName; }
            set {
                _updateItem.FileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        public bool IsRemote {
            get { return _updateItem.IsRemote; }
            set {
                _updateItem.IsRemote = value;
                RaisePropertyChanged(nameof(IsRemote));
            }
        }

        public string FullPath {
            get { return _updateItem.FullPath; }
            set {
                _updateItem.FullPath = value;
                RaisePropertyChanged(nameof(FullPath));
            }
        }

        public string VersionFrom {
            // Reads through RenewFileNameInfo and VersionFrom on every access, so it reflects the
            // item's current state.
            get { return _updateItem.RenewFileNameInfo.VersionFrom.Version; }
        }

        public string VersionFromMask {
            get { return _updateItem.RenewFileNameInfo.VersionFrom.Mask; }
        }

        public string VersionTo {
            get { return _updateItem.RenewFileNameInfo.VersionTo.Version; }
        }

        public string VersionToMask {
            get { return _updateItem.RenewFileNameInfo.VersionTo.Mask; }
        }
    }
}
