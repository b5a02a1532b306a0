namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// The kind of an action message: a progress value or a status text. Host programs pass the
/// numbers.
/// </summary>
public enum ExecAction
{
    Progress,
    SplashInfo,
}
