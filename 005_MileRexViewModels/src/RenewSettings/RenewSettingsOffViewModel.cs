/*
 * Off tab of the update settings window; it only shows a localized title filled with the program
 * name from the setup info.
 */
using MileRex.Model.Shared.InstallationData;
using Ralvenor.UI.Common.ViewModels;

namespace MileRex.ViewModels.RenewSettings
{
    public class RenewSettingsOffViewModel : TabViewModelBase
    {
        readonly SetupProgramInfo _setupProgramInfo;
        public RenewSettingsOffViewModel(SetupProgramInfo setupProgramInfo)
        {
            _setupProgramInfo = setupProgramInfo;
        }

        public string ProgramName => _setupProgramInfo.ProgramName;
        public string Title => string.Format(ViewModelLocalizer.GetValue("Title"), ProgramName);
    }
}
