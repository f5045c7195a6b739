/*
 * Configures the dataview for the system operation log table: a list that shows the type as a
 * label alongside the content, and a form for the same two fields.
 */
using System.Dynamic;
using Allelor.Core.Ioc;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.Dataviews
{
    /// <summary>
    /// Key starts with a capital A, unlike most keys; lookups must match its case.
    /// </summary>
    [AllelorService("AllelorSysOperateLogsDvService")]
    public class OperateLogsDvService : DataviewMapping.DataviewService
    {
        public OperateLogsDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "系统操作日志管理";
            dataview.table.name = "allelor_sys_operate_logs";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            // Type codes 0, 1 and 2 are mapped to labels here; the form's options below use the
            // same codes, so both lists have to change together.
            dataview.table.addColumn("type", "类型")
                .setComponent(
                    "AllelorTextView",
                    new
                    {
                        map = new JObject
                        {
                            { "0", "添加" },
                            { "1", "删除" },
                            { "2", "修改" }
                        }
                    }
                );
            dataview.table.addColumn("content", "操作内容");

            dataview.form.title = "系统操作日志管理";
            dataview.form.name = "allelor_sys_operate_logs";
            // Form columns carry no table alias because the form sets none, while list columns are
            // bound to "a".
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("type", "类型")
                .setComponent(
                    "AllelorSelect",
                    new
                    {
                        options = new[]
                        {
                        new { value = "0", label = "添加" },
                        new { value = "1", label = "删除" },
                        new { value = "2", label = "修改" }
                        }
                    }
                );
            dataview.form.addColumn("content", "操作内容");
        }
    }

}
