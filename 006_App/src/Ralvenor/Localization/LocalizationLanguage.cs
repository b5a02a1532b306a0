namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Languages of the text tables; the member names are the suffixes of the table resources.
/// </summary>
public enum LocalizationLanguage
{
    English = 0,
    Russian = 1,
}
