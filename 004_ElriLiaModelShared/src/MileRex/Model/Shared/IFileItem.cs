namespace MileRex.Model.Shared
{
    /// <summary>
    /// A file of a files bag: its name, where it lies (locally or on the distribution server) and its size.
    /// </summary>
    public interface IFileItem
    {
        string FileName { get; }

        bool IsRemote { get; }

        string FullPath { get; }

        /// <summary>The file name without its folders.</summary>
        string ShortName { get; }

        /// <summary>Size in bytes.</summary>
        long Length { get; }
    }
}
