using System;

namespace MileRex.Model.Shared;

/// <summary>
/// A view opened by name through the window manager; disposing it closes it.
/// </summary>
public interface IWindowView : IDisposable
{
    bool IsFormLoaded { get; }

    bool IsFormShownInMainThread { get; }

    void Hide();
}
