/*
 * Code-behind for the local renew-settings view, which only loads XAML.
 */
namespace MileRex.UI.Views.RenewSettings;

public partial class RenewSettingsLocalView {
    public RenewSettingsLocalView() {
        InitializeComponent();
    }
}
