using MileRex.Model.Shared.PackedIniFile.Classes;

namespace ElriLia.Model.Shared.ProgramInfo;

/// <summary>
/// One product as ProgramInfoLoader builds it: what the local ini tells, then its entry of the
/// product catalogue.
/// </summary>
public partial class ProgramInfoLight
{
    public string ProductId { get; set; }
    public string RalvenorProductId { get; set; }
    public string FullName { get; set; }
    public string FullPath { get; set; }
    public string LocalFullPath { get; set; }
    public long InstalledExtraDiskSpaceRequired { get; set; }
    public bool IsABetaVersion { get; set; }
    public bool IsLocallyInstalled { get; set; }
    public ProductsIniItem PackedProductIni { get; set; }

    /// <summary>Takes the product's name from its entry when the entry names it.</summary>
    public void gp()
    {
        if (!string.IsNullOrEmpty(PackedProductIni?.Line_Name))
            FullName = PackedProductIni.Line_Name;
    }
}

/// <summary>
/// New product records: the id (upper case when asked, as the product lists write it) is also the
/// product's name until a list names it.
/// </summary>
public static class ProgramInfoFactory
{
    public static T GetInfo<T>(string productId, bool upperCaseId) where T : ProgramInfoLight, new()
    {
        var id = upperCaseId ? productId.ToUpperInvariant() : productId;
        return new T { ProductId = id, RalvenorProductId = id, FullName = id };
    }
}

public static class PIConst
{
    public const string GettingProgramsFromServer = "ElriLia.Model.Shared:ProgramInfoLoader.GettingProgramsFromServer";
}
