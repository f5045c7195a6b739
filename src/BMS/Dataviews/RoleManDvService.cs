/*
 * Configures the system role dataview, where roles form a tree through parent_role_id.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    /// <summary>
    /// Registered under sysRolesMan, not a allelor prefix.
    /// </summary>
    [AllelorService("sysRolesMan")]
    public class RoleManDvService : DataviewMapping.DataviewService
    {
        public RoleManDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "系统角色";
            dataview.table.name = "allelor_roles";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            // Because alias "parentId" differs from the name, this selects "a.`parent_role_id` AS
            // `parentId`".
            dataview.table.addColumn("parent_role_id", "parentId", "父角色");
            dataview.table.addColumn("desc", "描述");

            dataview.form.title = "角色信息";
            dataview.form.name = "allelor_roles";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("parent_role_id", "父角色")
                .setRequired(false)
                .setComponent("AllelorTreeSelect", new { options = "inject:UserService.roles" });
            dataview.form.addColumn("desc", "描述");
            // valid is hidden from the form but still carries the default "1", which
            // getDefaultValue returns unchanged since it has no "expr:" prefix.
            dataview.form.addColumn("valid", "状态").hide().setDefaultValue("1");
        }
    }
}
