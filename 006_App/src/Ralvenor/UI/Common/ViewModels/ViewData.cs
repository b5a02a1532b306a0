using System.ComponentModel;

namespace Ralvenor.UI.Common.ViewModels;

#nullable enable

/// <summary>
/// What the view applies to the window that shows a view model.
/// </summary>
public sealed class ViewData : INotifyPropertyChanged
{
    private string _title = string.Empty;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// May change while the window is open (a step or the language changes).
    /// </summary>
    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }
    }

    /// <summary>
    /// NaN leaves the size to the window.
    /// </summary>
    public double Width { get; set; } = double.NaN;

    public double Height { get; set; } = double.NaN;

    public bool SizeToContent { get; set; }

    public bool SizeToContentHeight { get; set; }

    public bool CanResize { get; set; } = true;

    public bool HasIcon { get; set; } = true;

    public bool HasMinimizeButton { get; set; } = true;

    public bool HasMaximizeButton { get; set; } = true;

    public bool HasCloseButton { get; set; } = true;

    public bool CloseByEscape { get; set; }
}
