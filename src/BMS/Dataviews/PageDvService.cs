/*
 * Configures the backstage page dataview with a list of id, route and description, and a form that
 * also edits the page template as JSON.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorBackstagePage")]
    public class PageDvService : DataviewMapping.DataviewService
    {
        public PageDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "后台页面管理";
            dataview.table.name = "allelor_pages";
            // No table alias is set, so these columns are bound to an empty alias and select
            // unqualified, as in "`route`", and the table name is used without AS.
            dataview.table.addColumn("id", "页面编号").setPrimary();
            dataview.table.addColumn("route", "路由定义");
            dataview.table.addColumn("desc", "页面描述");

            dataview.form.title = "后台页面管理";
            dataview.form.name = "allelor_pages";
            dataview.form.addColumn("id", "页面编号").setPrimary();
            dataview.form.addColumn("route", "路由定义");
            dataview.form.addColumn("desc", "页面描述");
            dataview.form
                .addColumn("code", "页面模板")
                .setComponent("AllelorCodeEditor", new { syntax = "json" });
        }
    }
}
