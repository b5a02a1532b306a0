namespace MileRex.Model.Shared.Enums
{
    /// <summary>
    /// Whether a distribution keeps its files per operating system (a "windows" and a "linux" folder).
    /// </summary>
    public enum OSRouteMode
    {
        OSRouteModeOff,
        OSRouteModeOn
    }
}
