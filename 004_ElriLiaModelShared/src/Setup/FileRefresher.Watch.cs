using System;
using System.IO;

namespace ElriLia.Model.Shared.Setup;

/// <summary>
/// Watches a local file: NeedRefresh tells whether it was written since it was last asked.
/// </summary>
public partial class FileRefresher
{
    private DateTime _lastWriteTime;

    public FileRefresher(string watchedFullFileName) : this(null, watchedFullFileName, TimeSpan.Zero, null)
    {
    }

    /// <summary>True on the first call and whenever the file was written, created or removed since the last one.</summary>
    public bool NeedRefresh()
    {
        var writeTime = File.GetLastWriteTimeUtc(_targetFullFileName);
        if (writeTime == _lastWriteTime)
            return false;
        _lastWriteTime = writeTime;
        return true;
    }
}
