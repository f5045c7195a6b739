/*
 * Configures only the list view of the system log table, with 100 rows by default and no form
 * columns.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorBackstageLog")]
    public class LogDvService : DataviewMapping.DataviewService
    {
        public LogDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "系统日志列表";
            dataview.table.name = "allelor_sys_logs";
            dataview.table.alias = "bsl";
            dataview.table.recCount = 100;
            dataview.table.addColumn("id", "页面编号").setPrimary();
            // setWidth comes first because setExpr and setComponent return DataColumn, which has
            // no setWidth. The CASE expression refers to bsl.type, so it depends on the table
            // alias above staying "bsl". It turns the type code into colored span markup that the
            // component is told to render as HTML.
            dataview.table.addColumn("type", "日志类型")
                .setWidth("100px")
                .setExpr("CASE bsl.type WHEN 0 THEN '<span style=\"color:red;\">错误</span>' WHEN 1 THEN '<span style=\"color:#ffc107;\">警告</span>' ELSE '<span style=\"color:#009688;\">消息</span>' END")
                .setComponent("AllelorTextView", new { render = "html" });
            dataview.table.addColumn("msg", "日志内容")
                .setComponent("AllelorTextView", new { render = "html", textAlign = "left" });
        }
    }
}
