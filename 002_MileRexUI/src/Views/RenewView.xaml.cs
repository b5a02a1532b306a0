/*
 * Code-behind for the renew view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class RenewView {
    public RenewView() {
        InitializeComponent();
    }
}
