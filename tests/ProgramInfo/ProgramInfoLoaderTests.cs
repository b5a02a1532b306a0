/*
 * Tests how ProgramInfoLoader merges a product catalogue with the local ini files. The catalogue
 * is a zip holding an ini and the hex SHA-256 of its text, fetched from an FTP folder or read from
 * a local path. The Load helper writes the same install record, Versions.ini and Products.ini for
 * each test, so the two tests differ only in where the catalogue comes from and whether its hash
 * matches.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using ElriLia.Model.Shared.ProgramInfo;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using Tests.FenmeBexLibrary;
using Tests.Engine;
using Xunit;

namespace Tests.ProgramInfoLoading;

/// <summary>
/// E10: products from the local ini (install records, Versions.ini, Products.ini) merged with the
/// packed product catalogue, which is checked by its hash.
/// </summary>
[Collection("FenmeBex")]
public class ProgramInfoLoaderTests
{
    /// <summary>
    /// Writes a zip with the ini entry and the hex SHA-256 of the UTF-8 bytes of hashed. Passing
    /// the same string as ini and hashed gives a catalogue that passes the hash check; different
    /// strings give one that fails.
    /// </summary>
    private static string Pack(string path, string ini, string hashed)
    {
        // ZipFile.Open in Create mode needs the folder to exist already.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // Each entry stream is closed before the next entry is created, since a ZipArchive in
        // Create mode allows only one open entry at a time.
        using (var writer = new StreamWriter(zip.CreateEntry(PackedProductsIni.IniEntryName).Open()))
            writer.Write(ini);
        using (var writer = new StreamWriter(zip.CreateEntry(PackedProductsIni.HashEntryName).Open()))
            writer.Write(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(hashed))));
        return path;
    }

    /// <summary>
    /// Installs DEMO, writes Versions.ini (beta flag, GlobalConfig=global) and a Products.ini with
    /// local names for DEMO and BLK, then refreshes the commons before loading. "demo" is passed in
    /// lower case, yet the first test expects it back as DEMO.
    /// </summary>
    private static ProgramInfoLight[] Load(FenmeBexSite site, AutoRenewIni autoRenewIni)
    {
        site.Install("DEMO", "1.0", "DEMO");
        var versions = Directory.CreateDirectory(Path.Combine(site.Root, "template")).FullName;
        File.WriteAllText(Path.Combine(versions, "Versions.ini"), "[Versions]\nExtraInfo=IsABetaVersion\nGlobalConfig=global\n");
        File.WriteAllText(Path.Combine(versions, VersionsIni.ProductsFileName), "[DEMO]\nName=Demo local\n[BLK]\nName=Blank local\n");
        using var loader = new ProgramInfoLoader(autoRenewIni, null, new VersionsIni(Path.Combine(versions, "Versions.ini")));
        loader.RefreshCommons();
        return loader.Load<ProgramInfoLight>(new[] { "demo", "BLK" });
    }

    [Fact]
    public void TheCatalogueFromTheServerIsMergedWithTheLocalIni()
    {
        using var site = new FenmeBexSite();
        const string catalogue = "[DEMO]\nName=Demo 2027\n";
        var ftp = Path.Combine(site.Root, "ftp");
        // The catalogue sits in the ftp "global" folder, the same name as GlobalConfig in
        // Versions.ini. Its text is hashed against itself, so the check passes.
        Pack(Path.Combine(ftp, "global", PackedProductsIni.DefaultIniFileName), catalogue, catalogue);
        using var server = new FtpServer(ftp);
        var products = Load(site, new AutoRenewIni { DownloadSource = new FtpDistribSource(server.Url, null, null) });

        var demo = products[0];
        Assert.Equal("DEMO", demo.ProductId);
        Assert.Equal("Demo 2027", demo.FullName);
        Assert.True(demo.IsLocallyInstalled);
        Assert.Equal(Path.Combine(site.Root, "DEMO"), demo.FullPath);
        // The beta flag comes from ExtraInfo=IsABetaVersion in Versions.ini, not from the
        // catalogue.
        Assert.True(demo.IsABetaVersion);
        // Not in the catalogue: the local name stays; not installed.
        Assert.Equal("Blank local", products[1].FullName);
        Assert.False(products[1].IsLocallyInstalled);
    }

    [Fact]
    public void ACatalogueWhoseHashDoesNotMatchIsRefused()
    {
        using var site = new FenmeBexSite();
        // The hash is taken of the 2026 text while the entry holds 2027, so they do not match.
        var packed = Pack(Path.Combine(site.Root, "Products.zip"), "[DEMO]\nName=Demo 2027\n", "[DEMO]\nName=Demo 2026\n");

        var products = Load(site, new AutoRenewIni { PackedProductsIni = packed });

        // The refused catalogue leaves both the product and its PackedProductIni with the local
        // name.
        Assert.Equal("Demo local", products[0].FullName);
        Assert.Equal("Demo local", products[0].PackedProductIni.Line_Name);
        // The second argument turns the hash check on or off: on, this file is refused; off, it
        // opens and gives the 2027 name.
        Assert.False(new PackedProductsIni().OpenFromFile(packed, true));
        // Unchecked, the same file reads.
        var plain = new PackedProductsIni();
        Assert.True(plain.OpenFromFile(packed, false));
        Assert.Equal("Demo 2027", plain["DEMO"].Line_Name);
    }
}
