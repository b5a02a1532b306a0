using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace ElriLia.Model.SupportRequest;

/// <summary>
/// Sends a support request by mail to the support service.
/// </summary>
public class SupportRequestSender
{
    private readonly SupportRequestParameters _parameters;

    public SupportRequestSender(SupportRequestParameters parameters)
    {
        _parameters = parameters;
    }

    /// <summary>
    /// Mail server and address of the support service; the host program sets them.
    /// </summary>
    public static string SmtpHost { get; set; } = "localhost";
    public static int SmtpPort { get; set; } = 25;
    public static string SupportMail { get; set; } = "support@vendor.example";

    /// <summary>
    /// Returns 0 when the mail went out, the server's status code when it refused it, and -1
    /// for any other failure (a wrong address, a missing attachment, no server).
    /// </summary>
    public async Task<int> Send()
    {
        try
        {
            using var mail = new MailMessage(_parameters.Email, SupportMail, _parameters.Subject, _parameters.BuildBody(true)) { IsBodyHtml = true };
            foreach (var file in _parameters.AttachedFiles ?? Enumerable.Empty<SupportRequestAttachment>())
            {
                mail.Attachments.Add(new Attachment(file.FullName));
            }
            using var client = new SmtpClient(SmtpHost, SmtpPort);
            await client.SendMailAsync(mail);
            return 0;
        }
        catch (SmtpException e)
        {
            return (int)e.StatusCode;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
