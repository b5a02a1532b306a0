/*
 * Code-behind for the diagnostic-results view, which only loads its XAML.
 */
namespace MileRex.UI.Views.SupportRequest;

public partial class DiagnosticResultsView {
    public DiagnosticResultsView() {
        InitializeComponent();
    }

}
