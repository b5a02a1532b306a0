/*
 * Declares the calls a host program makes into the tools library. These cover the splash screen
 * with its progress and status, the about box, news, support requests, auto-renew and renewal
 * settings, start and end audit, startup and shutdown, closing, and the host's application window
 * handle. The interface only declares them, so any order they need lies in the implementation.
 */
using System;

namespace MileRex.Model.Shared.ElriLiaWrappers;

/// <summary>
/// What a host program calls of the tools library.
/// </summary>
public interface IElriLiaWrapper
{
    string FileName { get; }

    void AboutBox(string aProgramName, string aProgramVersion, string aDevelopYears, string aSupportEMail, string aDevelopers, uint AboutBoxColor);

    int AutoRenewEx(string programPath, uint flags);

    void NewsShow(string fileName, string caption, bool aOemToAnsi);

    void SplashHide();

    void SplashProgress(int progress);

    void SplashProgressSync(int progress);

    void SplashShow(string programName, int showMiliseconds, bool showStatusPanel);

    void SplashShowAsync(string programName, int showMiliseconds, bool showStatusPanel);

    void SplashStatus(string status);

    bool SplashVisible();

    void SupportRequest(string programPath, string files, int color = 0);

    void ToolsStartup();

    bool ToolsShutdown();

    void Close();

    nint SetApplicationHandle(nint handle);

    void RenewSettings(string programPath);

    /// <summary>
    /// AuditProgramStart and AuditProgramEnd both take an empty program path when the caller gives
    /// none.
    /// </summary>
    void AuditProgramStart(string programPath = "");

    void AuditProgramEnd(string programPath = "");
}
