/*
 * Gathers a snapshot of the machine, session, operating system and product registration state into
 * one object and turns it into an Ei1Request whose body is that object's JSON. The public
 * constructor does all the collecting: identifiers come from the caller, network addresses from
 * Net, the computer code and info from a freshly read RegistrationReader, and display data from
 * the window manager. Registry, session and update-folder checks run only on Windows, so on other
 * systems those properties keep their defaults.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using MileRex.Model;
using MileRex.Model.Shared;
using ElriLia.Model;
using ElriLia.Model.Data;
using ElriLia.Model.Shared;
using Microsoft.Win32;
using System2;

namespace Licensing;

internal class ProductRegistrationInfo
{
    private const string error = "error";

    public string DateTime { get; set; }
    public string HostApplication { get; set; }
    public string Source { get; set; }
    /// <summary>
    /// Serialized as "FenmeBexVersion" whatever the C# name is.
    /// </summary>
    [JsonPropertyName( "FenmeBexVersion" )]
    public string ElriLiaVersion { get; set; }
    public string VendorId { get; set; }
    public string LocalIpAddress { get; set; }
    public string MACAddress { get; set; }
    public string OS { get; set; }
    public bool x64 { get; set; }
    public string OSName { get; set; }
    public string SessionId { get; set; }
    public bool IsTerminalSession { get; set; }
    public string ComputerCode { get; set; }
    public string CompInfo { get; set; }
    public string RegType { get; set; }
    public string RegMask { get; set; }
    public string RegHash { get; set; }
    public string ProductId { get; set; }
    public string ProductVersion { get; set; }
    public bool IsWindowsAdmin { get; set; }
    public bool IsNetCore32 { get; set; }
    public bool IsNetCore64 { get; set; }
    public int HKCUwriteperm { get; set; }
    public string CertExpDate { get; set; }
    public bool IsRenewStarted { get; set; }
    public string RenewSvcVersion { get; set; }
    public bool UserInteractive { get; set; }
    public bool SOPOService { get; set; }
    public int CurDirType { get; set; }
    public string UserLogin { get; set; }
    public string ComputerName { get; set; }
    public bool IsWindows { get; set; }
    public bool IsLinux { get; set; }
    public bool IsRunningUnderWine { get; set; }
    public bool IsVirtual { get; set; }
    public string LogonType { get; set; }
    public string Audit { get; set; }
    public string Resolution { get; set; }
    public string PixelDensity { get; set; }

    /// <summary>
    /// For the serializer, which cannot describe the out parameter of the other constructor.
    /// </summary>
    [JsonConstructor]
    private ProductRegistrationInfo() { }

    public ProductRegistrationInfo( string source,
                                    string vendorId,
                                    string productId,
                                    string productVersion,
                                    IWindowManager windowManager,
                                    out ElriLia.Model.Shared.ProgramStatistic.RunInfoList runInfos )
    {
        // The out list is created empty and nothing in this constructor adds to it, so callers get
        // an empty RunInfoList.
        runInfos = new ElriLia.Model.Shared.ProgramStatistic.RunInfoList();

        Source = source;
        ElriLiaVersion = ProgramVersion.ElriLiaVersion;
        CurDirType = 2; //Не используется

        ProductId = productId;
        ProductVersion = productVersion;
        VendorId = vendorId;
        LocalIpAddress = Net.GetLocalIP();
        MACAddress = Net.GetMACAddress();

        var registrations = new RegistrationReader();
        // Each register element overwrites ComputerCode and ComputerInfo, so the values copied
        // below come from the last register in the file. They stay empty strings when the file is
        // missing or unreadable.
        registrations.Read( true );
        ComputerCode = registrations.ComputerCode;
        CompInfo = registrations.ComputerInfo;


        if (_SystemExtension.IsWindows())
        {
            IsWindowsAdmin = _WindowsIdentityExtension.IsAdmin();
            // The 64-bit values are set first and replaced only on a 32-bit OS; RegHash later
            // depends on this pair.
            RegType = "1"; // rt_ReestrX64;
            RegMask = @"Windows (x64)";

            if ( !Environment.Is64BitOperatingSystem )
            {
                RegType = "0"; // rt_Reestr;
                RegMask = "Windows (x32)";
            }

            ///<summary>
            /// Проверка на терминальную сессию
            ///</summary>
            SessionId = Environment.GetEnvironmentVariable( "SESSIONNAME" );
            // The match ignores case: SESSIONNAME "RDP-Tcp#2" gives true, "Console" gives false,
            // and an unset variable gives null and false.
            IsTerminalSession = SessionId != null && SessionId.ToLower().Contains( "rdp" );

            #region Сертификат обновления и были ли ранее установки
            string RS1 = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + vendorId + @"\PRILEDOR_RS";
            // Registry.GetValue returns null when the key is absent and string.Empty when the key
            // exists without this value, so CertExpDate may be either.
            CertExpDate = (string?)Registry.GetValue( RS1, "TODO", string.Empty );
            ///<summary>
            /// Проверяем подключен ли сервис, действует ли сертификат на сервисе
            ///</summary>
            string curArch = "x32";
            if ( Environment.Is64BitOperatingSystem )
            {
                curArch = "x64";
            }
            var dirRoot = Storages.GetMainRootDir( ProductId );
            bool exist = System.IO.Directory.Exists( dirRoot );
            // IsRenewStarted is only ever raised here. A missing root folder, a missing
            // CurVer.xml, or a missing ini file for the current architecture each set it, and
            // nothing clears it.
            if ( exist != true )
            {
                IsRenewStarted = true;
            }
            // The path is built by plain concatenation, so CurVer.xml is looked for inside dirRoot
            // only when that path ends with a separator.
            string curVerPath = dirRoot + "CurVer.xml";
            exist = System.IO.File.Exists( curVerPath );
            if ( exist != true )
            {
                IsRenewStarted = true;
            }
            else
            {
                WorkWithXML.ReadXmlFile( out string header,
                                         out System.Data.DataSet ds,
                                         curVerPath );
                System.Data.DataTable table = ds.Tables["item"];
                if ( table != null )
                {
                    // Only the first row whose arch equals the OS architecture (not the process's)
                    // is checked. No matching row leaves IsRenewStarted unchanged.
                    var rows = table.Select("arch='" + curArch + "'");
                    if ( rows.Length != 0 )
                    {
                        var row = rows[0];
                        // A missing or DBNull fpath_ini yields null here, and Path.Combine then
                        // throws out of the constructor.
                        var iniFile = row["fpath_ini"] as string;
                        var clientPath = System.IO.Path.Combine( dirRoot,
                                                                 iniFile );
                        if ( System.IO.File.Exists( clientPath ) != true )
                        {
                            IsRenewStarted = true;
                        }
                    }
                }
            }
            #endregion

            RegHash = WorkWithRegistry.GetRegistrationString(RegType, RegMask);
            UserInteractive = Environment.UserInteractive;
        }

        OS = windowManager.GetOsName();
        UserLogin = SystemExtension.GetUser();
        x64 = Environment.Is64BitOperatingSystem;
        OSName = windowManager.GetOsName();
        ComputerName = Environment.MachineName;

        IsWindows = _SystemExtension.IsWindows();
        IsLinux = _SystemExtension.IsLinux();
        IsVirtual = Environment.OSVersion.ToString().Contains( "Virtual" );

        Resolution = windowManager.GetCurrentResolution();
        PixelDensity = windowManager.GetPixelDensity();
        // This is the process bitness, unlike x64 above, which reports the OS. A 32-bit process on
        // 64-bit Windows sets x64 true and IsNetCore64 false.
        IsNetCore64 = Environment.Is64BitProcess;
    }

    public Ei1Request ToEi1Request()
    {
        // Default serializer options write every public property under its own name apart from the
        // renamed version; the private const is not written. The output is a JSON object starting
        // with '{', so IsEmpty on the result is false.
        Ei1Request result = new Ei1Request
        {
            RequestBody = JsonSerializer.Serialize( this )
        };

        return result;
    }
}
