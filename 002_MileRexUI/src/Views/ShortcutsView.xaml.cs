/*
 * Code-behind for the shortcuts view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class ShortcutsView {
    public ShortcutsView() {
        InitializeComponent();
    }
}
