/*
 * Configures a dataview over extended right definitions, each tied to a part_id with a key and
 * description. The part_id column is hidden in the list but editable in the form.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorExtendedRights")]
public class ExtendedRightDvService : DataviewService
{
    public ExtendedRightDvService()
    {

        dataview = new Dataview();
        dataview.table.title = "系统扩展权限定义";
        dataview.table.name = "allelor_extended_rights";
        dataview.table.alias = "a";

        dataview.table.addColumn("id","id").setPrimary();
        dataview.table.addColumn("part_id","栏目").hide();
        dataview.table.addColumn("key","权限KEY 唯一标识");
        dataview.table.addColumn("desc","权限中文描述");


        dataview.form.title = "系统扩展权限定义";
        dataview.form.name = "allelor_extended_rights";
        dataview.form.addColumn("id","id").setPrimary();
        dataview.form.addColumn("part_id","栏目");
        dataview.form.addColumn("key","权限KEY 唯一标识");
        dataview.form.addColumn("desc","权限中文描述");

    }
}
