namespace Ralvenor.Localization;

/// <summary>
/// A markup extension that binds a text of the current language by key.
/// </summary>
public interface ILocalizeExtension
{
}
