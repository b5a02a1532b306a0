/*
 * Code-behind for the execution view, which only loads its XAML.
 */
namespace MileRex.UI.Views {
    public partial class ExecView {
        public ExecView() {
            InitializeComponent();
        }
    }
}
