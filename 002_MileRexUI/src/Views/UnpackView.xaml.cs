/*
 * Code-behind for the unpack view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class UnpackView {
    public UnpackView() {
        InitializeComponent();
    }
}
