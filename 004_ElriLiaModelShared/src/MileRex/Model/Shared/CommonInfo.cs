using Ralvenor.Localization;

namespace MileRex.Model.Shared;

/// <summary>
/// The vendor's names as the texts show them, in the current language.
/// </summary>
public static class CommonInfo
{
    private static bool IsRussian => Localizer.Instance.CurrentLang == LocalizationLanguage.Russian;

    public static string CompanyNameByLang => IsRussian ? "ООО «Ралвенор»" : "Ralvenor Ltd.";

    public static string CompanyNameShortByLang => IsRussian ? "Ралвенор" : "Ralvenor";

    /// <summary>
    /// Assembly names used in pack URIs of resources.
    /// </summary>
    public static class VendorAssemblyNames
    {
        public const string Ralvenor_UI_Wpf = "Priledor.UI.Wpf";
    }

    /// <summary>
    /// The vendor's web site, opened from the about box.
    /// </summary>
    public static string DefaultSite => "https://www.vendor.example";

    /// <summary>
    /// The vendor's updates FTP site, opened from the about box.
    /// </summary>
    public static string UpdatesFtp => "ftp://ftp.vendor.example";
}
