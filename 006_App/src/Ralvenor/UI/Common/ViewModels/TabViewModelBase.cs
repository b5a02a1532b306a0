namespace Ralvenor.UI.Common.ViewModels;

/// <summary>
/// A page of a tab control; the owner selects one tab at a time.
/// </summary>
public class TabViewModelBase : ViewModelExt
{
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetAndRaise(ref _isSelected, value);
    }
}
