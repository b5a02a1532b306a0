/*
 * Tests the process-wide localizer against the texts of the MileRex.ViewModels assembly: lookups
 * by assembly, scope and key in English and Russian, the full-key indexer, the fallbacks for a
 * missing key or an unknown assembly, and a saved language choice coming back through a config
 * folder. Every test that switches the language switches back to English, because the other tests
 * read English texts from the same shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Ralvenor.Localization;
using Ralvenor.UI.Common;
using Xunit;

// The localizer and the tools library are process-wide: the library's language switch changes the
// texts other collections read, so collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Localization;

[Collection("Localizer")]
public class LocalizerTests
{
    private static readonly Localizer L = Localizer.Instance;

    public LocalizerTests()
    {
        // xUnit builds a new instance for each test, so this registration and the default assembly
        // are set again before every test.
        L.AddAssemblies(Assembly.Load("MileRex.ViewModels"));
        L.SetDefaultAssembly("MileRex.ViewModels");
    }

    [Fact]
    public void ScopedKeyIsFoundInEachLanguage()
    {
        L.SelectLang(LocalizationLanguage.English);
        Assert.Equal("Welcome to the setup of {0}", L.GetValue("MileRex.ViewModels", "Global", "WelcomeSetupText"));
        L.SelectLang(LocalizationLanguage.Russian);
        Assert.StartsWith("Вас приветствует", L.GetValue("MileRex.ViewModels", "Global", "WelcomeSetupText"));
        L.SelectLang(LocalizationLanguage.English);
    }

    [Fact]
    public void FullKeyIndexerFindsScopedTexts()
    {
        Assert.Equal("Help", L["MileRex.ViewModels:MainWindow.HelpLink"]);
        // A key with neither assembly nor scope still finds the Global text, through the default
        // assembly set in the constructor.
        Assert.Equal("Welcome to the setup of {0}", L["WelcomeSetupText"]);
        // A missing key comes back as scope.key with "{?}" appended, and without the assembly
        // prefix.
        Assert.Equal("MainWindow.NoSuchKey{?}", L["MileRex.ViewModels:MainWindow.NoSuchKey"]);
    }

    [Fact]
    public void EveryEnglishKeyHasARussianText()
    {
        var ass = Assembly.Load("MileRex.ViewModels");
        var english = JsonSerializer.Deserialize<Dictionary<string, string>>(ass.GetManifestResourceStream("MileRex.ViewModels.Resources.Localization.English.json")!)!;
        L.SelectLang(LocalizationLanguage.Russian);
        foreach (var key in english.Keys)
        {
            // English.json keys have the form Scope_Key. Splitting into at most two parts keeps
            // any later underscores inside the key part.
            var parts = key.Split('_', 2);
            // "{?}" is the marker the localizer appends to a key it could not find, so it shows
            // which English keys have no Russian text.
            Assert.DoesNotContain("{?}", L.GetValue("MileRex.ViewModels", parts[0], parts[1]));
        }
        L.SelectLang(LocalizationLanguage.English);
    }

    [Fact]
    public void SavedLanguageComesBackAtTheNextStart()
    {
        // The saved choice is kept under XDG_CONFIG_HOME. Pointing it at a fresh temp folder means
        // no earlier choice exists, and the finally block puts the old value back.
        var old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        var dir = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        try
        {
            // Without a saved choice the language stays as it is.
            L.SelectLang(LocalizationLanguage.Russian);
            LanguageSelectorHelper.RestoreSelectedLanguage();
            Assert.Equal(LocalizationLanguage.Russian, L.CurrentLang);
            LanguageSelectorHelper.SaveSelectedLanguage(LocalizationLanguage.Russian);
            L.SelectLang(LocalizationLanguage.English);
            LanguageSelectorHelper.RestoreSelectedLanguage();
            // English was selected just before the restore, so the Russian text here proves that
            // the saved choice replaced it.
            Assert.Equal("Справка", L.GetValue("MileRex.ViewModels", "MainWindow", "HelpLink"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            Directory.Delete(dir, true);
            // The default is restored so that later tests see English texts.
            L.SelectLang(LocalizationLanguage.English);
        }
    }

    [Fact]
    public void MissingKeyAndUnknownAssemblyGiveTheFallback()
    {
        Assert.Equal("StartViewModel.NoSuchKey{?}", L.GetValue("MileRex.ViewModels", "StartViewModel", "NoSuchKey"));
        // With an unknown assembly the result is assembly:scope.key with no "{?}", which differs
        // from the missing-key form above.
        Assert.Equal("Nope:Main.Save", L.GetValue("Nope", "Main", "Save"));
        Assert.False(L.TryAddAssembly("NoSuchAssembly"));
    }
}
