using System.Globalization;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// The setup ini of the tools library: the program ini with the library's own settings.
    /// </summary>
    public class CommonSetupIni : SetupIni
    {
        public CommonSetupIni(string programId, string programPath) : base(programId, programPath)
        {
        }

        /// <summary>0: every language; 2: the language chosen at run time; other values name one language.</summary>
        public int? NumLanguage => int.TryParse(Get("Tools", "NumLanguage"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;

        /// <summary>1 for a partner's program, which shows the partner dialog.</summary>
        public int CallPartner => Get("Tools", "CallPartner") == "1" ? 1 : 0;
    }

    /// <summary>
    /// The setup ini of a program that starts its updating tasks after an install.
    /// </summary>
    public class RealEstateAdvLbSetupIni : CommonSetupIni
    {
        public RealEstateAdvLbSetupIni(string programId, string programPath) : base(programId, programPath)
        {
        }

        /// <summary>"Y": the updating tasks run after an install.</summary>
        public string SAdvantageStartFlag => Get("Tools", "SAdvantageStartFlag");
    }
}
