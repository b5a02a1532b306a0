/*
 * Implements the dialog service for WPF. File and folder pickers are built on the Win32 and
 * Windows Forms dialogs. Message boxes hand message, title, icon, buttons and owner handle to the
 * question handler of the injected UI interaction object. The synchronous Show blocks on ShowAsync
 * run on a pool thread, while ShowV2 calls the handler's own synchronous method. Picker results
 * are pairs of whether the user confirmed and the chosen paths, or an empty value on cancel.
 */
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MileRex.Model.Shared.UIInteraction;
using System.Windows.Threading;

using MessageBoxButton = MileRex.Model.Shared.MessageBox.MessageBoxButton;

namespace Ralvenor.UI.Wpf;

public class MessageBoxService : IMessageBox
{
    private readonly UIInteractionClass _uIInteraction;
    public MessageBoxService(UIInteractionClass uIInteraction)
    {
        _uIInteraction = uIInteraction;
    }
    /// <summary>
    /// Unless a full filter is given, one is built from prefix and extension: for ext "csv" and
    /// prefix "Data" the filter is "Data Files (*.csv)|*.csv".
    /// </summary>
    public async Task<KeyValuePair<bool, string[]>> BrowseFileAsync(
        string ext,
        string commentPrefix,
        bool checkFileExists,
        string defaultFileName,
        bool multiselect,
        string title,
        string filter = "")
    {
        var dlg = new Microsoft.Win32.OpenFileDialog()
        {
            DefaultExt = $"*.{ext}",
            Filter = string.IsNullOrEmpty(filter) ? $"{commentPrefix} Files (*.{ext})|*.{ext}" : filter,
            CheckFileExists = checkFileExists,
            Multiselect = multiselect
        };
        if (!string.IsNullOrEmpty(title))
        {
            dlg.Title = title;
        }

        if (!string.IsNullOrEmpty(defaultFileName))
        {
            // A relative or bare default name is ignored entirely; only a rooted path preselects
            // the file and opens the dialog in its folder.
            var isPathRooted = System.IO.Path.IsPathRooted(defaultFileName);
            if (isPathRooted)
            {
                dlg.FileName = defaultFileName;
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(defaultFileName);
            }
        }
        bool res = await Dispatcher.CurrentDispatcher
            .InvokeAsync(() => dlg.ShowDialog() == true);
        // On cancel the second item is an empty array, never null.
        return new KeyValuePair<bool, string[]>(res, res ? dlg.FileNames : new string[] { });
    }
    public async Task<KeyValuePair<bool, string>> BrowseFolderAsync(string defaultFolder, string description = "Выбор каталога", bool showNewFolderButton = true)
    {
        // The Forms dialog is disposable, so the using declaration releases it when the method
        // returns.
        using var dlg = new FolderBrowserDialog()
        {
            Description = description
        };

        // A relative default folder is ignored and the dialog opens at its own start location.
        if (System.IO.Path.IsPathRooted(defaultFolder))
        {
            dlg.SelectedPath = defaultFolder;
        }
        dlg.ShowNewFolderButton = showNewFolderButton;

        bool result = await Dispatcher.CurrentDispatcher
            .InvokeAsync(() => dlg.ShowDialog() == DialogResult.OK);

        return new KeyValuePair<bool, string>(result, result ? dlg.SelectedPath : string.Empty);
    }

    public MessageBoxButton? Show(
        ViewModelExt owner,
        string message,
        string title,
        Model.Shared.Enums.MessageBoxIcon icon,
        IntPtr ownerHandle,
        params MessageBoxButton[] buttons)
    {
        // Blocks the caller until the user answers; the box is asked from a pool thread, so its
        // awaits do not resume on the blocked caller's context.
        return Task.Run(() => ShowAsync(owner, message, title, icon, ownerHandle, buttons)).GetAwaiter().GetResult();
    }
    public MessageBoxButton? Show(string message, string title, Model.Shared.Enums.MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
    {
        return Show(null, message, title, icon, ownerHandle, buttons);
    }

    public async Task<MessageBoxButton?> ShowAsync(ViewModelExt owner, string message, string title, Model.Shared.Enums.MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
    {
        // Each call requests Cancel as the default button, whatever buttons are passed.
        var result = await _uIInteraction.UserQuestionsHandler.AskUserNewAsync(
            message,
            title,
            icon,
            buttons.ToList(),
            false,
            ownerHandle,
            defaultButton: MessageBoxButton.Cancel);

        return result;
    }
    public async Task<MessageBoxButton?> ShowAsync(string message, string title, Model.Shared.Enums.MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
    {
        return await ShowAsync(null, message, title, icon, ownerHandle, buttons);
    }

    public async Task<bool> ShowResultWithConfirmAsync(
        string resultMessage,
        string title,
        string confirmMessage,
        Action action,
        ViewModelExt owner)
    {
        return await _uIInteraction.UserQuestionsHandler.ShowResultWithConfirmAsync(resultMessage, title, confirmMessage, action, owner);
    }

    /// <summary>
    /// The -1 width defaults mark an unset bound and are forwarded unchanged.
    /// </summary>
    public async Task<MessageBoxButton?> ShowV2Async(string message, string messageTitle, string title, Model.Shared.Enums.MessageBoxIcon icon, IntPtr ownerHandle, int minWidth = -1, int maxWidth = -1, params MessageBoxButton[] buttons)
    {
        return await _uIInteraction.UserQuestionsHandler.AskUserV2Async(
            message,
            messageTitle,
            title,
            icon,
            buttons.ToList(),
            false,
            ownerHandle,
            defaultButton: MessageBoxButton.Cancel,
            minWidth: minWidth,
            maxWidth: maxWidth
        );
    }

    /// <summary>
    /// Unlike Show, this synchronous path does not wrap the async call in Task.Run; it calls the
    /// handler's synchronous AskUserV2 directly.
    /// </summary>
    public MessageBoxButton? ShowV2(string message, string messageTitle, string title, Model.Shared.Enums.MessageBoxIcon icon, IntPtr ownerHandle, int minWidth = -1, int maxWidth = -1, params MessageBoxButton[] buttons)
    {
        return _uIInteraction.UserQuestionsHandler.AskUserV2(
            message,
            messageTitle,
            title,
            icon,
            buttons.ToList(),
            false,
            ownerHandle,
            defaultButton: MessageBoxButton.Cancel,
            minWidth: minWidth,
            maxWidth: maxWidth
        );
    }
}
