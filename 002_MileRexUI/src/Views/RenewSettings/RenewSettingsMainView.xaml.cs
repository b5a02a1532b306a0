/*
 * Code-behind for the main renew-settings view, which only loads XAML.
 */
namespace MileRex.UI.Views.RenewSettings;

public partial class RenewSettingsMainView {
    public RenewSettingsMainView() {
        InitializeComponent();
    }
}
