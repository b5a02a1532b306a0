namespace MileRex.UI.Views.SupportRequest;

public partial class DiagnosticView {
    // ReSharper disable once AssignNullToNotNullAttribute
    public DiagnosticView() {
        InitializeComponent();
    }
}
