/*
 * Configures a dataview over stored dataview definitions. The list shows only id, name and
 * description. The form adds the "define" column, edited in AllelorCodeEditor with field "json"
 * and a 1000px height.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("allelorBackstageDataview")]
public class DataviewManDvService : DataviewService
{
    public DataviewManDvService()
    {

        dataview = new Dataview();
        dataview.table.title = "数据视图111";
        dataview.table.name = "allelor_dataviews";
        dataview.table.alias = "bds";
        dataview.table.addColumn("id", "视图编号").setPrimary();
        dataview.table.addColumn("name", "视图名称");
        dataview.table.addColumn("desc","视图描述");




        dataview.form.title =  "数据视图";
        dataview.form.name =  "allelor_dataviews";
        dataview.form.addColumn("id", "视图编号").setPrimary();
        dataview.form.addColumn("name", "视图名称");
        dataview.form.addColumn("desc","视图描述");
        dataview.form.addColumn("define","视图定义").setComponent("AllelorCodeEditor",new {field="json",height="1000px"});
        
    }
}
