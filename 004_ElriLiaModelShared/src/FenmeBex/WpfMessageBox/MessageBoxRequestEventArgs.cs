namespace FenmeBex.WpfMessageBox;

public enum MessageBoxIcon
{
    Exclamation,
}

public enum MessageBoxButtons
{
    YesNo,
}

/// <summary>
/// A question the tools library puts to the user of its host program.
/// </summary>
public class MessageBoxRequestEventArgs
{
    /// <param name="owner">The window the box belongs to; the box is put over the interaction's owner window.</param>
    /// <param name="tag">Data of the caller, not used here.</param>
    /// <param name="icon">The icon; the only one asked for is the warning.</param>
    /// <param name="buttons">The buttons; the only set asked for is Yes and No.</param>
    /// <param name="defaultButtonIndex">The position of the default button among the buttons.</param>
    public MessageBoxRequestEventArgs(string caption, string text, object owner, object tag, MessageBoxIcon icon, MessageBoxButtons buttons, int defaultButtonIndex)
    {
        Caption = caption;
        Text = text;
        DefaultButtonIndex = defaultButtonIndex;
    }

    public string Caption { get; }

    public string Text { get; }

    public int DefaultButtonIndex { get; }
}
