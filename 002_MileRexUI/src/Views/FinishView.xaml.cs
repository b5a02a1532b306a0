/*
 * Code-behind for the finish view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class FinishView {
    public FinishView() {
        InitializeComponent();
    }
}
