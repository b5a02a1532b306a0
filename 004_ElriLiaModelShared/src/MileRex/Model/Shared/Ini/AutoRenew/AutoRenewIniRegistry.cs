using System.IO;
using IniParser.Model;

namespace MileRex.Model.Shared.Ini.AutoRenew;

/// <summary>
/// The auto-renew settings a program keeps in AutoRenew.ini in its own folder: where updates come
/// from (the Internet or a local folder) and the local folder.
/// </summary>
public class AutoRenewIniRegistry : IAutoRenewIni
{
    public const string DefaultFileName = "AutoRenew.ini";
    public const string SourceInternet = "Internet";
    public const string SourceLocal = "Local";
    private const string Section = "AutoRenew";
    private IniData _data;

    public AutoRenewIniRegistry(string programDirectory)
    {
        FilePath = Path.Combine(programDirectory ?? string.Empty, DefaultFileName);
        _data = IniFile.Read(FilePath);
    }

    public string FilePath { get; }

    public string DownloadSource
    {
        get => _data[Section]["Source"] is { Length: > 0 } source ? source : SourceInternet;
        set => _data[Section]["Source"] = value;
    }

    /// <summary>
    /// The FTP distribution: Server (ftp://host:port/folder, the vendor's updates site when not set),
    /// Login and Password.
    /// </summary>
    Ftp.FtpDistribSource IAutoRenewIni.DownloadSource =>
        new Ftp.FtpDistribSource(_data[Section]["Server"] is { Length: > 0 } server ? server : CommonInfo.UpdatesFtp, _data[Section]["Login"], _data[Section]["Password"]);

    SoftDistributive IAutoRenewIni.SoftDistributive => new SoftDistributive(
        () => DownloadSource == SourceLocal ? Enums.RenewModeEnum.Local : Enums.RenewModeEnum.Internet,
        mode => DownloadSource = mode == Enums.RenewModeEnum.Local ? SourceLocal : SourceInternet);

    string IAutoRenewIni.ProgramName => new SetupIni(null, Path.GetDirectoryName(FilePath)).RenewMask;

    string IAutoRenewIni.ProgramPath24 => Path.GetDirectoryName(FilePath);

    bool IAutoRenewIni.UseRenewService => _data[Section]["UseRenewService"] == "1";

    bool IAutoRenewIni.RenewNext => _data[Section]["RenewNext"] == "1";

    string IAutoRenewIni.OriginUpdatesFileName => _data[Section]["UpdatesFile"] is { Length: > 0 } file ? file.ToLowerInvariant() : ProgramInformation.NewUpdatesFileName;

    string IAutoRenewIni.RootLocation => _data[Section]["RootLocation"] is { Length: > 0 } root ? root : Path.GetDirectoryName(Path.GetFullPath(FilePath));

    void IAutoRenewIni.RewriteNextIni(string updatesFileName)
    {
        _data[Section]["UpdatesFile"] = updatesFileName;
        _data[Section]["RenewNext"] = "1";
        Write(false);
    }

    void IAutoRenewIni.ReLoad() => _data = IniFile.Read(FilePath);

    /// <summary>PackedProductsIni: a local packed product catalogue.</summary>
    string IAutoRenewIni.PackedProductsIni => _data.Sections.GetSectionData(Section)?.Keys["PackedProductsIni"];

    Ftp.FtpDistribNavigator IAutoRenewIni.NetWorker => _netWorker ??= new Ftp.FtpDistribNavigator(this);

    private Ftp.FtpDistribNavigator _netWorker;

    public string CurrentProgramVersionName
    {
        get => _data[Section]["CurrentVersion"];
        set => _data[Section]["CurrentVersion"] = value;
    }

    public string LocalRootDir
    {
        get => _data[Section]["LocalRootDir"];
        set => _data[Section]["LocalRootDir"] = value;
    }

    /// <summary>Days from the last update after which an auto renewal checks the program again; 0 checks every time.</summary>
    public double DaysAfterUpdateCheck =>
        double.TryParse(_data[Section]["DaysAfterUpdateCheck"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var days) ? days : 0;

    public bool Exists() => File.Exists(FilePath);

    /// <summary>
    /// Saves the settings; with keepBackup the previous file stays beside it as .bak.
    /// </summary>
    public void Write(bool keepBackup) => IniFile.Write(FilePath, _data, keepBackup);

    public IAutoRenewIni Clone()
    {
        var clone = (AutoRenewIniRegistry)MemberwiseClone();
        clone._data = (IniData)_data.Clone();
        return clone;
    }

    public override bool Equals(object obj) => obj is AutoRenewIniRegistry other && other._data.ToString() == _data.ToString();

    public override int GetHashCode() => _data.ToString().GetHashCode();
}
