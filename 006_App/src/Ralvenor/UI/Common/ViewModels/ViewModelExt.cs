using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ralvenor.Localization;

namespace Ralvenor.UI.Common.ViewModels;

#nullable enable

/// <summary>
/// Base of every view model: property change, the window data of its view, texts scoped to its own
/// type, and the close request the view listens to.
/// </summary>
public class ViewModelExt : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raised by Close; the view showing this view model closes its window.
    /// </summary>
    public event EventHandler? Closed;

    public ViewModelExt()
    {
        ViewModelLocalizer = new ViewModelLocalizer(GetType());
        // A language switch refreshes every text the view shows. The handler holds the view model
        // weakly, so a view model nothing uses any more can still be collected.
        var self = new WeakReference<ViewModelExt>(this);
        PropertyChangedEventHandler? handler = null;
        handler = (_, _) =>
        {
            if (self.TryGetTarget(out var vm))
                vm.RefreshAll();
            else
                Localizer.Instance.PropertyChanged -= handler;
        };
        Localizer.Instance.PropertyChanged += handler;
    }

    /// <summary>
    /// Title, size and buttons of the window that shows this view model.
    /// </summary>
    public ViewData ViewData { get; } = new();

    /// <summary>
    /// Texts of this view model; the scope is the view model's own type name.
    /// </summary>
    public ViewModelLocalizer ViewModelLocalizer { get; }

    /// <summary>
    /// The window title: the view data's title unless a view model builds its own.
    /// </summary>
    public string Title => BuildTitle();

    public virtual bool IsHidden => false;

    protected virtual string BuildTitle() => ViewData.Title;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);

    protected bool SetAndRaise<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// Tells the view that every property changed (an empty name means all).
    /// </summary>
    public virtual void RefreshAll()
    {
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Asked before the view closes the window; false keeps it open.
    /// </summary>
    public virtual Task<bool> RequestClose() => Task.FromResult(true);

    /// <summary>
    /// Set by Close, so a view shown after the close ends at once.
    /// </summary>
    public bool IsClosed { get; private set; }

    public void Close()
    {
        IsClosed = true;
        Closed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// A view model shown as a dialog that closes with a result.
/// </summary>
public class ViewModelExt<TResult> : ViewModelExt
{
    public TResult DialogResult { get; set; } = default!;

    public void Close(TResult result)
    {
        DialogResult = result;
        Close();
    }
}
