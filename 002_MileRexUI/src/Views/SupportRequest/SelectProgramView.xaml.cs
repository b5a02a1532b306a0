/*
 * Code-behind for the select-program view, which only loads its XAML.
 */
namespace MileRex.UI.Views.SupportRequest;

public partial class SelectProgramView {
    public SelectProgramView() {
        InitializeComponent();
    }
}
