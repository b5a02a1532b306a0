using System;
using System.IO;
using ElriLia.Model.Shared;
using MileRex.Model.Shared.Ini;
using Xunit;

namespace Tests.FenmeBexLibrary;

[CollectionDefinition("FenmeBex", DisableParallelization = true)]
public class FenmeBexCollection
{
}

/// <summary>
/// A machine for the tools library: its settings (Setup.ini of the library's folder, naming the
/// installer setup.sh), a standard program directory with installed programs and, in place of the
/// installer, a script that records its arguments and exits with a code of its own.
/// </summary>
public sealed class FenmeBexSite : IDisposable
{
    public const string Installer = "#!/bin/sh\necho \"$@\" >> \"$(dirname \"$0\")/args.txt\"\n"
        + "case \"$1\" in /C) printf '[Errors]\\na.dll=Absent\\nb.dll=Changed\\n' > \"$(dirname \"$0\")/Errors.ini\"; exit 3;; /W*) exit 7;; esac\nexit 0\n";

    private readonly string _oldPrograms = PathManager.Current.ProgramsDirectory;
    private readonly string _oldTemplate = PathManager.Current.TemplatePath;

    public FenmeBexSite()
    {
        Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fenmebex-" + Guid.NewGuid().ToString("N"))).FullName;
        PathManager.Current.ProgramsDirectory = Root;
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, SetupIni.DefaultFileName),
            "[Program]\nId=TOOLS\nName=Tools\nInstallFile=setup.sh\nErrorsIni=Errors.ini\n[Tools]\nNumLanguage=0\n");
    }

    public string Root { get; }

    /// <summary>An installed program in the standard program directory, with the installer script.</summary>
    public string Install(string id, string version, string mask, string setupDirectory = null)
    {
        var dir = Directory.CreateDirectory(Path.Combine(Root, id)).FullName;
        File.WriteAllText(Path.Combine(dir, SetupIni.DefaultFileName),
            $"[Program]\nId={id}\nName={id} program\nVersion={version}\nRenewMask={mask}\nInstallFile=setup.sh\n[Installed]\nVersion={version}\nSetupDirectory={setupDirectory}\n");
        File.WriteAllText(Path.Combine(dir, "setup.sh"), Installer);
        File.SetUnixFileMode(Path.Combine(dir, "setup.sh"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return dir;
    }

    public void Dispose()
    {
        PathManager.Current.ProgramsDirectory = _oldPrograms;
        PathManager.Current.SetTemplatePath(_oldTemplate);
        Directory.Delete(Root, true);
    }
}
