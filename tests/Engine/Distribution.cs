using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Tests.Engine;

/// <summary>
/// A small distribution written into a folder, as the setup engine reads it.
/// </summary>
internal static class Distribution
{
    /// <summary>
    /// Setup.ini of program id with main file demo.exe, programLines added to its [Program]
    /// section and, for an update, the version it starts from; the files; Setup.lst with their
    /// hashes, .exe files marked.
    /// </summary>
    public static void Write(string dir, string id, string programLines, string version, string versionFrom, params (string Name, string Text)[] files)
    {
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Setup.ini"), $"[Program]\nId={id}\nName=Demo {id}\nVersion={version}\nMainFile=demo.exe\nRenewMask={id}\n{programLines}"
            + (versionFrom == null ? "" : $"[Renew]\nFrom={versionFrom}\n"));
        var lst = new StringBuilder();
        foreach (var (name, text) in files)
        {
            var path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            lst.AppendLine($"{name}|{Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)))}|{(name.EndsWith(".exe") ? 1 : 0)}");
        }
        File.WriteAllText(Path.Combine(dir, "Setup.lst"), lst.ToString());
    }
}
