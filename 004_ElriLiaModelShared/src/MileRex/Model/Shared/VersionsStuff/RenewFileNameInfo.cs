using System.IO;
using System.Text.RegularExpressions;

namespace MileRex.Model.Shared.VersionsStuff
{
    /// <summary>
    /// What an update file name says: "{RenewMask}{from}-{to}.rn?", e.g. DEMO1_0-1_1.rnw (the mask ends
    /// with a non-digit). "{RenewMask}-{to}.rn?" names no start version. Each update package weighs 1,
    /// so the lightest chain is the one of fewest packages.
    /// </summary>
    public class RenewFileNameInfo
    {
        private static readonly Regex NameRegex = new Regex(@"^(?<mask>.*?)(?<from>\d+(?:_\d+)*)?-(?<to>\d+(?:_\d+)*)\.rn.$", RegexOptions.IgnoreCase);

        public RenewFileNameInfo(string shortenName, RenewFileVersion versionFrom, RenewFileVersion versionTo, int weight)
        {
            ShortenName = shortenName;
            VersionFrom = versionFrom;
            VersionTo = versionTo;
            Weight = weight;
        }

        public string ShortenName { get; }

        public RenewFileVersion VersionFrom { get; }

        public RenewFileVersion VersionTo { get; }

        /// <summary>1 for an update package, 0 for a file that is none.</summary>
        public int Weight { get; }

        public static RenewFileNameInfo Parse(string fileName)
        {
            var name = Path.GetFileName(fileName ?? string.Empty);
            var match = NameRegex.Match(name);
            if (!match.Success)
                return new RenewFileNameInfo(Path.GetFileNameWithoutExtension(name), null, null, 0);
            var from = match.Groups["from"].Success ? new RenewFileVersion(match.Groups["from"].Value) : new RenewFileVersion.NeedRenewFileVersion();
            return new RenewFileNameInfo(match.Groups["mask"].Value, from, new RenewFileVersion(match.Groups["to"].Value), 1);
        }
    }
}
