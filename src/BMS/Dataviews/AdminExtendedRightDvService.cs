/*
 * Configures a dataview over the administrator-to-extended-right link table, listing up to 1000
 * rows and pulling each right's key and part from the rights table. The form edits only the link's
 * own three columns.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorAdminExtendedRights")]
public class AdminExtendedRightDvService : DataviewService
{
    public AdminExtendedRightDvService()
    {
        dataview = new Dataview();
        dataview.table.title = "系统管理员的扩展权限";
        dataview.table.name = "allelor_administrator_extended_rights";
        dataview.table.alias = "a";

        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("administrator_id","管理员");
        dataview.table.addColumn("extended_right_id","权限id").hide();
        dataview.table.addColumn("b.key","权限KEY");
        dataview.table.addColumn("b.part_id","权限所属栏目").hide();

        dataview.table.recCount = 1000;
        // The joined table gets alias "b", which is why the "b.key" and "b.part_id" columns above
        // resolve; the local key column "extended_right_id" is named as the join field.
        dataview.table.leftJoin(new DataTable("allelor_extended_rights","b"),"extended_right_id");


        dataview.form.title = "系统管理员的扩展权限";
        dataview.form.name = "allelor_administrator_extended_rights";
        dataview.form.addColumn("id","id").setPrimary();
        dataview.form.addColumn("administrator_id","管理员");
        dataview.form.addColumn("extended_right_id","权限");


    }
}
