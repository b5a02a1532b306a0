namespace Ralvenor.Model.Shared.Enums;

/// <summary>
/// The icon of a message box.
/// </summary>
public enum MessageBoxIcon
{
    None,
    Information,
    Warning,
    Error,
    Question,
}
