namespace MileRex.Model.Shared.VersionsStuff
{
    /// <summary>
    /// The version part of an update file name: "2.1.0" gives "2_1_0", so the updates of a version
    /// are found by "{RenewMask}{mask}*.rn?".
    /// </summary>
    public static class VersionMaskHelper
    {
        public static string ConvertVersionToRenewMask(string version) => (version ?? string.Empty).Trim().Replace('.', '_');
    }
}
