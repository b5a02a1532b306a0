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
}
