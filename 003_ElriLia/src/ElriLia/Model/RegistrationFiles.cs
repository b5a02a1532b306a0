using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using ElriLia.Model.Shared;

namespace ElriLia.Model;

public static class ProgramVersion
{
    public static string ElriLiaVersion => FenmeBex.Model.FenmeBexMain.Version;
}

public static class DirProvider
{
    /// <summary>The file of the registration requests sent, in the standard program directory.</summary>
    public static string GetInfoRequestsFilePath() => Path.Combine(PathManager.Current.ProgramsDirectory, "InfoRequests.xml");
}

public static class XmlFile
{
    /// <summary>Null when the file is not there.</summary>
    public static XDocument ReadXmlFile(string path) => File.Exists(path) ? XDocument.Load(path) : null;
}

public static class Storages
{
    /// <summary>The product's folder in the machine's common data, with a trailing separator.</summary>
    public static string GetMainRootDir(string productId) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), productId ?? "") + Path.DirectorySeparatorChar;
}

public static class WorkWithXML
{
    /// <summary>The XML file as a data set; header is its first line (the declaration).</summary>
    public static void ReadXmlFile(out string header, out DataSet ds, string path)
    {
        header = File.ReadLines(path).FirstOrDefault() ?? "";
        ds = new DataSet();
        ds.ReadXml(path);
    }
}

public static class WorkWithRegistry
{
    /// <summary>
    /// The registration string of the machine: a SHA-256 of the registration type and mask, the
    /// machine and the user, in hex.
    /// </summary>
    public static string GetRegistrationString(string regType, string regMask) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{regType}|{regMask}|{Environment.MachineName}|{Environment.UserName}")));
}
