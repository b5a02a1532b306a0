namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// A markup extension that binds a text of the current language by key.
/// </summary>
public interface ILocalizeExtension
{
    string Key { get; set; }

    string? Scope { get; set; }

    string? Assembly { get; set; }
}
