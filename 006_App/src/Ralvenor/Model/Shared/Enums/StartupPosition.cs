namespace Ralvenor.Model.Shared.Enums;

/// <summary>
/// Where a window opens.
/// </summary>
public enum StartupPosition
{
    Center,
    CenterOwner,
    CenterScreen,
}
