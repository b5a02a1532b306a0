/*
 * Code-behind for the start-station view, which only loads its XAML.
 */
namespace MileRex.UI.Views;

public partial class StartStationView {
    public StartStationView() {
        InitializeComponent();
    }
}
