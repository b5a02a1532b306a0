/*
 * Extends a file item with renew-file info and an optional array of underlying items.
 */
using MileRex.Model.Shared.VersionsStuff;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
    public partial class UpdateItem : FileItem
    {
        readonly RenewFileNameInfo _renewFileNameInfoBase;
        UpdateItem[] _underlyingItems;


        public RenewFileNameInfo RenewFileNameInfo => _renewFileNameInfoBase;
        public UpdateItem[] UnderlyingItems
        {
            get
            {
                return _underlyingItems;
            }
            set
            {
                _underlyingItems = value;
            }
        }

        /// <summary>
        /// With the array set, its length wins (three items give 3, an empty array 0); otherwise
        /// the renew info's weight is used.
        /// </summary>
        public int Weight => _underlyingItems?.Length ?? _renewFileNameInfoBase.Weight;

    }
}
