using System;
using System.Collections.Generic;
using System.Linq;
using MileRex.Model.Shared.Enums;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// Folders of a distribution by key, each for a renew mode and an OS route.
    /// </summary>
    public class RenewIniList : List<(string Key, RenewModeEnum RenewMode, OSRouteMode OsRoute, string Path)>
    {
        /// <summary>The folder of the key for the mode and route; null when none is listed.</summary>
        public string GetSuitableRemote(string key, RenewModeEnum renewMode, OSRouteMode osRoute) =>
            this.FirstOrDefault(m => string.Equals(m.Key, key, StringComparison.OrdinalIgnoreCase) && m.RenewMode == renewMode && m.OsRoute == osRoute).Path;
    }

    public static class IniNameAndPathFilter
    {
        public const string ProgrammSubDirectoryPathKey = "ProgrammSubDirectory";
        public const string ScriptsDirectoryPathKey = "ScriptsDirectory";
    }

    /// <summary>
    /// The distribution part of the auto-renew settings: the renew mode, read from and written to
    /// the settings it belongs to.
    /// </summary>
    public class SoftDistributive
    {
        private readonly Func<RenewModeEnum> _get;
        private readonly Action<RenewModeEnum> _set;

        public SoftDistributive(Func<RenewModeEnum> get, Action<RenewModeEnum> set)
        {
            _get = get;
            _set = set;
        }

        public RenewModeEnum RenewMode
        {
            get => _get();
            set => _set(value);
        }
    }
}
