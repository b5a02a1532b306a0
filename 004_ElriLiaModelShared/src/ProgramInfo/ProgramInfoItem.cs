using System;
using ElriLia.Model.Shared.ProgramInfo.FileItems;

namespace ElriLia.Model.Shared.ProgramInfo;

/// <summary>
/// One installed program as its install record (the Setup.ini of its folder) gives it.
/// </summary>
public class ProgramInfoItem
{
    public string ProgramId { get; set; }
    public string ProgramName { get; set; }
    public string Version { get; set; }
    public string ProgramPath { get; set; }
    public string IndexMask { get; set; }
    public ProgramMask ProgramMask { get; set; }
    public DateTime MaintenanceEndDate { get; set; }
    public DateTime LastDateEdition { get; set; }
    public UpdateItemsList UpdatesList { get; set; } = new UpdateItemsList();
}
