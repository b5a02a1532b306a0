using MileRex.ViewModels.ModelInteraction;

namespace MileRex.UI.Views.SupportRequest;

public partial class DiagnosticResultsView {
    public DiagnosticResultsView() {
        InitializeComponent();
    }

}
