/*
 * Derives the remote and local directory names that an auto-renew run works with, from a program
 * id, a last version, a renew ini list and an OS route mode. The constructor and the
 * ProgramLastVersion setter both run InitDirectories. It picks the remote program and scripts
 * directories by renew mode and OS route, then builds the versioned and unversioned save paths
 * from SaveRenewFilesDirectory. RenewMode is kept both here and in the auto-renew ini, and a
 * change through the property reaches the ini as well.
 */
using System.IO;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;

namespace ElriLia.Model.Shared.Setup;

public partial class DirectoryMap
{
    private readonly IAutoRenewIni _autoRenewIni;
    private RenewModeEnum _renewMode;
    private string _programSubDirectory;
    private readonly RenewIniList _renewIniList;
    private OSRouteMode _osRouteMode;
    private string _wwwProgramSubDirectory;
    private string _scriptsDirectory;
    private string _saveRenewFilesDirectory;
    private string _saveRenewFilesDirectoryStruct1;
    private string _saveRenewFilesDirectoryOld;
    private string _saveDistrFilesDirectory;
    private readonly string _baseDistribDirectory;
    private string _programLastVersion;
    private string _programId;

    /// <summary>
    /// RenewMode is set through its property, so the ini's own value is written back to it.
    /// InitDirectories runs before saveDistrPath is stored, so none of the paths it derives is
    /// built from that argument.
    /// </summary>
    public DirectoryMap(string programId, IAutoRenewIni autoRenewIni, string programLastVersion, RenewIniList renewIniList, OSRouteMode osRouteMode, string saveDistrPath = "")
    {
        _programId = programId;
        _autoRenewIni = autoRenewIni;
        RenewMode = _autoRenewIni.SoftDistributive.RenewMode;
        _programLastVersion = programLastVersion;
        _renewIniList = renewIniList;
        _osRouteMode = osRouteMode;
        InitDirectories();
        _baseDistribDirectory = saveDistrPath;
    }

    public RenewModeEnum RenewMode
    {
        get
        {
            return _renewMode;
        }
        set
        {
            _renewMode = value;
            _autoRenewIni.SoftDistributive.RenewMode = _renewMode;
        }
    }
    public string ProgramSubDirectory { get; private set; }
    public string ScriptsDirectory { get; private set; }
    public string SaveRenewFilesDirectory { get; private set; }
    public string SaveDistrFilesDirectory { get; private set; }
    public string ProgramId
    {
        get
        {
            return _programId;
        }
    }
    /// <summary>
    /// Changing the version rebuilds every derived path. SaveRenewFilesDirectoryStruct1 moves, for
    /// example, from a 2.1 folder to a 2.2 folder, while SaveRenewFilesDirectoryOld, which has no
    /// version level, stays the same.
    /// </summary>
    public string ProgramLastVersion
    {
        get
        {
            return _programLastVersion;
        }
        set
        {
            _programLastVersion = value;
            InitDirectories();
        }
    }

    /// <summary>
    /// Both save paths reuse whatever SaveRenewFilesDirectory holds at this moment.
    /// SaveDistrFilesDirectory joins ProgramId and ConstantPath directly, with no separator
    /// inserted between them.
    /// </summary>
    private void InitDirectories()
    {
        var (osRouteFilter, renewModeFilter) = GetPathFiltersInit();
        ProgramSubDirectory = _renewIniList.GetSuitableRemote(IniNameAndPathFilter.ProgrammSubDirectoryPathKey, renewModeFilter, osRouteFilter);
        ScriptsDirectory = _renewIniList.GetSuitableRemote(IniNameAndPathFilter.ScriptsDirectoryPathKey, renewModeFilter, osRouteFilter);
        SetStruct1();
        SetRenewFilesDirectoryOld();
        SaveDistrFilesDirectory = ProgramId + ConstantPath;
    }

    public string SaveRenewFilesDirectoryStruct1
    {
        get { return _saveRenewFilesDirectoryStruct1; }
        private set { _saveRenewFilesDirectoryStruct1 = value; }
    }

    private void SetStruct1()
    {
        // With SaveRenewFilesDirectory "R/", version "2.1" and id "RALVENOR", the result is
        // "R/2.1/RALVENOR" followed by ConstantPath.
        string suffix = ProgramLastVersion + Path.DirectorySeparatorChar + ProgramId + ConstantPath;
        SaveRenewFilesDirectoryStruct1 = SaveRenewFilesDirectory + suffix;
    }

    public string SaveRenewFilesDirectoryOld
    {
        get { return _saveRenewFilesDirectoryOld; }
        private set { _saveRenewFilesDirectoryOld = value; }
    }

    private void SetRenewFilesDirectoryOld()
    {
        // Same layout as Struct1 but without the version level, for example "R\RALVENOR" followed by
        // ConstantPath.
        string suffix = ProgramId + ConstantPath;
        SaveRenewFilesDirectoryOld = SaveRenewFilesDirectory + suffix;
    }
}
