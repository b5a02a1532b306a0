using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Singleton holding one text table merged from every registered assembly for the current language;
/// screens bind to it and refresh on PropertyChanged.
/// </summary>
public sealed class Localizer : ILocalizer, INotifyPropertyChanged
{
    #region Consts

    /// <summary>
    /// The Global Scope. May be used from any view-model to access global texts.
    /// </summary>
    public const string GlobalScope = "Global";

    public const string MessagesScope = "Messages";

    public const string ErrorsScope = "Errors";

    #endregion

    /// <summary>
    /// Available languages
    /// </summary>
    private IEnumerable<LocalizationLanguageInfo> _languages = Enumerable.Empty<LocalizationLanguageInfo>();
    
    /// <summary>
    /// A global singleton instance.
    /// </summary>
    private static readonly Localizer _instance;

    /// <summary>
    /// Caches the language data.
    /// </summary>
    private readonly Dictionary<LocalizationLanguage, Dictionary<LocalizerItemKey, string>> _langDataCache = new();

    /// <summary>
    /// Knows the language of the current language data.
    /// </summary>
    private Dictionary<LocalizerItemKey, string> _currentLangData = new();

    /// <summary>
    /// Currently selected language.
    /// </summary>
    public LocalizationLanguage? CurrentLang { get; private set; }

    /// <summary>
    /// Known assemblies that contain localization files.
    /// </summary>
    private List<Assembly> _localizedAssemblies = new();
    /// <summary>
    /// Maps an assembly name to a manifest resource name. It is tried when the standard resource is
    /// missing, for both the text tables and the language list.
    /// </summary>
    private Dictionary<string, string>? _overrides;
    /// <summary>
    /// Stays unset until SetDefaultAssembly is called; used for a null assembly name and by the
    /// string indexer.
    /// </summary>
    private string _defaultAssemblyName;

    /// <summary>
    /// When <c>true</c> no language data is present. Localizing should be forbidden.
    /// </summary>
    public bool IsEmpty => _localizedAssemblies.Count == 0;

    public IEnumerable<LocalizationLanguageInfo> Languages => _languages;

    #region Methods Localisation

    /// <summary>
    /// Checks if the given assembly name is stored within the <see cref="_localizedAssemblies"/>
    /// </summary>
    public bool ContainsAssembly(string assName)
        => _localizedAssemblies.Any(m => m.GetName().Name == assName);

    /// <summary>
    /// Sets the specified assembly name as the default one.
    /// </summary>
    public void SetDefaultAssembly(string assName)
        => _defaultAssemblyName = assName;

    /// <summary>
    /// Enables one or more assemblies containing language specific data.
    /// </summary>
    public void AddAssemblies(params Assembly[] assemblies)
        => AddAssemblies(assemblies, null);

    /// <summary>
    /// Provides a number of assemblies to the localizer system, and optionally a
    /// list of overriden resource names keyed by assembly name
    /// (eg: {Assembly Name}.Language.{lang}.json).
    /// </summary>
    public void AddAssemblies(Assembly[] assemblies, IEnumerable<KeyValuePair<string, string>>? overrides = null)
    {
        // Add overrides (if any).
        if (overrides is IEnumerable<KeyValuePair<string, string>> overridesVal)
        {
            // A later override for the same assembly name replaces the earlier one.
            _overrides ??= new Dictionary<string, string>();
            foreach ((var k, var v) in overridesVal)
            {
                _overrides[k] = v;
            }
        }

        // The filter is lazy: Any and AddRange each evaluate it again against the list as it
        // stands at that moment.
        IEnumerable<Assembly> fresh = assemblies.Where(ass => !_localizedAssemblies.Contains(ass));

        // When nothing is new, the stored overrides are kept but the language list and the current
        // language stay as they are.
        if (!fresh.Any())
            return;

        _localizedAssemblies.AddRange(fresh);

        // Each add resets the selection to the first listed language, replacing any earlier
        // choice.
        FetchLanguageInfo();

        // Sets the initial language
        if (Languages.FirstOrDefault() is LocalizationLanguageInfo initialLang)
            SelectLang(initialLang.Id, force: true);
    }

    /// <summary>
    /// Tries to add a given assembly if not already present.
    /// </summary>
    public bool TryAddAssembly(string assName, IEnumerable<KeyValuePair<string, string>>? overrides = null)
    {
        // Add overrides (if any).
        if (overrides is IEnumerable<KeyValuePair<string, string>> overridesVal)
        {
            _overrides ??= new Dictionary<string, string>();
            foreach ((var k, var v) in overridesVal)
            {
                _overrides[k] = v;
            }
        }

        // Overrides are stored even when this returns false because the assembly is already
        // present.
        if (ContainsAssembly(assName))
            return false;

        Assembly? ass;
        try
        {
            ass = Assembly.Load(assName);
        }
        catch (FileNotFoundException)
        {
            // An assembly that cannot be found is not added.
            ass = null;
        }

        if (ass is null)
            return false;

        AddAssemblies(new Assembly[] { ass }, null);

        return true;
    }

    /// <summary>
    /// Sets the current language of the Localisation.
    /// </summary>
    /// <param name="newLang">The Language to switch to</param>
    public void SelectLang(LocalizationLanguage newLang, bool force = false)
    {
        // force reloads the table even for the same language, which is needed after assemblies are
        // added.
        if (CurrentLang != newLang || force)
        {
            CurrentLang = newLang;

            // The table is swapped before notifying, so handlers read texts of the new language.
            FetchLangData(newLang);

            // Make sure that every binding is updated
            OnPropertyChanged(null);
        }
    }

    /// <summary>
    /// An unregistered assembly yields "ass:scope.key" with no "{?}" mark, e.g. "App:Main.Save".
    /// </summary>
    public string GetValue(string ass, string scope, string key)
    {
        // Debug.Assert only acts in debug builds; release builds go on and return fallback texts.
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        // Provide default scopes.
        scope ??= Localizer.GlobalScope;
        // If no default was set, ass stays null and the lookup below finds no match.
        ass ??= _defaultAssemblyName;

        var localizedAss = _localizedAssemblies.FirstOrDefault(m => m.GetName().Name == ass);
        if (localizedAss is null) {
            // Assembly is not loaded.
            return $"{ass}:{scope}.{key}";
        }

        return GetValue(new LocalizerItemKey(localizedAss.GetName().Name!, scope, key));
    }

    /// <summary>
    /// Gets a localization value for the specified scope and key.
    /// </summary>
    public string GetValue(Type type, [CallerMemberName] string key = "")
    {
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        // Scope is the text after the last dot of FullName; for a nested type
        // "App.Views.Main+Inner" it is "Main+Inner".
        string scope = type.FullName!.Split(".").Last();
        string ass = type.Assembly.GetName().Name!;
        return GetValue(ass, scope, key);
    }

    /// <summary>
    /// Gets a localization value for the specified scope and key.
    /// </summary>
    public string GetValue(Type type, string? scope, [CallerMemberName] string key = "")
    {
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        // A null scope falls back to the type's simple name, not to the global scope.
        scope = (scope ?? type.FullName!.Split(".").Last()) ?? "Global";
        string ass = type.Assembly.GetName().Name!;
        return GetValue(ass, scope, key);
    }

    /// <summary>
    /// Gets a localization value for the specified key. The type of the instance is used as scope.
    /// </summary>
    public string GetValue(object sourceObj, [CallerMemberName] string key = "")
    {
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        string scope = sourceObj.GetType().FullName!.Split(".").Last();
        string ass = sourceObj.GetType().Assembly.GetName().Name!;
        return GetValue(ass, scope, key);
    }

    /// <summary>
    /// Gets a localization value for the specified key. The scope is explicitly supplied.
    /// </summary>
    public string GetValue(object sourceObj, string? scope, [CallerMemberName] string key = "")
    {
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        scope ??= sourceObj.GetType().FullName!.Split(".").Last();
        string ass = sourceObj.GetType().Assembly.GetName().Name!;
        return GetValue(ass, scope, key);
    }
    #endregion

    #region Indexer Properties

    public string this[LocalizerItemKey key] => GetValue(key);

    /// <summary>
    /// A full key "Assembly:Scope.Key" (the path LocalizeExtension binds to) is looked up as such;
    /// a plain key looks in the global scope of the default assembly.
    /// </summary>
    public string this[string key] => key.Contains(':') ? GetValue(new LocalizerItemKey(key)) : GetValue(_defaultAssemblyName, GlobalScope, key);

    #endregion

    #region GetValueImpl
    /// <summary>
    /// A missing text gets a fallback ending in "{?}". Key "Save" in scope "Main" gives
    /// "Main.Save{?}". Key "EN_Save_File" splits once into "EN" and "Save_File", giving
    /// "Save_File{?}" in English and "[Save_File]{?}" otherwise, including when no language is
    /// selected.
    /// </summary>
    string GetValue(LocalizerItemKey key)
    {
        Debug.Assert(!IsEmpty, "Cannot localize while the localization is empty.");

        if (_currentLangData.TryGetValue(key, out var value))
            return value;

        // some fallback stuff
        var parts = key.Key.Split("_", 2);

        if (parts.Length == 1)
        {
            value = $"{key.Scope}.{key.Key}";
        }
        else
        {
            if (CurrentLang == LocalizationLanguage.English)
            {
                value = parts[1];
            }
            else
            {
                value = $"[{parts[1]}]";
            }
        }

        value += "{?}";

        return value;
    }
    #endregion

    /// <summary>
    /// Updates the lang data for all current contexts.
    /// </summary>
    private void FetchLangData(LocalizationLanguage newLang)
    {
        // The new table is filled separately and swapped in at the end, so lookups keep using the
        // old one until it is complete.
        Dictionary<LocalizerItemKey, string> langDataCache = new();

        foreach (var ass in _localizedAssemblies)
        {
            var localesPath = $"{ass.GetName().Name}.Resources.Localization";

            // Uses the enum member name, not the numeric id, e.g.
            // "App.Resources.Localization.English.json".
            var filename = $"{localesPath}.{newLang.ToString()}.json";
            var stream = ass.GetManifestResourceStream(filename);

            if (stream is null && _overrides is Dictionary<string, string> dict && dict.ContainsKey(ass.GetName().Name!))
            {
                // Check if an overridden resource is present
                stream = ass.GetManifestResourceStream(dict[ass.GetName().Name!]);
            }

            // No language to be found, hence we stop here.
            if (stream is null)
                continue;

            // Expects one flat JSON object of string to string; malformed JSON throws.
            Dictionary<string, string> deserializedData;
            using (stream)
                deserializedData = JsonSerializer.Deserialize<Dictionary<string, string>>(stream)!;

            foreach (var pair in deserializedData)
            {
                // Workaround for language files that prefix the keys.
                bool hasLangPrefix = pair.Key.Contains('_');
                // The key is split at the first underscore only: "Main_Save" gives key "Save" in
                // scope "Main"; a key without an underscore is in scope Global.
                int langPrefixIdx = pair.Key.IndexOf('_');

                string? languageId = hasLangPrefix ? pair.Key[..langPrefixIdx] : null;
                string keyContents = @$"{(hasLangPrefix ? pair.Key[(langPrefixIdx + 1)..] : pair.Key)}";

                langDataCache[new LocalizerItemKey()
                {
                    Assembly = ass.GetName().Name!,

                    // The prefix is the scope; unprefixed keys are global.
                    Scope = hasLangPrefix ? languageId! : "Global",
                    Key = keyContents
                }] = pair.Value;
            }
        }

        _currentLangData = langDataCache;

        // The language list is read again on every language switch.
        FetchLanguageInfo();
    }
    /// <summary>
    /// Per assembly, tries ui_languages.json, then language.json, then the override resource. It
    /// expects a JSON array of objects with "Id" as a number and "Name", matched case-sensitively.
    /// </summary>
    private void FetchLanguageInfo()
    {
        var languages = new List<LocalizationLanguageInfo>();
        foreach (var ass in _localizedAssemblies)
        {
            var localesPath = $"{ass.GetName().Name}.Resources.Localization";

            var stream = ass.GetManifestResourceStream($"{localesPath}.ui_languages.json");
            var mainLanguageFile = localesPath + ".language.json";

            stream ??= !ass.GetManifestResourceNames().Any(n => n == mainLanguageFile)
                ? ass.GetManifestResourceStream($"{localesPath}.ui_languages.json")
                : ass.GetManifestResourceStream(mainLanguageFile);

            if (stream is null && _overrides is Dictionary<string, string> dict && dict.ContainsKey(ass.GetName().Name!))
            {
                // Check if an overridden resource is present
                stream = ass.GetManifestResourceStream(dict[ass.GetName().Name!]);
            }

            // No language to be found, hence we stop here.
            if (stream is null)
                continue;

            List<LocalizationLanguageInfo>? languageInfo;
            using (stream)
                languageInfo = JsonSerializer.Deserialize<List<LocalizationLanguageInfo>>(stream);
            languages.AddRange(languageInfo!);
        }

        // Lists from all assemblies are concatenated in registration order with duplicates kept;
        // the first entry becomes the initial language.
        _languages = languages;
    }

    #region Singleton

    /// <summary>
    /// Creates the global instance.
    /// </summary>
    static Localizer()
    {
        _instance = new Localizer();
    }

    /// <summary>
    /// Retrieves the single instance of Localizer.
    /// </summary>
    public static Localizer Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    #region PropertyChanged

    private PropertyChangedEventHandler? _propertyChanged;

    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add => _propertyChanged += value;
        remove => _propertyChanged -= value;
    }

    private void OnPropertyChanged(string? propertyChanged) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChanged));

    #endregion
}
