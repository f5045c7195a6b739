/*
 * Configures the material group dataview, where groups form a tree through parent_group_id.
 */
using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorMaterialsGroupsMan")]
    public class MaterialGroupManDvService : DataviewMapping.DataviewService
    {
        public MaterialGroupManDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "素材分组管理";
            dataview.table.name = "allelor_material_groups";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("b.desc", "parentDesc", "父分组");
            dataview.table.addColumn("b.id", "parentId", "父分组id").hide();
            dataview.table.addColumn("desc", "视图描述");
            // This is a self-join: the same table under alias "b" gives "LEFT JOIN
            // allelor_material_groups AS `b` ON b.id = a.parent_group_id", so groups without a
            // parent get NULL in parentDesc and parentId.
            dataview.table.leftJoin(
                new DataviewMapping.DataTable("allelor_material_groups", "b"),
                "parent_group_id"
            );

            dataview.form.title = "素材分组管理";
            dataview.form.name = "allelor_material_groups";
            dataview.form.addColumn("id", "id").setPrimary();
            // The select draws its options from this dataview's own key, so any existing group can
            // be chosen as the parent.
            dataview.form.addColumn("parent_group_id", "选择父分组")
                .setComponent("AllelorSelect", new { dataview = "allelorMaterialsGroupsMan" });
            dataview.form.addColumn("desc", "分组描述");
        }
    }

}
