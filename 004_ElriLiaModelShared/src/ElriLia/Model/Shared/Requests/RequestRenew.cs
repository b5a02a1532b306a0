using System.Collections.Generic;
using System.Linq;

namespace ElriLia.Model.Shared.Requests
{
    /// <summary>
    /// A renewal: the update packages to fetch and the commands that apply them in order.
    /// </summary>
    public class RequestRenew
    {
        /// <summary>The program's folder of the distribution the packages come from.</summary>
        public string SourceDirectory { get; set; }

        public RenewFile[] RenewFiles { get; set; }

        public RenewCommand[] RenewCommands { get; set; }

        /// <summary>The version the renewal leads to.</summary>
        public string MileRexVersion { get; set; }

        /// <summary>Package files that are removed after the renewal and could not be.</summary>
        public List<string> DeleteAfterRenewFileNames { get; } = new List<string>();

        /// <summary>The journal's lines: each command and the version it leads to.</summary>
        public IEnumerable<string> Items => RenewCommands.Select(m => m.ToString()).Append(MileRexVersion);
    }

    /// <summary>An update package on the distribution.</summary>
    public class RenewFile
    {
        public string FileName { get; set; }

        public string RemotePath { get; set; }
    }

    /// <summary>Applies one update package, from one version to the next.</summary>
    public class RenewCommand
    {
        public string FileName { get; set; }

        public string VersionFrom { get; set; }

        public string VersionTo { get; set; }

        public override string ToString() => $"{FileName} ({VersionFrom}->{VersionTo})";
    }
}
