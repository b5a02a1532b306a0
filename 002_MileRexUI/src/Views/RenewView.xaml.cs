using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;

namespace MileRex.UI.Views;

public partial class RenewView {
    public RenewView() {
        InitializeComponent();
    }
}
