/*
 * Declares the asynchronous dialogs a view model can ask for: choice of files or a folder, message
 * boxes showing a chosen set of buttons, and a result message followed by a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MileRex.Model.Shared.MessageBox;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.ViewModels;

namespace Ralvenor.UI.Common.Abstractions;

/// <summary>
/// Message boxes and file and folder choice for view models.
/// </summary>
public interface IMessageBox
{
    Task<KeyValuePair<bool, string[]>> BrowseFileAsync(string ext, string commentPrefix, bool checkFileExists, string defaultFileName, bool multiselect, string title, string filter = "");

    /// <summary>
    /// The default description is fixed Russian text, not taken from the text tables.
    /// </summary>
    Task<KeyValuePair<bool, string>> BrowseFolderAsync(string defaultFolder, string description = "Выбор каталога", bool showNewFolderButton = true);

    Task<MessageBoxButton?> ShowAsync(ViewModelExt owner, string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons);

    Task<MessageBoxButton?> ShowAsync(string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons);

    Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage, Action action, ViewModelExt viewModel);

    /// <summary>
    /// Because buttons is a params array after two optional widths, listing buttons without
    /// building an array needs both widths written first, e.g. -1, -1.
    /// </summary>
    Task<MessageBoxButton?> ShowV2Async(string message, string messageTitle, string title, MessageBoxIcon icon, IntPtr ownerHandle, int minWidth = -1, int maxWidth = -1, params MessageBoxButton[] buttons);
}
