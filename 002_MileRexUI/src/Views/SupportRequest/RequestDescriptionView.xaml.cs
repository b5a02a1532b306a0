/*
 * Code-behind for the request-description view, which only loads its XAML.
 */
namespace MileRex.UI.Views.SupportRequest;

public partial class RequestDescriptionView {
    public RequestDescriptionView() {
        InitializeComponent();
    }
}
