/*
 * Code-behind for the install view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views;

public partial class InstallView {
    public InstallView() {
        InitializeComponent();
    }
}
