/*
 * Code-behind for the error view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class ErrorView {
    public ErrorView() {
        InitializeComponent();
    }
}
