/*
 * Configures a list view over the allelor_regions table. Each region row has its code, parent
 * code, level, per-level descriptions, pinyin forms, area code and postal code. Only table columns
 * are set here; no form columns are added, so this view defines listing only.
 */
using Allelor.Bms.DataviewMapping;
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews;

[AllelorService("AllelorBmsRegionDv")]
public class AllelorBmsRegionDvService : DataviewService
{
    public AllelorBmsRegionDvService()
    {
        dataview = new Dataview();
        dataview.table.title = "区域";
        dataview.table.name = "allelor_regions";
        dataview.table.alias = "a";
        dataview.table.addColumn("id", "id").setPrimary();
        dataview.table.addColumn("code", "地址代码");
        dataview.table.addColumn("parent_code","父地址代码");
        dataview.table.addColumn("level","层级");
        dataview.table.addColumn("desc","描述");
        dataview.table.addColumn("province_desc","省");
        dataview.table.addColumn("city_desc","市");
        dataview.table.addColumn("district_desc","区");
        dataview.table.addColumn("town_desc","街道");
        dataview.table.addColumn("pinyin","拼音");
        dataview.table.addColumn("jianpin","简拼");
        dataview.table.addColumn("firstchar","首字符");
        dataview.table.addColumn("tel_area_code","区号");
        dataview.table.addColumn("postal_code","邮编");
    }


}
