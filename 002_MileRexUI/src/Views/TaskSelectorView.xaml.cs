/*
 * Opens and closes image tooltips by hand in the task selector. A mouse-button handler opens an
 * image's ToolTip, and a mouse handler closes it. Senders that are not an Image, or whose ToolTip
 * is not a ToolTip object, are ignored.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace MileRex.UI.Views {
    public partial class TaskSelectorView {
        public TaskSelectorView() {
            InitializeComponent();
        }

        void ImageShowTooltip(object sender, MouseButtonEventArgs e) {
            if (sender is not Image image) {
                return;
            }

            if (image.ToolTip is not ToolTip tooltip) {
                return;
            }

                // A ToolTip opened by code has no target unless one is set, so it is anchored to
                // the image only if unset.
                if (tooltip.PlacementTarget == null) {
                    tooltip.PlacementTarget = image;
                }

                tooltip.IsOpen = true;
        }

        void HideTooltip(object sender, MouseEventArgs e) {
            if (sender is not Image image) {
                return;
            }

            if (image.ToolTip is not ToolTip tooltip) {
                return;
            }

            // Only this handler or the user closes a tooltip that was opened by hand.
            tooltip.IsOpen = false;
        }
    }
}
