/*
 * Reads the backstage configuration, a JSON object stored under one key in allelor_sys_cfgs.
 */
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Newtonsoft.Json;

namespace Allelor.Bms.Services;

/// <summary>
/// 系统配置
/// </summary>
[AllelorComponent]
public class BmsSystemService
{
    [AllelorInject]
    public DbService db { get; set; }

    /// <summary>
    /// 后台配置 allelor_backstage_cfg, 没有时为 null
    /// </summary>
    public Dictionary<string, object> getAppCfg()
    {
        // A missing row or an empty value gives null, and invalid JSON throws.
        var value = db.getValueByString("SELECT `value` FROM allelor_sys_cfgs WHERE `key`=@key", new { key = "allelor_backstage_cfg" });
        return string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(value);
    }
}
