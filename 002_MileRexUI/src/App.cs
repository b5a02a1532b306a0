using System;
using System.Reflection;
using System.Windows;
using MileRex.Model.Shared.InstallationData;
using MileRex.ViewModels;
using Ralvenor.Localization;
using Ralvenor.UI.Common;
using Ralvenor.UI.Wpf;

namespace MileRex.UI;

/// <summary>
/// The setup program: the wizard for the distribution or the installed program in its own folder.
/// Exits with 0 when the run left no error message, otherwise 1.
/// </summary>
public static class App {
    [STAThread]
    public static int Main() {
        Prepare();

        var setupProgramInfo = new SetupProgramInfo(AppContext.BaseDirectory);
        setupProgramInfo.Load();

        return new Starter().Start(setupProgramInfo, null, null, IntPtr.Zero, out _) ? 0 : 1;
    }

    /// <summary>
    /// Readies the windows and their texts: the company resources, the text tables of the wizard,
    /// of the program model (ElriLia.Model.Shared) and of the given assemblies, the saved language. The tools library's WPF host calls it too,
    /// in a program that may run a WPF application of its own.
    /// </summary>
    public static void Prepare(params Assembly[] textAssemblies) {
        // The windows look the app-wide Window style up as they are built. An application made here
        // is not run: the wizard's dialog runs its own loop, and no closed window shuts it down.
        var application = Application.Current ?? new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = WindowExtension.CompanyResourcesUri });

        Localizer.Instance.AddAssemblies([typeof(MainViewModel).Assembly, typeof(MessageBoxViewModel).Assembly, typeof(SetupProgramInfo).Assembly, .. textAssemblies]);
        Localizer.Instance.SetDefaultAssembly(typeof(MainViewModel).Assembly.GetName().Name);
        LanguageSelectorHelper.RestoreSelectedLanguage();
    }
}
