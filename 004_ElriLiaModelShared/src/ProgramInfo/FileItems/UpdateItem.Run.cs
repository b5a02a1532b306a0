namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
    public partial class UpdateItem
    {
        /// <summary>The installer, relative to the program folder, that applies the update.</summary>
        public string Property { get; set; }

        /// <summary>The update's id handed to the installer.</summary>
        public string Guid { get; set; }
    }
}
