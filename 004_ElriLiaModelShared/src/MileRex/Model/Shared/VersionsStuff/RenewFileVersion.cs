using System;

namespace MileRex.Model.Shared.VersionsStuff
{
    /// <summary>
    /// A program version as update file names carry it ("2_1_0" or "2.1.0"); versions compare by their numbers.
    /// </summary>
    public class RenewFileVersion : IComparable<RenewFileVersion>, IEquatable<RenewFileVersion>
    {
        private readonly Version _version;

        public RenewFileVersion(string text)
        {
            Text = (text ?? string.Empty).Trim().Replace('_', '.');
            System.Version.TryParse(Text, out _version);
        }

        public string Text { get; }

        /// <summary>The version as dotted text, and as the mask of update file names ('_' for '.').</summary>
        public string Version => Text;

        public string Mask => VersionMaskHelper.ConvertVersionToRenewMask(Text);

        public static implicit operator RenewFileVersion(string text) => string.IsNullOrEmpty(text) ? null : new RenewFileVersion(text);

        public int CompareTo(RenewFileVersion other)
        {
            if (other is null) return 1;
            return _version != null && other._version != null ? _version.CompareTo(other._version) : string.CompareOrdinal(Text, other.Text);
        }

        public bool Equals(RenewFileVersion other) => other is not null && CompareTo(other) == 0;

        public override bool Equals(object obj) => Equals(obj as RenewFileVersion);

        public override int GetHashCode() => _version?.GetHashCode() ?? Text.GetHashCode();

        public static bool operator ==(RenewFileVersion a, RenewFileVersion b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(RenewFileVersion a, RenewFileVersion b) => !(a == b);

        public override string ToString() => Text;

        /// <summary>
        /// The unknown start version of an update file that names none ("{RenewMask}-{to}.rn?").
        /// </summary>
        public class NeedRenewFileVersion : RenewFileVersion
        {
            public NeedRenewFileVersion() : base("*")
            {
            }
        }

        /// <summary>
        /// A version text that is no version.
        /// </summary>
        public class InvalidRenewObject : RenewFileVersion
        {
            public InvalidRenewObject(string text) : base(text)
            {
            }
        }
    }

    public record RenewFileVersionPair(RenewFileVersion VersionFrom, RenewFileVersion VersionTo)
    {
        public override string ToString() => $"{VersionFrom}->{VersionTo}";
    }

    /// <summary>
    /// Orders pairs by their target version, then by their start version.
    /// </summary>
    public class RenewFileVersionPairComparer : System.Collections.Generic.IComparer<RenewFileVersionPair>
    {
        public int Compare(RenewFileVersionPair x, RenewFileVersionPair y)
        {
            var to = Comparer(x?.VersionTo, y?.VersionTo);
            return to != 0 ? to : Comparer(x?.VersionFrom, y?.VersionFrom);
        }

        private static int Comparer(RenewFileVersion a, RenewFileVersion b) => a is null ? (b is null ? 0 : -1) : a.CompareTo(b);
    }
}
