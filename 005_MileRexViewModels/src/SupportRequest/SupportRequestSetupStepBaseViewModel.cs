/*
 * Base for the support request steps; it adds nothing to construction and gives each such step the
 * same scoped exit message and help page.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels.SupportRequest
{
    public abstract class SupportRequestSetupStepBaseViewModel : SetupStepViewModelBase
    {
        public SupportRequestSetupStepBaseViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
        }

        protected override string ExitMessage => ViewModelLocalizer.GetValueByScope("Messages", "ExitMessage");

        public override string HelpTopicName => "supportrequest.htm";
    }
}
