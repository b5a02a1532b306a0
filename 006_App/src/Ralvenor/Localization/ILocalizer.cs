using System.ComponentModel;

namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Text lookup shared by the view models and the screens.
/// </summary>
public interface ILocalizer : INotifyPropertyChanged
{
    LocalizationLanguage? CurrentLang { get; }

    void SelectLang(LocalizationLanguage newLang, bool force = false);

    string GetValue(string ass, string scope, string key);
}
