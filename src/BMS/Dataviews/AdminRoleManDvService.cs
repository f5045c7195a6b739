/*
 * Configures a dataview over the table linking administrators to roles, with the same three
 * columns in list and form. In the form, administrator_id is rendered with the AllelorTextarea
 * component rather than the default input.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorAdministratorRoles")]
public class AdminRoleManDvService : DataviewService
{
    public AdminRoleManDvService()
    {


        dataview = new Dataview();
        dataview.table.title = "系统管理员角色";
        dataview.table.name = "allelor_administrator_roles";
        dataview.table.alias = "a";
        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("role_id","角色id");
        dataview.table.addColumn("administrator_id","管理员id");


        dataview.form.title =  "系统管理员角色";
        dataview.form.name =  "allelor_administrator_roles";
        dataview.form.addColumn("id","id").setPrimary();
        dataview.form.addColumn("role_id","角色id");
        dataview.form.addColumn("administrator_id","管理员id").setComponent("AllelorTextarea");
        
    }
}
