/*
 * Gives each test its own temp tree and a random program id ("T" plus eight hex digits), so the
 * desktop shortcut and the program group are named per test. The constructor writes a 1.0
 * distribution with demo.exe and data/readme.txt into setup. Tests install through RunSetup and
 * then drive check, repair, renew, unpack, station setup and delete, asserting on files and on the
 * messages gathered by the shared _ui. Two tests run starters instead, through the static
 * Controller.Run and a SlowSplash window manager. Dispose removes the whole tree.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Setup.Starters;
using ElriLia.Model.Shared.Setup;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Impl;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using Tests.UIInteraction;
using Xunit;

namespace Tests.Engine;

/// <summary>
/// The setup engine through its door, as the wizard's ExecViewModel calls it, on a small
/// distribution written into a temp folder.
/// </summary>
public class SetupEngineTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The shortcut name "Demo {id}.url" and the group name both derive from this id.
    /// </summary>
    private readonly string _id = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly UIInteractionClass _ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());

    private string SetupDir => Path.Combine(_root, "setup");
    private string InstallDir => Path.Combine(_root, "program");

    public SetupEngineTests()
    {
        WriteDistribution(SetupDir, "1.0", null, ("demo.exe", "exe 1"), ("data/readme.txt", "text"));
    }

    public void Dispose() => Directory.Delete(_root, true);

    private Setup NewSetup(MainFileShortcutLevel level = MainFileShortcutLevel.None) =>
        new Setup(RunMode.Interactive, level, true, false, true, _ui);

    /// <summary>
    /// Installs into InstallDir with the group "Group " + id, at the chosen shortcut level.
    /// </summary>
    private void Install(string setupDir, MainFileShortcutLevel level = MainFileShortcutLevel.None) =>
        NewSetup(level).RunSetup(InstallDir, setupDir, false, false, false, string.Empty, "Group " + _id, false);

    private void WriteDistribution(string dir, string version, string versionFrom, params (string Name, string Text)[] files) =>
        Distribution.Write(dir, _id, "", version, versionFrom, files);

    [Fact]
    public void InstallGoesThroughItsStarter()
    {
        var texts = new System.Collections.Generic.List<string>();
        // Records each progress message so the starter's texts can be checked.
        _ui.ProgressInteraction.ExecutionActionOnPropertyChange = () => texts.Add(_ui.ProgressInteraction.ExecutionActionMessage.Message);
        var setupDir = Path.Combine(_root, "twins");
        // a.txt and b.txt have the same content, hence the same hash in Setup.lst.
        WriteDistribution(setupDir, "2.0", null, ("demo.exe", "exe 2"), ("a.txt", "same"), ("b.txt", "same"));

        Install(setupDir);

        // The starter names the version it installs and tells of files listed with the same content.
        Assert.Contains("Версия программы: 2.0", texts);
        // The duplicate-content warning names both files, separated by a comma.
        Assert.Contains(_ui.ResultMessagesHandler.Messages, m => m.ResultMessageType == MileRex.Model.Shared.UIInteraction.MessagesHandler.ResultMessageType.Warning && m.Message.Contains("a.txt, b.txt"));
        Assert.False(_ui.ResultMessagesHandler.ContainsErrors);
        Assert.Equal("2.0", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ReinstallKeepsUserFilesOnlyWhenAsked(bool saveUserFiles)
    {
        Install(SetupDir);
        var userFile = Path.Combine(InstallDir, "data", "mine.txt");
        // A file that is not part of the distribution.
        File.WriteAllText(userFile, "user");

        NewSetup().RunSetup(InstallDir, SetupDir, saveUserFiles, false, false, string.Empty, null, false);

        // true keeps mine.txt and false removes it; either way the check below still comes back
        // empty.
        Assert.Equal(saveUserFiles, File.Exists(userFile));
        Assert.Empty(NewSetup().RunCheck(InstallDir, SetupDir));
    }

    [Fact]
    public void CheckReportsAChangedAndAMissingFileAndRepairRestoresThem()
    {
        Install(SetupDir);
        File.WriteAllText(Path.Combine(InstallDir, "demo.exe"), "patched");
        // One changed file and one missing file.
        File.Delete(Path.Combine(InstallDir, "data", "readme.txt"));

        var errors = NewSetup().RunCheck(InstallDir, SetupDir).ToList();
        // Exactly two errors, one for each damage.
        Assert.Equal(2, errors.Count);
        Assert.Contains(errors, m => m is FileChangedError && m.FileName == "demo.exe");
        // File names use the forward-slash form written into Setup.lst.
        Assert.Contains(errors, m => m is FileAbsentError && m.FileName == "data/readme.txt" && m.GetMessage().Contains("data/readme.txt"));

        // Repair is handed the check's own error list.
        NewSetup().RunRepair(InstallDir, errors, SetupDir);

        Assert.Equal("exe 1", File.ReadAllText(Path.Combine(InstallDir, "demo.exe")));
        Assert.Empty(NewSetup().RunCheck(InstallDir, SetupDir));
    }

    [Fact]
    public void RepairRebuildsTheDistributionFromTheProgramWhenItsSettingsAskForIt()
    {
        Install(SetupDir);
        // Damages the distribution, not the program.
        File.Delete(Path.Combine(SetupDir, "data", "readme.txt"));
        // Program settings that, in this test, make repair rebuild the distribution from the
        // program.
        File.WriteAllText(Path.Combine(InstallDir, "ProgramSettings.ini"), "[Distrib]\nPackagingMethod=2\n");

        NewSetup().RunRepair(InstallDir, SetupDir);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors, string.Join("; ", _ui.ResultMessagesHandler.Messages));
        // readme.txt is back in the distribution with the program's content.
        Assert.Equal("text", File.ReadAllText(Path.Combine(SetupDir, "data", "readme.txt")));
        // The rebuilt Setup.ini has no [Installed] section.
        Assert.DoesNotContain("[Installed]", File.ReadAllText(Path.Combine(SetupDir, "Setup.ini")));
    }

    [Fact]
    public void ACancelledCheckEndsInItsCancelMarker()
    {
        Install(SetupDir);
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), ProgressTests.Answering(UserQuestionResult.Yes));
        // Cancel is requested before the check starts; the Yes handler confirms it.
        ui.ProgressInteraction.RequestCancel("Cancel?", IntPtr.Zero);

        var errors = new Setup(RunMode.CheckIntegrity, MainFileShortcutLevel.None, true, false, true, ui).RunCheck(InstallDir, SetupDir);

        // The only result is the cancel marker.
        Assert.IsType<CheckVerErrorUserCancelled>(Assert.Single(errors));
        // The cancel is reported as a single WarningError message.
        Assert.Equal(ResultMessageType.WarningError, Assert.Single(ui.ResultMessagesHandler.Messages).ResultMessageType);
    }

    [Fact]
    public void DeleteLeavesNothingBehind()
    {
        Install(SetupDir, MainFileShortcutLevel.Desktop);
        // DoNotVerify gives the desktop path even if that folder does not exist yet.
        var shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify), $"Demo {_id}.url");
        // The shortcut must refer to the main file.
        Assert.Contains("demo.exe", File.ReadAllText(shortcut));

        NewSetup().RunDelete(InstallDir, SetupDir);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors);
        // Delete removes both the install folder and the shortcut.
        Assert.False(Directory.Exists(InstallDir));
        Assert.False(File.Exists(shortcut));
    }

    [Fact]
    public void InstallWithoutSetupIniEndsInAnErrorMessage()
    {
        // Without Setup.ini the install must fail.
        File.Delete(Path.Combine(SetupDir, "Setup.ini"));

        Install(SetupDir);

        Assert.True(_ui.ResultMessagesHandler.ContainsErrors);
        // Nothing is installed.
        Assert.False(File.Exists(Path.Combine(InstallDir, "demo.exe")));
    }

    [Fact]
    public void UpdateFileMovesToTheNewVersionAndAWrongOneIsRefused()
    {
        Install(SetupDir);
        // A 1.0 to 1.1 package whose demo.exe text is "exe 2".
        var renewFile = WriteRenewFile();

        NewSetup().RunRenew(InstallDir, renewFile);

        Assert.False(_ui.ResultMessagesHandler.ContainsErrors);
        Assert.Equal("1.1", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
        Assert.Equal("exe 2", File.ReadAllText(Path.Combine(InstallDir, "demo.exe")));
        // After the renewal, the check against the original 1.0 distribution still finds no
        // errors.
        Assert.Empty(NewSetup().RunCheck(InstallDir, SetupDir));

        // The same update again no longer fits the installed 1.1.
        NewSetup().RunRenew(InstallDir, renewFile);

        // The update starts at 1.0 and the program is at 1.1, so it is refused with an error and
        // the version stays 1.1.
        Assert.True(_ui.ResultMessagesHandler.ContainsErrors);
        Assert.Equal("1.1", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    private string WriteRenewFile()
    {
        var update = Path.Combine(_root, "update");
        // Update distribution: version 1.1 from 1.0, replacing demo.exe and adding new.txt.
        WriteDistribution(update, "1.1", "1.0", ("demo.exe", "exe 2"), ("new.txt", "added"));
        // Named with the id prefix and underscores, e.g. T1a2b3c4d1_0-1_1.rnw.
        var renewFile = Path.Combine(_root, $"{_id}1_0-1_1.rnw");
        ZipFile.CreateFromDirectory(update, renewFile);
        return renewFile;
    }

    [Fact]
    public void AnUpdateTakesOverTheQueueOfAnUnfinishedOneAndRemovesLeftovers()
    {
        Install(SetupDir);
        // A queue left by an unfinished update, naming readme.txt.
        File.WriteAllText(Path.Combine(InstallDir, "UpdQueue.lst"), "data/readme.txt\n");
        // A leftover list file that the renewal is expected to remove.
        File.WriteAllText(Path.Combine(InstallDir, "~00000001.lst"), "left");

        NewSetup().RunRenew(InstallDir, WriteRenewFile());

        // The queued file shows up in a result message.
        Assert.Contains(_ui.ResultMessagesHandler.Messages, m => m.Message.Contains("data/readme.txt"));
        Assert.False(File.Exists(Path.Combine(InstallDir, "UpdQueue.lst")));
        Assert.False(File.Exists(Path.Combine(InstallDir, "~00000001.lst")));
        Assert.Equal("1.1", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    [Fact]
    public void UnpackGivesADistributionThatInstalls()
    {
        var packed = Path.Combine(_root, "demo.zip");
        // Zips the whole setup folder as the packed distribution.
        ZipFile.CreateFromDirectory(SetupDir, packed);
        var target = Path.Combine(_root, "unpacked");

        var info = NewSetup().RunUnpack(packed, target);

        Assert.Equal(_id, info.ProgramId);
        // The unpacked distribution sits exactly at the target folder.
        Assert.Equal(target, info.SetupDirectory);
        Install(info.SetupDirectory);
        Assert.True(Setup.GetProgramInfo(InstallDir).IsProgramInstalled);
    }

    [Fact]
    public void StationSetupInstallsTheStationAndItsToolSettings()
    {
        var stations = Path.Combine(_root, "stations");
        // Station config naming station ST1, its tool settings file and the folder that holds
        // stations.
        File.WriteAllText(Path.Combine(SetupDir, "InstCfg.ini"), $"[Station]\nName=ST1\nToolSettings=Tools.ini\nRoot={stations}\n");

        NewSetup().RunStationSetup(SetupDir);

        // Each station is installed in a subfolder, named after it, of the Root folder.
        var station = Path.Combine(stations, "ST1");
        Assert.False(_ui.ResultMessagesHandler.ContainsErrors);
        Assert.Equal("exe 1", File.ReadAllText(Path.Combine(station, "demo.exe")));
        // The tool settings file is written in "key = value" form with the station name.
        Assert.Contains("Name = ST1", File.ReadAllText(Path.Combine(station, "Tools.ini")));
        Assert.True(Setup.GetProgramInfo(station).IsProgramInstalled);
    }

    [Fact]
    public void StationSetupLeavesAnExistingStationAloneWhenTheUserSaysNo()
    {
        var stations = Path.Combine(_root, "stations");
        File.WriteAllText(Path.Combine(SetupDir, "InstCfg.ini"), $"[Station]\nName=ST1\nToolSettings=Tools.ini\nRoot={stations}\n");
        // The station folder already exists, so the user is asked, and answers No.
        Directory.CreateDirectory(Path.Combine(stations, "ST1"));
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), ProgressTests.Answering(UserQuestionResult.No));

        new Setup(RunMode.Interactive, MainFileShortcutLevel.None, true, false, true, ui).RunStationSetup(SetupDir);

        // Refusing ends in an error and leaves the folder without program files.
        Assert.True(ui.ResultMessagesHandler.ContainsErrors);
        Assert.False(File.Exists(Path.Combine(stations, "ST1", "demo.exe")));
    }

    [Fact]
    public async Task StationStartWithTheProgressViewTakesTheDownloadPathToTheStationSetupVersion()
    {
        Install(SetupDir);
        // The download path ends in the installed version, 1.0.
        File.WriteAllText(Path.Combine(InstallDir, "AutoRenew.ini"), "[AutoRenew]\nServer=ftp://127.0.0.1/Updates-1.0\n");
        // A fixed folder in the system temp path, outside _root, so the finally block deletes it.
        var stSetup = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "STSetup")).FullName;
        // Station setup version 2.0.
        File.WriteAllText(Path.Combine(stSetup, "Setup.ini"), "[Installed]\nVersion=2.0\n");
        try
        {
            var splash = new SlowSplash();
            var ui = new UIInteractionClass(new ProgressInteractionAuto(), ProgressTests.Answering(UserQuestionResult.Yes));
            Controller.Run = new Controller.RunParameters { ProgramId = _id, InstallDirectory = InstallDir, UIInteraction = ui, WindowManager = splash.Manager() };
            using var starter = new StationStart();

            // Start returns 0 on success.
            Assert.Equal(0, await starter.Start());

            Assert.True(splash.HiddenWhileOpen);
            // Only the version in the path moves from 1.0 to 2.0.
            Assert.Equal("ftp://127.0.0.1/Updates-2.0", starter.DownloadPath);
        }
        finally
        {
            Directory.Delete(stSetup, true);
        }
    }

    private class StationStart : StationInstallStarter
    {
        /// <summary>
        /// Exposes the starter's download path from _autoRenewIni for the assertion.
        /// </summary>
        public string DownloadPath => _autoRenewIni.DownloadSource.Path;
    }

    [Fact]
    public void StationSetupWithoutInstCfgEndsInAnErrorMessage()
    {
        // No InstCfg.ini was written to the setup folder.
        NewSetup().RunStationSetup(SetupDir);

        Assert.Contains(_ui.ResultMessagesHandler.Messages, m => m.Message.Contains("InstCfg.ini"));
        Assert.True(_ui.ResultMessagesHandler.ContainsErrors);
    }
}
