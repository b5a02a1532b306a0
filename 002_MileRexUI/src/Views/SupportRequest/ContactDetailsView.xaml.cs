/*
 * Code-behind for the contact-details view, which only loads its XAML.
 */
namespace MileRex.UI.Views.SupportRequest;

public partial class ContactDetailsView {
    public ContactDetailsView() {
        InitializeComponent();
    }
}
