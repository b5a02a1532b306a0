/*
 * View model behind the message box windows; its dialog result is the button the user picked.
 * Prepare must run before the box is shown. It stores the texts and icon, turns the button list
 * into localized button view models with tab order and default flags, and sets the startup
 * position and width bounds. Buttons close the dialog with their own value through
 * ButtonActionCommand, and the close command closes it with Cancel.
 */
using Ralvenor.Model.Shared.Enums;
using MileRex.Model.Shared.MessageBox;
using Ralvenor.UI.Common.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvenor.UI.Common.Commands;

using MessageBoxButton = MileRex.Model.Shared.MessageBox.MessageBoxButton;

namespace Ralvenor.UI.Wpf;

public sealed class MessageBoxViewModel : ViewModelExt<MessageBoxButton?>
{
    public string DialogTitle { get; private set; }
    public string MessageTitle { get; private set; }
    public string Message { get; private set; }
    public MessageBoxIcon Icon { get; private set; }

    public int MinWidth { get; private set; }

    public int MaxWidth { get; private set; }

    public bool HasIcon => Icon != MessageBoxIcon.None;
    public bool HasMessageTitle => !string.IsNullOrWhiteSpace(MessageTitle);

    public List<MessageBoxButton> Buttons { get; private set; } = new();
    public string IconPath { get; private set; } = string.Empty;
    public WindowStartupLocation WindowStartupLocation { get; set; }

    public List<MessageBoxButtonViewModel> Actions { get; set; } = new();


    public MessageBoxViewModel() : base()
    {
        ViewData.SizeToContent = true;
        ViewData.CanResize = false;
        ViewData.HasMinimizeButton = false;
        ViewData.HasMaximizeButton = false;
        ViewData.HasIcon = false;
        ViewData.CloseByEscape = true;
    }

    public void Prepare(
        string title,
        string message,
        MessageBoxIcon icon,
        List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton = MessageBoxButton.Ok,
        StartupPosition startupPosition = StartupPosition.CenterOwner)
    {
        Prepare(title, string.Empty, message, icon, buttons, defaultButton, startupPosition, -1, -1);
    }
    public void Prepare(
        string title,
        string messageTitle,
        string message,
        MessageBoxIcon icon,
        List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton = MessageBoxButton.Ok,
        StartupPosition startupPosition = StartupPosition.CenterOwner,
        int minWidth = -1,
        int maxWidth = -1
    )
    {
        // Cancel stays the result unless a button later closes the box with another value.
        DialogResult = MessageBoxButton.Cancel;
        // A null or empty list becomes a single Ok button, so the box always has at least one
        // button.
        if (buttons == null || buttons.Count == 0)
            buttons = new List<MessageBoxButton>() { MessageBoxButton.Ok };

        DialogTitle = title;
        MessageTitle = messageTitle;
        Message = message;
        Icon = icon;
        // The icon file name is the enum name, for example Warning gives
        // "Images/MessageBoxV2/PRILEDOR/Warning.png".
        IconPath = $"Images/MessageBoxV2/{"PRILEDOR"}/{Icon}.png";

        // tabIndex is incremented inside the Select lambda, so the indexes follow a single
        // enumeration by ToList; for Yes, No, Cancel they are 0, 1, 2.
        int tabIndex = 0;
        var buttonsViewModel = buttons.Select(b => new MessageBoxButtonViewModel
        {
            Button = b,
            Text = ViewModelLocalizer.GetValue(b.ToString()),
            TabIndex = tabIndex++
        }).ToList();
        // The default falls back from defaultButton to Ok to Yes: with default Cancel and buttons
        // Yes and No, Yes is marked. If nothing matches, no button is default; duplicates of a
        // matching value are all marked.
        var defaultButtons = buttonsViewModel.Where(m => m.Button == defaultButton);
        if (!defaultButtons.Any())
        {
            defaultButtons = buttonsViewModel.Where(m => m.Button == MessageBoxButton.Ok);
        }
        if (!defaultButtons.Any())
        {
            defaultButtons = buttonsViewModel.Where(m => m.Button == MessageBoxButton.Yes);
        }
        foreach (var button in defaultButtons)
        {
            button.IsDefault = true;
        }
        Actions = buttonsViewModel;

        if (startupPosition == StartupPosition.CenterScreen)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        else
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        // -1 means unset, so a box given no bounds is 250 to 500 wide.
        this.MinWidth = minWidth != -1 ? minWidth : 250;
        this.MaxWidth = maxWidth != -1 ? maxWidth : 500;
    }



    /// <summary>
    /// Falls back to the icon name, such as "Warning", when the title is null.
    /// </summary>
    protected override string BuildTitle() => DialogTitle ?? $"{Icon}";

    /// <summary>
    /// Parameters that are not a MessageBoxButton are ignored and the box stays open.
    /// </summary>
    public void ButtonAction(object parameter)
    {
        if (parameter is MessageBoxButton button)
        {
            Close(button);
        }
    }
    public ICommand ButtonActionCommand => new RelayCommand(m => ButtonAction(m));
        

    public async Task CloseButtonClickAsync()
    {
        // Close runs on a pool thread, with Cancel as the result.
        await Task.Run(() => Close(MessageBoxButton.Cancel));
    }
    public async void RunCloseButtonClickAsync()
    {
        await this.CloseButtonClickAsync();
    }
    public ICommand CloseButtonClickCommand => new RelayCommand(m => RunCloseButtonClickAsync());
}
