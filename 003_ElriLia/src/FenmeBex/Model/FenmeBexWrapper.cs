namespace FenmeBex.Model;

using System.Runtime.CompilerServices;
using MileRex.Model.Shared;
using MileRex.Model.Shared.ElriLiaWrappers;
using System;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// FenmeBex wrapper for .net DLL file.
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = false)]
public class FenmeBexWrapper : IElriLiaWrapper, IDisposable
{

	/// <summary>
	/// Refers to the shared singleton, not to an instance owned by this wrapper.
	/// </summary>
	private readonly FenmeBexMain _fenmeBexMain;

	/// <summary>
	/// Application settings file name.
	/// </summary>
	public string FileName => _fenmeBexMain.FileName;


	/// <summary>
	/// Call the specified number of external windows from the instance.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public FenmeBexWrapper(IWindowManager windowManager)
	{
		// Every wrapper shares the one FenmeBexMain instance, and each construction calls Init
		// again with its own window manager.
		_fenmeBexMain = FenmeBexMain.Instance;
		_fenmeBexMain.Init(windowManager: windowManager);
	}

	/// <summary>
	/// Displays the About form
	/// </summary>
	/// <param name="aProgramName">The name of the program</param>
	/// <param name="aProgramVersion">Program version</param>
	/// <param name="aDevelopYears">Development years</param>
	/// <param name="aSupportEMail">Support mail</param>
	/// <param name="aDevelopers">Developer names</param>
	/// <param name="AboutBoxColor">The default color code. If the default color is specified, we use it. </param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public async void AboutBox(string aProgramName, string aProgramVersion, string aDevelopYears, string aSupportEMail, string aDevelopers,
		uint AboutBoxColor)
	{
		// This is async void, so the caller gets control back at the first await and cannot
		// observe completion or failure. An exception escaping here would be raised on the
		// synchronization context and could end the process, so every exception is caught.
		try
		{
			await _fenmeBexMain.AboutBoxAsync(aProgramName, aProgramVersion, aDevelopYears, aSupportEMail, aDevelopers, AboutBoxColor);
		}
		catch (Exception ex)
		{
			// Only the message is logged, at debug level. The stack trace is dropped, and the
			// caller is never told of the failure.
			NLogger.LogDebug("Error processing credits dialog: {ErrorMessage}", ex.Message);
		}
	}

	/// <summary>
	/// Checks if the application is running and updates the specified set of settings.
	/// </summary>
	/// <returns>
	/// <para>1: Window opened and forced to top</para>
	/// <para>0: If not active</para>
	/// <para>negative value: If there is an error</para>
	/// <para>-10: There is no system setup file everywhere.</para>
	/// </returns>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public int AutoRenewEx(string programPath, uint flags)
	{
		try
		{
			// The engine call runs on a thread-pool thread and is then waited on. If it awaits
			// anything, it does not try to resume on the caller's UI synchronization context, so
			// the blocking wait cannot deadlock there. GetAwaiter().GetResult() rethrows the
			// original exception rather than an AggregateException.
			return Task.Run(() => _fenmeBexMain.AutoRenewAsync(programPath, flags)).GetAwaiter().GetResult();
		}
		catch (Exception ex)
		{
			NLogger.LogDebug("Error auto-updating program file: {ErrorMessage}", ex.Message);
			// int.MinValue lies outside the documented codes (1, 0, -10) and is still negative, so
			// callers that treat any negative value as an error also catch this case.
			return int.MinValue;
		}
	}

	/// <summary>
	/// Displays news from a file.
	/// </summary>
	/// <param name="fileName">The file to be read</param>
	/// <param name="caption">Header bar text to display</param>
	/// <param name="aOemToAnsi">Code conversion</param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public async void NewsShow(string fileName, string caption, bool aOemToAnsi)
	{
		// Same async void pattern as AboutBox: the viewer may still be open after this method
		// returns, and errors are only logged.
		try
		{
			await _fenmeBexMain.NewsShowAsync(fileName, caption, aOemToAnsi, IntPtr.Zero);
		}
		catch (Exception ex)
		{
			NLogger.LogDebug("Error viewing news file: {ErrorMessage}", ex.Message);
		}
	}

	/// <summary>
	/// Closes the splash window.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SplashHide() => _fenmeBexMain.SplashHide();

	/// <summary>
	/// Increase the splash progress bar to the specified percentage (max 100).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SplashProgress(int progress) => _fenmeBexMain.SplashProgress(progress);

	/// <summary>
	/// Increase the splash progress bar to the specified percentage (max 100).
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SplashProgressSync(int progress) => _fenmeBexMain.SplashProgressSync(progress);

	/// <summary>
	/// Prepares initial directories for FenmeBex.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ToolsStartup() => _fenmeBexMain.ToolsStartup();

	/// <summary>
	/// Displays the splash screen asynchronously.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public async void SplashShowAsync(string programName, int showMiliseconds, bool showStatusPanel)
	{
		// Returns before the splash is shown. Calling SplashStatus or SplashVisible right after
		// this may run before the window exists.
		try
		{
			await _fenmeBexMain.SplashShowAsync(programName, "", showMiliseconds, showStatusPanel);
		}
		catch (Exception ex)
		{
			NLogger.LogDebug("Error viewing splash screen: {ErrorMessage}", ex.Message);
		}
	}

	/// <summary>
	/// Updates the message in the splash window status bar.
	/// </summary>
	/// <param name="status">Displayed message</param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public async void SplashStatus(string status)
	{
		try
		{
			await _fenmeBexMain.SplashStatusAsync(status);
		}
		catch (Exception ex)
		{
			NLogger.LogDebug("Error updating splash display status: {ErrorMessage}", ex.Message);
		}
	}

	/// <summary>
	/// Checks if the splash window is showing.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool SplashVisible() => _fenmeBexMain.SplashVisible();

	/// <summary>
	/// Support request.
	/// </summary>
	/// <param name="programPath">Program home folder path</param>
	/// <param name="files">File list to be appended to the mail</param>
	/// <param name="color">The default color code. If the default color is specified, we use it.</param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public async void SupportRequest(string programPath, string files, int color = 0)
	{
		// Same async void pattern: the mail dialog completes after this call returns, and failures
		// never reach the caller.
		try
		{
			await _fenmeBexMain.SupportRequestAsync(programPath, files, color);
		}
		catch (Exception ex)
		{
			NLogger.LogDebug("Error processing mail request dialog: {ErrorMessage}", ex.Message);
		}
	}

	/// <summary>
	/// Closes and closes the splash screen.
	/// </summary>
	/// <returns>Returns true if the splash window is closed, false otherwise.</returns>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool ToolsShutdown() => _fenmeBexMain.ToolsShutdown();

	/// <summary>
	/// Close all tool windows.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Close() => _fenmeBexMain.Close();
	
	/// <summary>
	/// Sets the file name of the main application handle (usually used by ralvenor manager) and
	/// returns the previous file name of the main application handle.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public nint SetApplicationHandle(nint handle) => _fenmeBexMain.SetApplicationHandle(handle);
	
	/// <summary>
	/// Disposal is passed to the shared instance, so disposing one wrapper affects every other
	/// wrapper that holds it.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Dispose() => _fenmeBexMain.Dispose();


	/// <summary>
	/// Displays the progress screen with the specified program name for the specified milliseconds.
	/// <para></para>
	/// <para>showStatusPanel: Gauge panel display</para>
	/// <para></para>
	/// <para><#C#>FenmeBexWrapper.SplashShow("RALVENOR Manager 4.0", 2000, false) </#C#></para>
	/// </summary>
	/// <param name="programName">Program Name</param>
	/// <param name="showMiliseconds">The upper value of the progress bar</param>
	/// <param name="showStatusPanel">Gage panel</param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SplashShow(string programName, int showMiliseconds, bool showStatusPanel) =>
		_fenmeBexMain.SplashShow(programName, "", showMiliseconds, showStatusPanel);

	/// <summary>
	/// The synchronous pass-throughs have no try/catch, so exceptions from the engine reach the
	/// caller, unlike in the async void methods.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void RenewSettings(string programPath) => _fenmeBexMain.RenewSettings(programPath);

	/// <summary>
	/// Starts the application audit process.
	/// </summary>
	/// <param name="programPath">Program home folder path. </param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AuditProgramStart(string programPath = "") => _fenmeBexMain.AuditProgramStart(programPath).GetAwaiter().GetResult();


	/// <summary>
	/// Completes the application audit process.
	/// </summary>
	/// <param name="programPath">Program home folder path. </param>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AuditProgramEnd(string programPath = "") => _fenmeBexMain.AuditProgramEnd(programPath).GetAwaiter().GetResult();
}
