using System;
using System.Collections.Generic;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using MileRex.Model.Shared.Ini;

namespace ElriLia.Model.Shared.ProgramInfo;

/// <summary>
/// What the tools library tells its host about an installed program. The library fills it under
/// one set of names (Name, CurVersion, ProgramPath, ProgrammMask, UpdatesList) and the product panel
/// reads it under another; both name the same values.
/// </summary>
public class ProgramInfoFull
{
    public ProgramInfoFull(string programPath)
    {
        ProgramPath = programPath;
    }

    /// <summary>The id in the program folder's Setup.ini unless set.</summary>
    public string ProgramId { get => _programId ??= new SetupIni(null, ProgramPath).ProgramId; set => _programId = value; }
    public string Name { get; set; }
    public string CurVersion { get; set; }
    public string ProgramPath { get; set; }
    public string ProgrammMask { get; set; }
    /// <summary>The program's folder unless set.</summary>
    public string DefaultInstallPath { get => _defaultInstallPath ?? ProgramPath; set => _defaultInstallPath = value; }
    public DateTime MaintenanceEndDate { get; set; }
    public DateTime LastDateEdition { get; set; }
    public DateTime PersonalCertificateEndDate { get; set; }
    public DateTime PersonalCertificateStartDate { get; set; }
    public UpdateItemsList UpdatesList { get; set; } = new UpdateItemsList();

    public string ProgramNameRu { get => Name; set => Name = value; }
    public string InstalledVersion { get => CurVersion; set => CurVersion = value; }
    public string InstalledPath { get => ProgramPath; set => ProgramPath = value; }
    public string ProgramMask { get => ProgrammMask; set => ProgrammMask = value; }

    /// <summary>The version the last update in the list leads to; the installed one without updates.</summary>
    public string LatestAvailableVersion
    {
        get => _latestAvailableVersion ?? (UpdatesList == null || UpdatesList.Count == 0 ? CurVersion : UpdatesList.LastVersionToItem.VersionTo.ToString());
        set => _latestAvailableVersion = value;
    }

    public IEnumerable<UpdateItem> AvailableUpdates => UpdatesList ?? new UpdateItemsList();

    public bool IsProgramInstalled => !string.IsNullOrEmpty(CurVersion);

    private string _latestAvailableVersion;
    private string _programId;
    private string _defaultInstallPath;
}
