/*
 * Sets up a temp tree for each test: an FTP folder holding two zipped update packages (1.0 to 1.1
 * and 1.1 to 1.2), a Versions.ini naming 1.2 as last, and a local FTP server over that folder. It
 * then installs version 1.0 from a setup distribution and points the installed program's
 * AutoRenew.ini at the server. Each test runs auto renewal, alone or with an integrity check, then
 * asserts the installed version, file contents and which marker files remain. The constructor's
 * order matters: the packages exist before the server starts, and AutoRenew.ini is written only
 * after the install has produced the program folder. Dispose kills the server before deleting the
 * tree.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElriLia.Model.Setup.Starters;
using ElriLia.Model.Shared.Setup;
using MileRex.Impl;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using Tests.UIInteraction;
using Xunit;

namespace Tests.Engine;

/// <summary>
/// Auto renewal of an installed 1.0 program from the update packages 1.0-1.1 and 1.1-1.2 on an FTP
/// distribution served by pyftpdlib on 127.0.0.1; with check, from a newer distribution in Distrib.
/// </summary>
public class AutoRenewTests : IDisposable
{
    /// <summary>
    /// The same Id is the program id, the RenewMask in every Setup.ini and the prefix of each
    /// package name, so packages and program only line up while all three agree.
    /// </summary>
    private const string Id = "ARDEMO";
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own GUID-named tree and none
    /// shares files with another.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "autorenew-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Both handlers answer without a window; every Setup built by NewSetup reports into this one
    /// object, so messages from several runs in one test pile up here.
    /// </summary>
    private readonly UIInteractionClass _ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
    private readonly FtpServer _server;

    private string InstallDir => Path.Combine(_root, "program");

    public AutoRenewTests()
    {
        var ftp = Directory.CreateDirectory(Path.Combine(_root, "ftp")).FullName;
        // Yields ARDEMO1_0-1_1.rnw, which replaces demo.exe with its 1.1 text.
        Package(ftp, "1.0", "1.1", ("demo.exe", "exe 1.1"));
        // The second package also adds new.txt, so its presence proves this step ran.
        Package(ftp, "1.1", "1.2", ("demo.exe", "exe 1.2"), ("new.txt", "added"));
        // Last=1.2 is the version the renewal chain has to reach.
        File.WriteAllText(Path.Combine(ftp, "Versions.ini"), "[Versions]\nLast=1.2\n");
        _server = new FtpServer(ftp);

        var setup = Path.Combine(_root, "setup");
        // A full distribution (versionFrom null) whose [Program] section carries AutoRenew=1; the
        // rebuilt-distribution check later expects that key to survive.
        Distribution.Write(setup, Id, "AutoRenew=1\n", "1.0", null, ("demo.exe", "exe 1.0"), ("data/readme.txt", "text"));
        // The install records this setup folder in the Setup.ini it writes into InstallDir; one
        // test strips that SetupDirectory line again.
        NewSetup().RunSetup(InstallDir, setup, false, false, false, string.Empty, null, false);
        // Written after the install, into the folder the install created.
        File.WriteAllText(Path.Combine(InstallDir, "AutoRenew.ini"), $"[AutoRenew]\nServer={_server.Url}\n");
    }

    public void Dispose()
    {
        // Kill the FTP process first, then remove the folder it serves.
        _server.Dispose();
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// A fresh Setup per call, all sharing _ui and its collected messages.
    /// </summary>
    private Setup NewSetup() => new Setup(RunMode.Interactive, MainFileShortcutLevel.None, true, false, true, _ui);

    private void Package(string ftp, string from, string to, params (string Name, string Text)[] files)
    {
        // Each package is staged in its own folder, e.g. pkg1.1, before zipping.
        var dir = Path.Combine(_root, "pkg" + to);
        // No extra program lines, and versionFrom set, so Setup.ini gains a [Renew] From section
        // that marks it as an update.
        Distribution.Write(dir, Id, "", to, from, files);
        // Dots become underscores: from "1.0", to "1.1" gives ARDEMO1_0-1_1.rnw in the FTP folder.
        ZipFile.CreateFromDirectory(dir, Path.Combine(ftp, $"{Id}{from.Replace('.', '_')}-{to.Replace('.', '_')}.rnw"));
    }

    [Fact]
    public void TheInstalledProgramIsRenewedThroughEveryPackageToTheLatestVersion()
    {
        NewSetup().RunAutoRenew(InstallDir);

        // The joined messages appear in the failure output if an error was reported.
        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        // 1.2 can only be reached by applying both packages, 1.0 to 1.1 and then 1.1 to 1.2.
        Assert.Equal("1.2", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
        Assert.Equal("exe 1.2", File.ReadAllText(Path.Combine(InstallDir, "demo.exe")));
        Assert.Equal("added", File.ReadAllText(Path.Combine(InstallDir, "new.txt")));
        // The lock marker for the renew list must be gone once renewal ends.
        Assert.False(File.Exists(Path.Combine(InstallDir, "Renew.lst.locked")));
    }

    [Fact]
    public async Task RepairWithTheProgressViewHidesTheViewBeforeAFailedDownloadClosesIt()
    {
        // Takes a free loopback port and releases it right away, so nothing listens there and the
        // download below is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        File.WriteAllText(Path.Combine(InstallDir, "AutoRenew.ini"), $"[AutoRenew]\nServer=ftp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/\n");
        listener.Stop();
        // The view reports itself loaded only one second after creation.
        var splash = new SlowSplash();
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), ProgressTests.Answering(UserQuestionResult.Yes));
        // Controller.Run is static, so the starter reads its program, folder, UI and window
        // manager from here.
        Controller.Run = new Controller.RunParameters { ProgramId = Id, InstallDirectory = InstallDir, UIInteraction = ui, WindowManager = splash.Manager() };
        using var starter = new RepairStarter();

        // The failed download must surface as SomeErrorsException from Start.
        await Assert.ThrowsAsync<SomeErrorsException>(starter.Start);

        // Hide must have come before Dispose, or HiddenWhileOpen stays false.
        Assert.True(splash.HiddenWhileOpen);
        // The failed renewal leaves the installed version at 1.0.
        Assert.Equal("1.0", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    [Fact]
    public void WithCheckADamagedFileIsRestoredAndTheProgramRenewed()
    {
        // Damage an installed file so the check has something to restore.
        File.WriteAllText(Path.Combine(InstallDir, "data", "readme.txt"), "damaged");

        NewSetup().RunAutoRenew(InstallDir, withCheck: true);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        Assert.Equal("text", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
        Assert.Equal("1.2", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
        Assert.Equal("exe 1.2", File.ReadAllText(Path.Combine(InstallDir, "demo.exe")));
        // A null distribution argument still finds nothing wrong after the renewal.
        Assert.Empty(NewSetup().RunCheck(InstallDir, null));
        Assert.False(File.Exists(Path.Combine(InstallDir, "Changes.lst.counted")));
        // The distribution the program was installed from is rebuilt from the renewed program.
        Assert.Contains("Version = 1.2", File.ReadAllText(Path.Combine(_root, "setup", "Setup.ini")));
        // The rebuilt Setup.ini uses the "key = value" form and still carries AutoRenew from the
        // original.
        Assert.Contains("AutoRenew = 1", File.ReadAllText(Path.Combine(_root, "setup", "Setup.ini")));

        // Up to date now: nothing to renew, but the check still restores a damaged file.
        File.WriteAllText(Path.Combine(InstallDir, "data", "readme.txt"), "damaged");
        // Version is now 1.2, equal to Last, so only the check has work to do.
        NewSetup().RunAutoRenew(InstallDir, withCheck: true);

        // _ui is shared, so this covers messages from both runs.
        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        Assert.Equal("text", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
    }

    [Fact]
    public void WithCheckAProgramWhoseRecordNamesNoDistributionIsNotRenewedFromOne()
    {
        // Nothing downloaded and nothing to rebuild: the packages renew it, the check finds no
        // distribution to renew from and leaves it so.
        var ini = Path.Combine(InstallDir, "Setup.ini");
        // Removes every line starting with SetupDirectory from the installed record.
        File.WriteAllLines(ini, Array.FindAll(File.ReadAllLines(ini), m => !m.StartsWith("SetupDirectory")));

        NewSetup().RunAutoRenew(InstallDir, withCheck: true);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        Assert.Equal("1.2", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    [Fact]
    public void WithCheckANewerDistributionInDistribIsTaken()
    {
        // Written to _root/Distrib, beside the setup folder, as version 2.0, newer than Last=1.2
        // on the server.
        Distribution.Write(Path.Combine(_root, "Distrib"), Id, "AutoRenew=1\n", "2.0", null, ("demo.exe", "exe 2.0"), ("data/readme.txt", "text"));

        NewSetup().RunAutoRenew(InstallDir, withCheck: true);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        Assert.Equal("2.0", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
        Assert.Equal("exe 2.0", File.ReadAllText(Path.Combine(InstallDir, "demo.exe")));
    }
}
