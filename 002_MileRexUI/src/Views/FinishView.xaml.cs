using MileRex.ViewModels.ModelInteraction;

namespace MileRex.UI.Views;

public partial class FinishView {
    public FinishView() {
        InitializeComponent();
    }
}
