/*
 * Builds a MainViewModel, shows it in a MainWindow as a modal dialog through WpfDialogHelper, and
 * returns the outcome once the window closes. The first overload creates a default
 * UIInteractionClass with automatic progress and WPF question handling, then delegates to the
 * second overload. The second overload owns the help service for the whole dialog. It copies the
 * view model's ExecutionSetupResults out, and it reports success when the result messages hold no
 * errors.
 */
using System;
using System.Windows.Threading;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Wpf;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;

namespace MileRex.UI;

// ReSharper disable once InconsistentNaming
public class Starter {
    public bool Start(SetupProgramInfo setupProgramInfo, SetupAutoRunDetails? setupAutoRunDetails, System.Windows.Window? parentWindow, IntPtr _ownerHandler, out ExecutionSetupResults executionSetupResults) {
        UIInteractionClass uiInteraction = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerWpf());

        return Start(setupProgramInfo, setupAutoRunDetails, uiInteraction, parentWindow, _ownerHandler, out executionSetupResults);
    }

    // ReSharper disable once UnusedParameter.Local
    public bool Start(SetupProgramInfo setupProgramInfo, SetupAutoRunDetails? setupAutoRunDetails, UIInteractionClass uiInteraction, System.Windows.Window? parentWindow, IntPtr _ownerHandler, out ExecutionSetupResults executionSetupResults) {
        // The help service is disposed only after the dialog has closed and the results have been
        // read.
        using (var helpService = new HelpService()) {
            MainViewModel vm = new MainViewModel(setupProgramInfo, setupAutoRunDetails, uiInteraction, new MessageBoxService(uiInteraction), helpService);
            var d = new WpfDialogHelper<MainViewModel>(vm, new MainWindow(),parentWindow, _ownerHandler);

            // This call blocks until the window closes, which happens after the view model
            // requests it.
            d.ShowDialog();

            executionSetupResults = vm.ExecutionSetupResults;

            // The return value depends only on the recorded error messages, not on
            // ExecutionSetupResults.
            return !uiInteraction.ResultMessagesHandler.ContainsErrors;
        }
    }
}
