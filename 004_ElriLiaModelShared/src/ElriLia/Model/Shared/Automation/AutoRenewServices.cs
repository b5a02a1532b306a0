using System;
using MileRex.Model.Shared.Ini;

namespace ElriLia.Model.Shared.Automation
{
    /// <summary>
    /// What the install record of a program folder tells the auto-renew.
    /// </summary>
    public static class AutoRenewServices
    {
        /// <summary>When the program was last installed or updated; null when it is not installed there.</summary>
        public static DateTime? FetchCurUpdateDate(string programPath)
        {
            var setupIni = new SetupIni(null, programPath);
            return setupIni.IsInstalled ? setupIni.LastUpdateDateTime : null;
        }

        /// <summary>
        /// The master version of the program: the installed one (current), or else the version of its
        /// distribution; lastVersion when the folder holds another program.
        /// </summary>
        public static string FetchMasterVersion(string programId, string lastVersion, string programPath, bool current = true)
        {
            var setupIni = new SetupIni(null, programPath);
            if (!string.IsNullOrEmpty(programId) && !string.Equals(setupIni.ProgramId, programId, StringComparison.OrdinalIgnoreCase))
                return lastVersion;
            return current ? setupIni.LastVersion : setupIni.ProgramVersion;
        }
    }
}
