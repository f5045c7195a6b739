using System.Net;
using System.Net.Mail;
using Allelor.Core.Ioc;

namespace Allelor.Mod.Bms.Services;

/// <summary>
/// 邮件: 按 allelor:email 的配置经 SMTP 发送, 失败时抛出异常
/// </summary>
[AllelorComponent]
public class EmailService
{
    [AllelorSettingValue("allelor:email:host")]
    public string host { get; set; } = "127.0.0.1";

    [AllelorSettingValue("allelor:email:port")]
    public int port { get; set; } = 25;

    [AllelorSettingValue("allelor:email:from")]
    public string from { get; set; }

    [AllelorSettingValue("allelor:email:user")]
    public string user { get; set; }

    [AllelorSettingValue("allelor:email:password")]
    public string password { get; set; }

    public void send(string to, string subject, string htmlContent)
    {
        using var client = new SmtpClient(host, port);
        // Credentials are attached only when a user name is configured. Otherwise the server is
        // contacted without logging in.
        if (!string.IsNullOrEmpty(user))
        {
            client.Credentials = new NetworkCredential(user, password);
        }
        // from must be configured, because MailMessage throws on null or empty. Send throws on
        // delivery failure, and resetPassword relies on that to roll back.
        using var message = new MailMessage(from, to, subject, htmlContent) { IsBodyHtml = true };
        client.Send(message);
    }
}
