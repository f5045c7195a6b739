/*
 * Configures a dataview over the administrator-to-menu-part table. Each row pairs an administrator
 * with a part and carries the allow_add, allow_update and allow_delete flags. The list shows up to
 * 1000 rows, and the form exposes the same six columns for editing.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorAdminPartRights")]
public class AdminPartRightDvService : DataviewService
{
    public AdminPartRightDvService()
    {
        dataview = new Dataview();
        dataview.table.title = "管理员菜单栏目关联";
        dataview.table.name = "allelor_administrator_part_rights";
        dataview.table.alias = "a";

        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("administrator_id","管理员");
        dataview.table.addColumn("part_id","栏目");
        dataview.table.addColumn("allow_add","允许添加");
        dataview.table.addColumn("allow_update","允许修改");
        dataview.table.addColumn("allow_delete","允许删除");

        dataview.table.recCount = 1000;


        dataview.form.title = "管理员菜单栏目关联";
        dataview.form.name = "allelor_administrator_part_rights";
        dataview.form.addColumn("id","id").setPrimary();
        dataview.form.addColumn("administrator_id","管理员");
        dataview.form.addColumn("part_id","栏目");
        dataview.form.addColumn("allow_add","允许添加");
        dataview.form.addColumn("allow_update","允许修改");
        dataview.form.addColumn("allow_delete","允许删除");

    }
}
