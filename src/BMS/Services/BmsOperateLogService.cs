/*
 * Records administrator operations in allelor_sys_operate_logs. The three public writers differ
 * only in the type code they pass to writeLog: "0" add, "1" delete, "2" update. Each call inserts
 * one row with the operator and the server's local time.
 */
using Allelor.Core.Ioc;
using Allelor.Core.Services;

namespace Allelor.Bms.Services;

/// <summary>
/// 操作日志: type 0 添加, 1 删除, 2 修改
/// </summary>
[AllelorComponent]
public class BmsOperateLogService
{
    [AllelorInject]
    public DbService db { get; set; }

    public void writeAddLog(string content, string operatorId)
    {
        writeLog("0", content, operatorId);
    }

    public void writeDeleteLog(string content, string operatorId)
    {
        writeLog("1", content, operatorId);
    }

    public void writeUpdateLog(string content, string operatorId)
    {
        writeLog("2", content, operatorId);
    }

    private void writeLog(string type, string content, string operatorId)
    {
        db.insert("allelor_sys_operate_logs", new Dictionary<string, object>
        {
            ["type"] = type,
            ["content"] = content,
            ["create_administrator_id"] = operatorId,
            ["created_at"] = DateTime.Now,
        });
    }
}
