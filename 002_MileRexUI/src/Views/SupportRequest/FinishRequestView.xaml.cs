/*
 * Loads the finish-request view and copies the support request body to the clipboard when its
 * button is clicked. The body text comes from the bound FinishRequestViewModel.
 */
using System.Windows;
using Ralvenor.UI.Wpf;
using MileRex.ViewModels.SupportRequest;

namespace MileRex.UI.Views.SupportRequest {
    public partial class FinishRequestView {
        public FinishRequestView() {
            InitializeComponent();
        }

        void CopyToClipboardClick(object sender, RoutedEventArgs e) {
            // Any exception from building the body or setting the clipboard is discarded, so a
            // click never throws.
            try {
                if (DataContext is FinishRequestViewModel vm) {
                    Clipboard.SetDataObject(vm.SupportRequestParameters.BuildBody(false));
                }
            } catch {
                // ignore
            }
        }
    }
}
