using System;
using System.IO;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using MileRex.Model.Shared.ElriLiaWrappers;
using MileRex.Model.Shared.Ini;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B12: a host's call through the wrapper on the shared instance: a self-renew check run by the
/// template's installer with the switches of its flags.
/// </summary>
[Collection("FenmeBex")]
public class WrapperTests
{
    [Fact]
    public void AutoRenewThroughTheWrapper()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        PathManager.Current.SetTemplatePath(dir);
        using var wrapper = new FenmeBexWrapper(new SilentWindowManager());
        IElriLiaWrapper host = wrapper;

        Assert.Equal(Path.Combine(AppContext.BaseDirectory, SetupIni.DefaultFileName), host.FileName);
        Assert.Equal(0, host.AutoRenewEx(dir, (uint)(PROGRAM_START_FLAGS.PR_STARTPROGRAM_CHECK | PROGRAM_START_FLAGS.PR_STARTPROGRAM_REPAIR)));
        Assert.Equal($"{dir}/setup.sh /C /R /ICA /ICD /T=1100", File.ReadAllText(Path.Combine(dir, "args.txt")).Trim());
    }
}
