/*
 * Code-behind for the check-results view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class CheckResultsView {
    public CheckResultsView() {
        InitializeComponent();
    }
}
