namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Provides information about a given language.
/// </summary>
public class LocalizationLanguageInfo
{
    /// <summary>
    /// Language ID.
    /// </summary>
    public LocalizationLanguage Id { get; set; }

    /// <summary>
    /// Readable language name. E.g. Deutsch instead of DE
    /// </summary>
    public string Name { get; set; } = default!;

    /// <summary>
    /// Shows both the readable name and the enum id, so two entries with the same name can still be
    /// told apart.
    /// </summary>
    public override string ToString()
    {
        return $"LanguageName ---- {Name} {Id}";
    }
}
