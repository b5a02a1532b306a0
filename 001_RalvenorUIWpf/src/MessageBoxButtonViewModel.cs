/*
 * Describes one dialog button: its result value, localized caption, tab order and default flag.
 */
using MileRex.Model.Shared.MessageBox;

namespace Ralvenor.UI.Wpf;

public sealed class MessageBoxButtonViewModel
{
    public required MessageBoxButton Button { get; init; }
    public required string Text { get; init; }
    public required int TabIndex { get; init; }
    public bool IsDefault { get; set; }
}
