using System.IO;
using MileRex.Model.Shared.Localization;

namespace MileRex.Model.Shared.Ini.AutoRenew
{
    /// <summary>
    /// How the renewal of a program runs: the status it shows on each system and the settings of the
    /// system it needs.
    /// </summary>
    public class RenewOperation
    {
        private readonly IAutoRenewIni _autoRenewIni;

        public RenewOperation(IAutoRenewIni autoRenewIni) => _autoRenewIni = autoRenewIni;

        /// <summary>On Windows the renew service may run it.</summary>
        public string WindowsRenewOperation => _autoRenewIni.UseRenewService ? Msg.RenewByService : Msg.Renew;

        public string LinuxRenewOperation => Msg.Renew;

        /// <summary>The program folder, whose files the renewal must be able to replace.</summary>
        public RenewOsSettings GetRenewOsSettingsAll() => new RenewOsSettings { ProgramPath = _autoRenewIni.ProgramPath24 };
    }

    public class RenewOsSettings
    {
        public string ProgramPath { get; set; }
    }

    public class SaveDirectories
    {
        private readonly string _programPath;

        public SaveDirectories(string programPath) => _programPath = programPath;

        /// <summary>Kept while a renewal runs; one left behind tells of a renewal that did not end.</summary>
        public string SaveListFullPathLocked => Path.Combine(_programPath, "Renew.lst.locked");
    }
}
