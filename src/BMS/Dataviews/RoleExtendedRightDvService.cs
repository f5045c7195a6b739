/*
 * Configures the role extended rights dataview, listing each role's rights with the right's key
 * and part pulled from allelor_extended_rights.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    /// <summary>
    /// Maps roles to extended rights.
    /// </summary>
    [AllelorService("allelorRoleExtendedRights")]
    public class RoleExtendedRightDvService : DataviewMapping.DataviewService
    {
        public RoleExtendedRightDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "系统角色的扩展权限";
            dataview.table.name = "allelor_role_extended_rights";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("role_id", "角色");
            dataview.table.addColumn("extended_right_id", "权限id").hide();
            dataview.table.addColumn("b.key", "权限KEY");
            dataview.table.addColumn("b.part_id", "权限所属栏目").hide();
            // 1000 replaces the default row count of 10 and is exported as is.
            dataview.table.recCount = 1000;
            // Gives "LEFT JOIN allelor_extended_rights AS `b` ON b.id = a.extended_right_id",
            // which supplies the b.key and b.part_id columns above.
            dataview.table.leftJoin(
                new DataviewMapping.DataTable("allelor_extended_rights", "b"),
                "extended_right_id"
            );

            dataview.form.title = "系统角色的扩展权限";
            dataview.form.name = "allelor_role_extended_rights";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("role_id", "角色");
            // The form stores only the two ids, without the joined fields.
            dataview.form.addColumn("extended_right_id", "权限");
        }
    }
}
