namespace Ralvenor.Localization;

/// <summary>
/// Text lookup shared by the view models and the screens.
/// </summary>
public interface ILocalizer
{
}
