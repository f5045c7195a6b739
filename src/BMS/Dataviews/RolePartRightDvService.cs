/*
 * Configures the dataview that links roles to menu parts, with add, update and delete permission
 * columns; the list and the form cover the same six columns.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorRolePartRights")]
    public class RolePartRightDvService : DataviewMapping.DataviewService
    {
        public RolePartRightDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "角色菜单栏目关联";
            dataview.table.name = "allelor_role_part_rights";
            dataview.table.alias = "a";
            // No join is added, so role_id and part_id come back as the stored ids, not as
            // descriptions.
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("role_id", "父角色");
            dataview.table.addColumn("part_id", "栏目");
            dataview.table.addColumn("allow_add", "允许添加");
            dataview.table.addColumn("allow_update", "允许修改");
            dataview.table.addColumn("allow_delete", "允许删除");

            dataview.form.title = "角色菜单栏目关联";
            dataview.form.name = "allelor_role_part_rights";
            // The form has no alias, so its columns select unqualified, while list columns are
            // qualified with "a".
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("role_id", "父角色");
            dataview.form.addColumn("part_id", "栏目");
            dataview.form.addColumn("allow_add", "允许添加");
            dataview.form.addColumn("allow_update", "允许修改");
            dataview.form.addColumn("allow_delete", "允许删除");
        }
    }
}
