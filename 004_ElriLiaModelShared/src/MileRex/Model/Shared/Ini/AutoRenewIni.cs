using MileRex.Model.Shared.Ini.AutoRenew;

namespace MileRex.Model.Shared.Ini
{
    public class AutoRenewIni : IAutoRenewIni
    {
        public string CurrentProgramVersionName { get; set; }

        /// <summary>
        /// The settings of the program in folder: its version is the installed one.
        /// </summary>
        public static AutoRenewIni Build(string folder) => new AutoRenewIni { CurrentProgramVersionName = new SetupIni(null, folder).LastVersion };
    }
}
