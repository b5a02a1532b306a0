using System;

namespace MileRex.Model.Shared.VdSettings
{
    /// <summary>
    /// What the versions list tells about its distribution (ExtraInfo, names or a number).
    /// </summary>
    [Flags]
    public enum VdSettingsExtraInfoEnum
    {
        None = 0,
        IsABetaVersion = 1
    }
}
