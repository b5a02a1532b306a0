namespace Ralvenor.Localization;

#nullable enable

public static class LocalizationLanguageExtension
{
    /// <summary>
    /// Returns the numeric id of the language.
    /// </summary>
    public static int ToLanguageId(this LocalizationLanguage language) => (int)language;

    /// <summary>
    /// Return id as string.
    /// </summary>
    public static string ToLanguageIdStr(this LocalizationLanguage language) => language.ToLanguageId().ToString();

    /// <summary>
    /// int.Parse throws on empty or non-numeric text and uses the current culture.
    /// </summary>
    public static LocalizationLanguage FromLanguageIdStr(string languageId) => FromLanguageId((int.Parse(languageId)));

    /// <summary>
    /// The cast does not check that the number is a defined member, so unknown ids pass through
    /// unchanged.
    /// </summary>
    public static LocalizationLanguage FromLanguageId(int languageId) => (LocalizationLanguage)languageId;
}
