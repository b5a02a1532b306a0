/*
 * Starts a local FTP server over a folder holding two package files (one short, one 300,000 bytes)
 * and a Versions.ini naming 1.2 as last with a Renew key for the program subdirectory. It also
 * gives the program folder an AutoRenew ini that points at the server with current version 1.0.
 * Tests build a DirectoryMap rooted at _root/base and a files bag over it. Each test calls
 * ReadRemoteFilesList before DownloadRemoteFiles. Progress texts are gathered through the
 * property-change hook so their order can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup;
using ElriLia.Model.Shared.Setup.FilesBags;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using Xunit;

namespace Tests.Engine;

/// <summary>
/// A files bag against an FTP distribution served by pyftpdlib on 127.0.0.1.
/// </summary>
public class FtpFilesBagTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
    private readonly FtpServer _server;
    private readonly UIInteractionClass _ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
    /// <summary>
    /// Every progress message, in the order it was shown.
    /// </summary>
    private readonly List<string> _texts = new List<string>();
    /// <summary>
    /// Reads the AutoRenew ini written into the program folder below.
    /// </summary>
    private readonly IAutoRenewIni _ini;

    public FtpFilesBagTests()
    {
        var distrib = Directory.CreateDirectory(Path.Combine(_root, "ftp")).FullName;
        File.WriteAllText(Path.Combine(distrib, "DEMO1_0-1_1.rnw"), "package 1.1");
        // 300,000 bytes, so the download is checked by exact length.
        File.WriteAllText(Path.Combine(distrib, "DEMO1_1-1_2.rnw"), new string('x', 300_000));
        // The Renew key maps Internet mode with route mode off to the subdirectory "demo", which
        // the discovery test reads back.
        File.WriteAllText(Path.Combine(distrib, "Versions.ini"), "[Versions]\nLast=1.2\n[Renew]\nProgrammSubDirectory.Internet.OSRouteModeOff=demo\n");
        _server = new FtpServer(distrib);

        var program = Directory.CreateDirectory(Path.Combine(_root, "base", "program")).FullName;
        File.WriteAllText(Path.Combine(program, AutoRenewIniRegistry.DefaultFileName), $"[AutoRenew]\nServer={_server.Url}\nCurrentVersion=1.0\n");
        _ini = new AutoRenewIniRegistry(program);
        // Fires on each progress property change and records the current message text.
        _ui.ProgressInteraction.ExecutionActionOnPropertyChange = () => _texts.Add(_ui.ProgressInteraction.ExecutionActionMessage.Message);
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_root, true);
    }

    private InstallFilesBag NewBag(out DirectoryMap map)
    {
        // The base folder is the parent of program, where the AutoRenew ini lives.
        map = new DirectoryMap("DEMO", _ini, "1.0", new RenewIniList(), OSRouteMode.OSRouteModeOff, Path.Combine(_root, "base"));
        return new InstallFilesBag("DEMO", "1.0", map, _ini, new RenewIniList(), _ui, OSRouteMode.OSRouteModeOff);
    }

    [Fact]
    public void DownloadsTheUpdatePackagesWithProgress()
    {
        using var bag = NewBag(out var map);

        bag.ReadRemoteFilesList(out var isTimeout);
        bag.DownloadRemoteFiles(_ui);

        Assert.False(isTimeout);
        Assert.Equal(2, bag.RemoteFiles.Count);
        Assert.Equal("package 1.1", File.ReadAllText(Path.Combine(map.TargetSaveDistrUpdateDirectory15, "DEMO1_0-1_1.rnw")));
        // An exact length match shows the large file arrived whole.
        Assert.Equal(300_000, new FileInfo(Path.Combine(map.TargetSaveDistrUpdateDirectory15, "DEMO1_1-1_2.rnw")).Length);
        Assert.False(File.Exists(Path.Combine(map.TargetSaveDistrUpdateDirectory15, "Versions.ini")));
        // Only the start message's beginning is fixed; the per-file and completion messages must
        // match exactly.
        Assert.Contains(_texts, m => m.StartsWith("Начало скачивания"));
        Assert.Contains("Загрузка файла: DEMO1_1-1_2.rnw", _texts);
        Assert.Contains("Загрузка завершена", _texts);
    }

    [Fact]
    public void TheAutoRenewBagKeepsTheLatestDownloadedUpdateOfAProgram()
    {
        var map = new DirectoryMap("DEMO", _ini, "1.0", new RenewIniList(), OSRouteMode.OSRouteModeOff, Path.Combine(_root, "base"));
        using var bag = new AutoRenewFilesBag("DEMO", "1.0", map, _ini, new RenewIniList(), _ui, OSRouteMode.OSRouteModeOff);

        bag.ReadRemoteFilesList(out _);
        bag.DownloadRemoteFiles(_ui);
        bag.ReadExistingFilesList();

        // Both packages were downloaded, but only the later one, 1.1 to 1.2, stays as an existing
        // file.
        Assert.Equal("DEMO1_1-1_2.rnw", Assert.Single(bag.ExistingFiles).ShortName);
    }

    [Fact]
    public void DiscoveryReadsTheVersionsListOfTheDistribution()
    {
        using var discovery = new VersionsIniDiscovery(_ini, Path.Combine(_root, "temp"));

        discovery.Discover();

        Assert.Equal("demo", discovery.VersionsIni.GetIni<RenewIniList>(VersionsIni.ConfigFileType.Renew)
            .GetSuitableRemote(IniNameAndPathFilter.ProgrammSubDirectoryPathKey, RenewModeEnum.Internet, OSRouteMode.OSRouteModeOff));
    }

    [Fact]
    public void AMissingRemoteFileIsAnError()
    {
        using var bag = NewBag(out var map);
        bag.ReadRemoteFilesList(out _);

        // A package that is not on the server; the exception message must name it.
        var e = Assert.Throws<DownloadException>(() => bag.DownloadRemoteFiles(_ui, new[] { new FileItem("DEMO1_2-1_3.rnw", true, "DEMO1_2-1_3.rnw") }));

        Assert.Contains("DEMO1_2-1_3.rnw", e.Message);
        // No file is left in the target folder for the failed download.
        Assert.False(File.Exists(Path.Combine(map.TargetSaveDistrUpdateDirectory15, "DEMO1_2-1_3.rnw")));
    }
}
