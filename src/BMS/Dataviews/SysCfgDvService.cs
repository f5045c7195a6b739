/*
 * Configures the system configuration dataview of key and value pairs, listed under alias "a" and
 * edited through a form.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorSysCfgs")]
    public class SysCfgDvService : DataviewMapping.DataviewService
    {
        public SysCfgDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "系统配置";
            dataview.table.name = "allelor_sys_cfgs";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("key", "配置键");
            dataview.table.addColumn("value", "配置值");

            dataview.form.title = "系统配置";
            dataview.form.name = "allelor_sys_cfgs";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("key", "配置键");
            // Only the form uses a multi-line textarea for value; the list column has no component
            // set.
            dataview.form.addColumn("value", "配置值").setComponent("AllelorTextarea");
        }
    }
}
