/*
 * Configures the backstage menu part dataview: the list shows name and id, and the form edits the
 * part's page, parent, display position, route, icon and sort order.
 */
using System.Dynamic;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorBackstagePart")]
    public class PartDvService : DataviewMapping.DataviewService
    {
        public PartDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "后台系统栏目管理";
            dataview.table.name = "allelor_parts";
            dataview.table.addColumn("desc", "栏目名称");
            dataview.table.addColumn("id", "栏目编号").setPrimary();

            dataview.form.title = "后台系统栏目管理";
            dataview.form.name = "allelor_parts";
            dataview.form.addColumn("id", "视图编号").setPrimary();
            dataview.form.addColumn("desc", "栏目名称");
            // setRequired comes before setComponent because setComponent returns DataColumn, so
            // only DataColumn members can follow it. The select table reads the
            // "allelorBackstagePage" dataview.
            dataview.form
                .addColumn("page_id", "绑定页面")
                .setRequired(false)
                .setComponent("AllelorSelectTable", new { collection = "allelorBackstagePage" });
            dataview.form.addColumn("parent_id", "父栏目")
            .setRequired(false)
            .setComponent("AllelorTreeSelect",new{
                options="inject:AppService.menuTreeList"
            });
            // The stored position values are the strings "1", "2" and "9".
            dataview.form
                .addColumn("location_shown", "显示的位置")
                .setComponent(
                    "AllelorSelect",
                    new
                    {
                        options = new[]
                        {
                        new { value = "1", label = "主菜单" },
                        new { value = "2", label = "下拉菜单" },
                        new { value = "9", label = "独立页面" }
                        }
                    }
                );
            dataview.form.addColumn("route", "路由").setRequired(false);
            dataview.form.addColumn("icon_name", "栏目图标").setComponent("AllelorIconSelect");
            // The default "0" has no "expr:" prefix, so getDefaultValue returns it unchanged.
            dataview.form
                .addColumn("sort_no", "栏目排序")
                .setRequired(false)
                .setDefaultValue("0");
        }
    }
}
