/*
 * Gives the view a test panel for one installed product: most properties read and write straight
 * through to the wrapped ProgramInfoFull and raise change notices. The constructor also builds two
 * update lists, every update and those that start from the installed version, and preselects the
 * first applicable one. Each action method builds a FenmeBexMain, sets a window handle on it where
 * needed, and awaits one call with paths or ids read from the model. The commands at the bottom
 * only forward to these methods. ProgramHasErrors stays false until CheckProgramAsync has stored a
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.MessageBox;
using FenmeBex.Model;
using ElriLia.Model.Shared.ProgramInfo;

namespace ElriLia.ViewModel;

/// <summary>
/// Test panel view model for one installed product. It wraps a ProgramInfoFull and runs each action
/// through a fresh FenmeBexMain.
/// </summary>
public class ProgramInfoFullViewModel : ViewModelExt
{
    #region Data

    /// <summary>
    /// Shared backing model; every pass-through property below reads and writes this instance, so
    /// edits reach the caller's object.
    /// </summary>
    private readonly ProgramInfoFull _programInfoFull;
    private readonly IWindowManager _windowManager;

    private ObservableCollection<UpdateItemViewModel> _updateItems;
    private ObservableCollection<UpdateItemViewModel> _updateItemsAvail;
    private UpdateItemViewModel _selectedUpdate;

    /// <summary>
    /// Stays null until CheckProgramAsync completes without the error key, which keeps
    /// ProgramHasErrors false until then.
    /// </summary>
    private IEnumerable<ICheckVerError> _checkVerErrors;
    /// <summary>
    /// Owner handle captured at construction, used by the actions that do not take a handle from
    /// the command parameter.
    /// </summary>
    private readonly IntPtr _windowHandle;

    #endregion

    public ProgramInfoFullViewModel(ProgramInfoFull programInfoFull, IWindowManager windowManager, IntPtr windowHandle)
    {
        _windowManager = windowManager;
        _programInfoFull = programInfoFull;
        // A null AvailableUpdates becomes an empty list, so both collections always exist.
        _updateItems = new ObservableCollection<UpdateItemViewModel>(_programInfoFull.AvailableUpdates?.Select(m => new UpdateItemViewModel(m)) ?? Array.Empty<UpdateItemViewModel>());
        // Reads InstalledVersion from _programInfoFull, so the model must be assigned first.
        // Example: installed "1.2" with updates from "1.1" and "1.2" keeps only the "1.2" entry;
        // the match ignores case.
        _updateItemsAvail = new ObservableCollection<UpdateItemViewModel>(_updateItems.Where(m => string.Equals(m.VersionFrom, this.InstalledVersion, StringComparison.OrdinalIgnoreCase)));
        // Null when no update starts from the installed version, which makes IsUpdateAvailable
        // false.
        this.SelectedUpdate = _updateItemsAvail.FirstOrDefault();
        _windowHandle = windowHandle;
    }

    #region Props

    public string ProgramName
    {
        get => _programInfoFull.ProgramNameRu;
        set
        {
            _programInfoFull.ProgramNameRu = value;
            this.RaisePropertyChanged(nameof(ProgramName));
        }
    }

    public string ProgramId
    {
        get => _programInfoFull.ProgramId;
        set
        {
            _programInfoFull.ProgramId = value;
            this.RaisePropertyChanged(nameof(ProgramId));
        }
    }

    public string ProgramMask
    {
        get => _programInfoFull.ProgramMask;
        set
        {
            _programInfoFull.ProgramMask = value;
            this.RaisePropertyChanged(nameof(ProgramMask));
        }
    }

    public string InstalledVersion
    {
        get => _programInfoFull.InstalledVersion;
        set
        {
            _programInfoFull.InstalledVersion = value;
            this.RaisePropertyChanged(nameof(InstalledVersion));
        }
    }

    public string LatestAvailableVersion
    {
        get => _programInfoFull.LatestAvailableVersion;
        set
        {
            _programInfoFull.LatestAvailableVersion = value;
            this.RaisePropertyChanged(nameof(LatestAvailableVersion));
        }
    }

    /// <summary>
    /// Only the updates whose VersionFrom equals the installed version, filtered once in the
    /// constructor.
    /// </summary>
    public ObservableCollection<UpdateItemViewModel> AvailableUpdatesForVer
    {
        get => _updateItemsAvail;
        set => this.SetAndRaise(ref _updateItemsAvail, value);
    }

    public ObservableCollection<UpdateItemViewModel> AvailableUpdates
    {
        get => _updateItems;
        set => this.SetAndRaise(ref _updateItems, value);
    }

    public string InstalledPath
    {
        get => _programInfoFull.InstalledPath;
        set
        {
            _programInfoFull.InstalledPath = value;
            this.RaisePropertyChanged(nameof(InstalledPath));
        }
    }

    public string DefaultInstallPath
    {
        get => _programInfoFull.DefaultInstallPath;
        set
        {
            _programInfoFull.DefaultInstallPath = value;
            this.RaisePropertyChanged(nameof(DefaultInstallPath));
        }
    }

    public bool IsDistribAvailable => !string.IsNullOrEmpty(this.LatestAvailableVersion);

    /// <summary>
    /// True only when an applicable update exists and one is selected.
    /// </summary>
    public bool IsUpdateAvailable => this.AvailableUpdatesForVer.Any() && this.SelectedUpdate is not null;

    public bool IsProgramInstalled => _programInfoFull.IsProgramInstalled;

    public bool ProgramHasErrors => _checkVerErrors is not null && _checkVerErrors.Any();

    public UpdateItemViewModel SelectedUpdate
    {
        get => _selectedUpdate;
        set
        {
            this.SetAndRaise(ref _selectedUpdate, value);
            // IsUpdateAvailable depends on the selection, so the view is told to re-read it on
            // each change.
            this.RaisePropertyChanged(nameof(IsUpdateAvailable));
        }
    }

    #endregion

    /// <summary>
    /// Every action gets its own FenmeBexMain, so no handle or state carries over from one action
    /// to the next.
    /// </summary>
    private FenmeBexMain BuildToolsMain()
    {
        var fenmeBex = new FenmeBexMain(_windowManager, true);

        return fenmeBex;
    }

    /// <summary>
    /// Action methods are async void: the command's delegate returns at the first await, and the
    /// caller cannot await completion.
    /// </summary>
    public async void InstallProgramAsync()
    {
        // A fresh install uses the default install path, not InstalledPath.
        await this.BuildToolsMain().InstallProgramAsync(this.ProgramId, this.DefaultInstallPath);
    }

    public async void StationSetupAsync()
    {
        await this.BuildToolsMain().StationSetupAsync(this.InstalledPath, this.ProgramName);
    }

    public async void UpdateProgramAsync()
    {
        // Passes the model item wrapped by the selected update view model.
        await this.BuildToolsMain().UpdateProgramAsync(this.InstalledPath, this.SelectedUpdate.UpdateItem);
    }

    public async void AutoRenewProgramAsync(object obj)
    {
        // The command parameter is unboxed as an IntPtr; a null parameter becomes a zero handle.
        nint handle = obj is not null ? (IntPtr)obj : 0;

        FenmeBexMain priledor = this.BuildToolsMain();
        priledor.SetApplicationHandle(handle);
        await priledor.AutoRenewAsync(this.InstalledPath, 256);
    }

    /// <summary>
    /// Same call as AutoRenewProgramAsync, but the owner is the handle captured at construction
    /// instead of the command parameter.
    /// </summary>
    public async void CheckAutoRenewProgramAsync()
    {
        FenmeBexMain priledor = this.BuildToolsMain();
        priledor.SetApplicationHandle(_windowHandle);
        await priledor.AutoRenewAsync(this.InstalledPath, 256);
    }

    public async void CheckProgramAsync()
    {
        var (key, value) = await this.BuildToolsMain().CheckProgramAsync(this.InstalledPath);
        // Key 1 is the error path: it shows the messages gathered by ResultMessagesHandler and
        // leaves _checkVerErrors unchanged.
        if (key == 1)
        {
            await _windowManager.UiInteraction.UserQuestionsHandler.AskUserNewAsync($"Ошибка:{Environment.NewLine}{string.Join(Environment.NewLine, _windowManager.UiInteraction.ResultMessagesHandler.Messages)}", "Ошибка", MessageBoxIcon.Error, new List<MessageBoxButton> { MessageBoxButton.OK }, false, _windowHandle, MessageBoxButton.Cancel);
        }
        else
        {
            // Stores the errors so ProgramHasErrors reflects the latest successful check.
            _checkVerErrors = value;
            // Joins each error's GetMessage text with newlines, or shows a fixed text when the
            // list is empty.
            await _windowManager.UiInteraction.UserQuestionsHandler.AskUserNewAsync($"Результат:{Environment.NewLine}{(_checkVerErrors.Any() ? string.Join(Environment.NewLine, _checkVerErrors.Select(m => m.GetMessage())) : "Ошибок не найдено")}", "Результат", MessageBoxIcon.Information, new List<MessageBoxButton> { MessageBoxButton.OK }, false, _windowHandle, MessageBoxButton.Cancel);
        }

        // Raised on both paths so the view re-reads ProgramHasErrors.
        this.RaisePropertyChanged(nameof(ProgramHasErrors));
    }

    public async void DeleteProgramAsync()
    {
        await this.BuildToolsMain().DeleteProgramAsync(this.InstalledPath);
    }

    public async void DownloadVersionsInfoAsync()
    {
        // Example: InstalledPath "C:\P" gives "C:\P\tmp\Versions.ini".
        await this.BuildToolsMain().DownloadVersionsInfoAsync(Path.Combine(this.InstalledPath, "tmp", "Versions.ini"));
    }

    public async void RepairProgramAsync()
    {
        await this.BuildToolsMain().RepairProgramAsync(this.InstalledPath);
    }

    public async void AutoRenewSetupAsync()
    {
        await this.BuildToolsMain().AutoRenewSetupAsync(this.InstalledPath);
    }

    public async void SupportRequestAsync()
    {
        await this.BuildToolsMain().SupportRequestAsync(this.InstalledPath, string.Empty, 0);
    }

    public async void NewsAsync()
    {
        await this.BuildToolsMain().NewsShowForProgramAsync(this.InstalledPath, "Тестовый заголовок новостей", false, IntPtr.Zero);
    }

    public async void ShowSplashAsync()
    {
        // One instance is kept for the whole sequence, so every progress and status call targets
        // the splash this instance showed.
        FenmeBexMain elrilia = this.BuildToolsMain();

        await elrilia.SplashShowAsync(this.ProgramName, this.ProgramId, "Test status", 10000, true);

        // Steps progress from 1 to 100 with a 50 ms pause each, about five seconds in all,
        // updating the status text at each step.
        for (int i = 1; i <= 100; i++)
        {
            await elrilia.SplashProgressAsync(i);
            await elrilia.SplashStatusAsync($"Test status {i}");

            await Task.Delay(50);
        }
    }

    public async void ShowAboutBoxAsync()
    {
        FenmeBexMain priledor = this.BuildToolsMain();
        priledor.SetApplicationHandle(_windowHandle);
        await priledor.AboutBox2Async(this.ProgramName, this.ProgramId, this.InstalledVersion, "2022-2026", "support@vendor.example", "", 0);
    }

    public async void MessageBoxAsync(object obj)
    {
        // Same unboxing as AutoRenewProgramAsync: null gives a zero owner handle.
        nint handle = obj is not null ? (IntPtr)obj : 0;

        await _windowManager.UiInteraction.UserQuestionsHandler.InformationAsync($"Test message for {ProgramName} Test message for {ProgramName} Test message for {ProgramName}", "Информация", handle);
    }

    public async void BuildDistribAsync()
    {
        FenmeBexMain priledor = this.BuildToolsMain();
        priledor.SetApplicationHandle(_windowHandle);
        // Output folder is the downloads install folder joined with "Testing" and the ProgramId.
        await priledor.BuildDistribAsync(this.InstalledPath, Path.Combine(IOHelperShared.GetDownloadsRalvenorInstFolder(), "Testing", this.ProgramId));
    }

    /// <summary>
    /// Private, but reachable from the view through AuditProgramStartCommand.
    /// </summary>
    private async void AuditProgramStart()
    {
        await this.BuildToolsMain().AuditProgramStart(this.InstalledPath);
    }

    /// <summary>
    /// Private, but reachable from the view through AuditProgramEndCommand.
    /// </summary>
    private async void AuditProgramEnd()
    {
        await this.BuildToolsMain().AuditProgramEnd(this.InstalledPath);
    }

    #region Commands

    /// <summary>
    /// Each command getter builds a new RelayCommand on every read and passes only an execute
    /// delegate.
    /// </summary>
    public ICommand InstallProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.InstallProgramAsync();
            });
        }
    }

    public ICommand StationSetupCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.StationSetupAsync();
            });
        }
    }

    public ICommand UpdateProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.UpdateProgramAsync();
            });
        }
    }

    public ICommand AutoRenewProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                // Forwards the command parameter so the view can supply the owner window handle.
                this.AutoRenewProgramAsync(m);
            });
        }
    }

    public ICommand CheckAutoRenewProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.CheckAutoRenewProgramAsync();
            });
        }
    }

    public ICommand CheckProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.CheckProgramAsync();
            });
        }
    }

    public ICommand DeleteProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.DeleteProgramAsync();
            });
        }
    }

    public ICommand DownloadVersionsInfoCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.DownloadVersionsInfoAsync();
            });
        }
    }

    public ICommand RepairProgramCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.RepairProgramAsync();
            });
        }
    }

    public ICommand AutoRenewSetupCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.AutoRenewSetupAsync();
            });
        }
    }

    public ICommand SupportRequestCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.SupportRequestAsync();
            });
        }
    }

    public ICommand NewsCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.NewsAsync();
            });
        }
    }

    public ICommand ShowSplashCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.ShowSplashAsync();
            });
        }
    }

    public ICommand AboutBoxCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.ShowAboutBoxAsync();
            });
        }
    }

    public ICommand MessageBoxCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                // Forwards the command parameter as the message box owner handle.
                this.MessageBoxAsync(m);
            });
        }
    }

    public ICommand BuildDistribCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.BuildDistribAsync();
            });
        }
    }

    public ICommand AuditProgramStartCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.AuditProgramStart();
            });
        }
    }

    public ICommand AuditProgramEndCommand
    {
        get
        {
            return new RelayCommand(m =>
            {
                this.AuditProgramEnd();
            });
        }
    }
    #endregion
}
