/*
 * Code-behind whose only work is building the view's XAML-declared elements.
 */
namespace MileRex.UI.Views.RenewSettings;

public partial class RenewSettingsInternetView {
    public RenewSettingsInternetView() {
        InitializeComponent();
    }
}
