/*
 * Support request step where the user picks one installed program from key/value pairs in the
 * special task data. The pair whose key equals the current program's name is preselected. Next
 * builds installation data from the chosen pair's value and opens the diagnostic step with the
 * program info derived from it.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace MileRex.ViewModels.SupportRequest
{
    public class SelectProgramViewModel : SupportRequestSetupStepBaseViewModel
    {
        ObservableCollection<KeyValuePair<string, string>> _programs;
        KeyValuePair<string, string> _selectedProgram;

        public SelectProgramViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            Programs = new ObservableCollection<KeyValuePair<string, string>>(((SpecialDataSupportRequest)executionSetupParameters.SpecialTaskData).InstalledPrograms);
            
            // The match is ordinal and case-sensitive; with no match SelectedProgram stays
            // default, with a null key and a null value.
            if (!string.IsNullOrEmpty(setupProgramInfo.ProgramName) && Programs.Any(m => string.Equals(m.Key, setupProgramInfo.ProgramName)))
            {
                SelectedProgram = Programs.First(m => string.Equals(m.Key, setupProgramInfo.ProgramName));
            }

            ViewData.Title = string.Format(ViewModelLocalizer.GetValue("Title"), CommonInfo.CompanyNameByLang);

            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = false;
        }

        public ObservableCollection<KeyValuePair<string,string>> Programs
        {
            get { return _programs; }
            set { SetAndRaise(ref _programs, value); }
        }

        public KeyValuePair<string, string> SelectedProgram
        {
            get { return _selectedProgram; }
            set { SetAndRaise(ref _selectedProgram, value); }
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The clone reads the program list again and then copies the current choice over its
            // own preselection.
            return new SelectProgramViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
            {
                SelectedProgram = SelectedProgram
            };
        }

        public override async Task OnClickNext()
        {
            // The pair's value, not the key used for matching, goes to InstallData, with an empty
            // string as the second argument.
            var installData = new InstallationData.InstallData(  _selectedProgram.Value, string.Empty);
            
            await Task.Run(() => _mainViewActions.OnNext?.Invoke(new DiagnosticViewModel(_mainViewActions, installData.GetProgramInfo(), _executionSetupParameters, _uiInteraction, _messageBoxService)));
        }

        public override bool HideProgramInfo => true;
    }
}
