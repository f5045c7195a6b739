/*
 * Decides whether a client IP may proceed. It reads login whitelist rows of type '0' that are
 * valid and not deleted, and an empty list lets every IP through.
 */
using Allelor.Core.Ioc;
using Allelor.Core.Services;

namespace Allelor.Bms.Services;

/// <summary>
/// IP 白名单
/// </summary>
[AllelorComponent]
public class BmsIpWhiteListService
{
    [AllelorInject]
    public DbService db { get; set; }

    /// <summary>
    /// 没有有效的登录白名单(type 0)时全部允许, 否则只允许名单中的 ip
    /// </summary>
    public bool verify(string ip)
    {
        var whitelist = db.query("SELECT ip FROM allelor_ip_whitelists WHERE type='0' AND valid=1 AND is_delete=0");
        return whitelist.Count == 0 || whitelist.Any(row => row["ip"]?.ToString() == ip);
    }
}
