/*
 * Reads the registration requests file, builds the Ei1 request from it, and audits a program's
 * start and end. Each test makes a FenmeBexSite, which points the shared programs directory at a
 * fresh temporary folder and restores it when disposed. Register builds one register element of
 * name-id items for the reader to parse. The "FenmeBex" collection turns off parallel runs,
 * because every test changes the same PathManager.Current state and the library's Setup.ini.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using Licensing;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// F3 and B11: the registration requests file read; the Ei1 request built from it; the audit of a
/// program's start with its run and registration data.
/// </summary>
[Collection("FenmeBex")]
public class AuditAndRegistrationTests
{
    /// <summary>
    /// Builds one register element of value items, each named by its child's id. With
    /// withController false the "controller" item is dropped, which the second test uses as a
    /// register missing a required item. The eid argument fills the "eid" item, and the Ei1 request
    /// is later expected to carry it as ComputerCode.
    /// </summary>
    private static string Register(string eid, bool withController) =>
        $"<register dt=\"2026-05-01T10:00:00\"><item value=\"{eid}\"><name id=\"eid\"/></item><item value=\"12\"><name id=\"ralvenor_connector_id\"/></item>"
        + (withController ? "<item value=\"ok\"><name id=\"controller\"/></item>" : "")
        + "<item value=\"PC-1\"><name id=\"computerinfo\"/></item><item value=\"sent\"><name id=\"status_name\"/></item><item value=\"\"><name id=\"info\"/></item>"
        + "<item value=\"R-7\"><name id=\"reg_num\"/></item><item value=\"2026-05-02\"><name id=\"reg_date\"/></item><item value=\"new\"><name id=\"request_kind\"/></item>"
        + "<item value=\"\"><name id=\"bannedAT_status_name\"/></item><item value=\"\"><name id=\"bannedNewAT_status_name\"/></item>"
        + "<item value=\"BODY\"><name id=\"ei1_request\"/></item></register>";

    [Fact]
    public void RequestsFileReadAndEi1RequestCarriesTheComputerCode()
    {
        using var site = new FenmeBexSite();
        // The file goes into site.Root, which the site has made the programs directory; the reader
        // is expected to find InfoRequests.xml there.
        File.WriteAllText(Path.Combine(site.Root, "InfoRequests.xml"), $"<body ver=\"2\">{Register("EID-42", true)}</body>");

        var reader = new RegistrationReader();
        reader.Read(true);
        var item = Assert.Single(reader.RegistrationItems);
        // productId 12 comes from the ralvenor_connector_id item, regnum from reg_num and
        // ei1Request from ei1_request, so a single register gives one item with all three.
        Assert.Equal((12, "R-7", "BODY"), (item.productId, item.regnum, item.ei1Request));
        Assert.Equal("PC-1", reader.ComputerInfo);

        // The request is built after the reader has run. Its body is expected to hold "EID-42"
        // from the requests file as ComputerCode, together with a FenmeBexVersion field.
        var request = new ProductRegistrationInfo("test", "Ralvenor", "DEMO", "1.0", new SilentWindowManager(), out _).ToEi1Request();
        Assert.Contains("\"ComputerCode\":\"EID-42\"", request.RequestBody);
        Assert.Contains("\"FenmeBexVersion\":", request.RequestBody);
        Assert.False(request.IsEmpty());
    }

    [Fact]
    public void RegisterWithoutARequiredItemLeavesTheListEmpty()
    {
        using var site = new FenmeBexSite();
        // This is the same file without the controller item. The reader leaves the item list empty
        // instead of throwing.
        File.WriteAllText(Path.Combine(site.Root, "InfoRequests.xml"), $"<body ver=\"2\">{Register("EID-42", false)}</body>");

        var reader = new RegistrationReader();
        reader.Read(true);
        Assert.Empty(reader.RegistrationItems);
    }

    [Fact]
    public void AuditOfStartAndEndAsTheReadmeExampleCallsThem()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        using var tools = new FenmeBexWrapper(new SilentWindowManager());

        // The start and end audits are called on the wrapper with the program directory, in that
        // order.
        tools.AuditProgramStart(dir);
        tools.AuditProgramEnd(dir);

        var audit = File.ReadAllLines(Path.Combine(dir, FenmeBexMain.AuditFileName));
        Assert.Contains("\"Source\":\"Start\"", audit[0]);
        Assert.Contains("\"ProductId\":\"DEMO\"", audit[0]);
        Assert.Single(audit, m => m.Contains("\"Source\":\"End\""));
        // Assert.Contains on the array of lines needs one whole line to equal "ProgramId=DEMO", so
        // the audit file mixes JSON entries with this plain line. The run launcher file must carry
        // the same line.
        Assert.Contains("ProgramId=DEMO", audit);
        Assert.Contains("ProgramId=DEMO", File.ReadAllLines(Path.Combine(dir, RunLauncher.FileName)));

        // Two audits at once both keep their entry.
        Task.WaitAll(FenmeBexMain.Instance.AuditProgramStart(dir), FenmeBexMain.Instance.AuditProgramEnd(dir));
        // The two wrapper calls left one Start and one End entry, and the two concurrent calls
        // must add two more, for 4. A write lost while both audits run at once would leave 3.
        Assert.Equal(4, File.ReadAllLines(Path.Combine(dir, FenmeBexMain.AuditFileName)).Count(m => m.Contains("\"Source\":")));
    }
}
