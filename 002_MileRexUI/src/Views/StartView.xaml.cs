/*
 * Code-behind for the start view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class StartView {
    public StartView() {
        InitializeComponent();
    }
}
