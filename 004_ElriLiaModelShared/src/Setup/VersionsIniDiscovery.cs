/*
 * Fetches the remote versions list into a timed temporary folder and parses it as a VersionsIni.
 * Discover fills VersionsIni, which stays null until Discover has run; Dispose clears the
 * temporary folder and drops the refresher.
 */
using System;
using MileRex.Core.Routine;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ini.AutoRenew;

namespace ElriLia.Model.Shared.Setup;

public class VersionsIniDiscovery : IDisposable
{
    private TempIOEntityTimedGrouped _logJournalTempDir;
    private FileRefresher? _fileRefresher;
    private readonly IAutoRenewIni _autoRenewIni;
    private MileRex.Model.Shared.Ini.VersionsIni _versionsIni;

    public VersionsIniDiscovery(IAutoRenewIni autoRenewIni, string tempDir)
    {
        _autoRenewIni = autoRenewIni;
        string tempDir2 = tempDir;
        Init(tempDir2);
    }

    public VersionsIniDiscovery(IAutoRenewIni autoRenewIni)
    {
        _autoRenewIni = autoRenewIni;
        // Without an explicit folder, files go under ___TEMP/___EX_UPDATE below the $Here$ root
        // that BufferedPath expands.
        string defaultTempDir = new BufferedPath("$Here$/___TEMP/___EX_UPDATE").ExpandedRoute;
        string tempDir2 = defaultTempDir;
        Init(tempDir2);
    }

    private void Init(string tempDir)
    {
        string tempDirCleared = tempDir;
        _logJournalTempDir = new TempIOEntityTimedGrouped(tempDirCleared);
    }

    public void Discover()
    {
        // Store is called before WriteFilePath is read as the refresher's target.
        _logJournalTempDir.Store();
        // Builds the refresher, downloads the versions list through it and reads it.
        _fileRefresher = new FileRefresher(g => g.GetListFileFullPath(), _logJournalTempDir.WriteFilePath, MileRex.Model.Shared.Ini.InstCfgIni.LogJournalRefreshTimeSpan, _autoRenewIni);
        _fileRefresher.AttemptRefresh();
        VersionsIni = new MileRex.Model.Shared.Ini.VersionsIni(_fileRefresher.TargetFullFileName);
        _fileRefresher.AttemptRefresh();
        VersionsIni = new MileRex.Model.Shared.Ini.VersionsIni(_fileRefresher.TargetFullFileName);
    }

    public MileRex.Model.Shared.Ini.VersionsIni VersionsIni
    {
        get
        {
            return _versionsIni;
        }
        private set
        {
            _versionsIni = value;
        }
    }

    public void Dispose()
    {
        // VersionsIni is not reset here, so it keeps the last parsed list after disposal.
        _logJournalTempDir.Clear();
        _fileRefresher = null;
    }
}
