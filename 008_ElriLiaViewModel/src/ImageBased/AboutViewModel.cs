using MileRex.Model.Shared;
using MileRex.Model.Shared.UIInteraction;

namespace ElriLia.ViewModel.ImageBased {
    /// <summary>
    /// The about box: program name, version, copyright, the vendor's contacts and the tools library
    /// version.
    /// </summary>
    public class AboutViewModel : ImageBasedViewModelBase {
        private string _programVersion;
        private string _developYears;

        public AboutViewModel() {
            // 3 is the about layout of the base class, so IsType3 is true and the view loads
            // Type3.svg.
            ImageType = 3;
            ViewData.SizeToContent = true;
            ViewData.HasMaximizeButton = false;
            ViewData.HasMinimizeButton = false;
        }

        public void Prepare(UIInteractionClass uiInteraction, string programId, string programName, string programVersion, string developYears, string supportEmail) {
            ProgramName = programName;
            _programVersion = programVersion;
            _developYears = developYears;
            SupportEmail = supportEmail;
            ViewData.Title = programName;
        }

        /// <summary>
        /// The text looked up here is a format string whose {0} receives the stored version.
        /// </summary>
        public string ProgramVersion => string.Format(ViewModelLocalizer.GetValue(), _programVersion);

        public string Copyright => $"© {_developYears} {CommonInfo.CompanyNameByLang}";

        public string SalesDeptHeader => ViewModelLocalizer.GetValue();
        public string SupportHeader2 => ViewModelLocalizer.GetValue();
        public string InfoServiceHeader => ViewModelLocalizer.GetValue();
        public string UpdatesHeader => ViewModelLocalizer.GetValue();

        public string SupportEmail { get; private set; }

        /// <summary> Version of the ElriLia library (the assembly of the setup door). </summary>
        public string ElriLiaVersion => typeof(MileRex.Impl.Setup).Assembly.GetName().Version?.ToString();
    }
}
