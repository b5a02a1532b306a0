using System.Windows.Controls;
using MileRex.ViewModels.ModelInteraction;

namespace MileRex.UI.Views;

public partial class InstallView {
    public InstallView() {
        InitializeComponent();
    }
}
