using System;
using System.IO;
using System.Linq;
using Ralvenor.Localization;

namespace Ralvenor.UI.Common;

#nullable enable

/// <summary>
/// Keeps the language the user picks in an ini file in the user's settings folder, so the next
/// start shows the same language.
/// </summary>
public static class LanguageSelectorHelper
{
    private const string LanguageKey = "Selected=";

    private static string IniPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvenor", "language.ini");

    /// <summary>
    /// Writes the language name, e.g. "Selected=Russian", under the [Language] section.
    /// </summary>
    public static void SaveSelectedLanguage(LocalizationLanguage language)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(IniPath)!);
        File.WriteAllLines(IniPath, new[] { "[Language]", LanguageKey + language });
    }

    /// <summary>
    /// Selects the saved language. A start calls it after AddAssemblies and SetDefaultAssembly,
    /// because registering assemblies selects the first listed language. Without a saved choice
    /// the language stays as it is.
    /// </summary>
    public static void RestoreSelectedLanguage()
    {
        if (!File.Exists(IniPath))
            return;

        string? saved = File.ReadLines(IniPath).FirstOrDefault(l => l.StartsWith(LanguageKey))?[LanguageKey.Length..];
        if (Enum.TryParse<LocalizationLanguage>(saved, out var language))
            Localizer.Instance.SelectLang(language);
    }
}
