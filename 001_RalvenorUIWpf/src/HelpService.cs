/*
 * Opens compiled help files from WPF through the Windows Forms Help API, which needs a Forms
 * control as its owner. One hidden form is created up front, serves every call and is released on
 * Dispose.
 */
using Ralvenor.UI.Common.Abstractions;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using FormsHelp = System.Windows.Forms.Help;
using FormsHelpNavigator = System.Windows.Forms.HelpNavigator;

namespace Ralvenor.UI.Wpf;

public class HelpService : IHelpService, IDisposable
{
    /// <summary>
    /// Never shown; it only fills the parent-control argument that FormsHelp.ShowHelp requires.
    /// </summary>
    private readonly System.Windows.Forms.Form _fakeForm;

    public HelpService() 
    { 
        _fakeForm = new System.Windows.Forms.Form();
    }

    public async Task ShowHelp(string helpFileName, string topicName)
    {
        await Dispatcher.CurrentDispatcher.InvokeAsync(() => FormsHelp.ShowHelp(_fakeForm, helpFileName, FormsHelpNavigator.Topic, topicName));
    }

    public async Task ShowHelp(string helpFileName)
    {
        await Dispatcher.CurrentDispatcher.InvokeAsync(() => FormsHelp.ShowHelp(_fakeForm, helpFileName));
    }
    public void Dispose() => _fakeForm?.Dispose();
}
