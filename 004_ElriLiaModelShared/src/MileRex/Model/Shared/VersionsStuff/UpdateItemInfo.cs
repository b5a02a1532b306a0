using System;

namespace MileRex.Model.Shared.VersionsStuff
{
    /// <summary>
    /// What names an update file among others: its shortened name (the renew mask) and the version it
    /// brings; files that are no update packages have no version.
    /// </summary>
    public class UpdateItemInfo
    {
        public UpdateItemInfo(RenewFileNameInfo info)
        {
            ShortenName = info.ShortenName;
            Version = info.VersionTo is null ? null : new RenewVersionValue(info.VersionTo);
        }

        public string ShortenName { get; }

        public RenewVersionValue? Version { get; }
    }

    /// <summary>
    /// A version as a value: versions compare by their numbers.
    /// </summary>
    public readonly struct RenewVersionValue : IComparable<RenewVersionValue>
    {
        private readonly RenewFileVersion _version;

        public RenewVersionValue(RenewFileVersion version)
        {
            _version = version;
        }

        /// <summary>Below 0 when this version is older than the given one, 0 when they are the same.</summary>
        public int Compare(string version) => _version.CompareTo(new RenewFileVersion(version));

        public int CompareTo(RenewVersionValue other) => _version.CompareTo(other._version);

        public static bool operator >=(RenewVersionValue a, RenewVersionValue b) => a.CompareTo(b) >= 0;

        public static bool operator <=(RenewVersionValue a, RenewVersionValue b) => a.CompareTo(b) <= 0;

        public override string ToString() => _version?.ToString();
    }
}
