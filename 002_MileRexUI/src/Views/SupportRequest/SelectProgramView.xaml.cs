using MileRex.ViewModels.ModelInteraction;

namespace MileRex.UI.Views.SupportRequest;

public partial class SelectProgramView {
    public SelectProgramView() {
        InitializeComponent();
    }
}
