using System;
using System.Reflection;
using System.Threading;
using MileRex.Model.Shared;

namespace Tests.Engine;

/// <summary>
/// A progress view that, as a window does, takes a moment to load, and tells whether it was
/// hidden while still open; Manager is a window manager that opens it.
/// </summary>
internal class SlowSplash : IWindowView
{
    private readonly DateTime _loaded = DateTime.Now.AddSeconds(1);
    private bool _closed;

    public SlowSplash()
    {
        // The starters wait for the view on a pool thread; with few cores that wait would hold
        // back the pool threads the rest of the starter needs.
        ThreadPool.GetMinThreads(out var workers, out var ports);
        ThreadPool.SetMinThreads(Math.Max(workers, 8), ports);
    }

    public bool HiddenWhileOpen { get; private set; }

    public bool IsFormLoaded => DateTime.Now >= _loaded;

    public bool IsFormShownInMainThread => IsFormLoaded;

    public void Hide() => HiddenWhileOpen = !_closed;

    public void Dispose() => _closed = true;

    public IWindowManager Manager()
    {
        var manager = DispatchProxy.Create<IWindowManager, ManagerProxy>();
        ((ManagerProxy)(object)manager).View = this;
        return manager;
    }

    public class ManagerProxy : DispatchProxy
    {
        public IWindowView View { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(IWindowManager.Get) ? View : throw new NotSupportedException(targetMethod.Name);
    }
}
