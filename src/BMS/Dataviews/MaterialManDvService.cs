/*
 * Configures the material dataview: a list over allelor_materials with its group description
 * pulled from allelor_material_groups, and a form for entering one material. The group select in
 * the form reads the dataview registered as "allelorMaterialsGroupsMan". The type codes 1 to 6
 * appear twice, as a label map in the list and as select options in the form, so both must change
 * together.
 */
using System.Dynamic;
using Allelor.Core.Ioc;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorMaterialMan")]
    public class MaterialManDvService : DataviewMapping.DataviewService
    {
        public MaterialManDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "素材管理";
            dataview.table.name = "allelor_materials";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            // The raw group id stays in the result but is hidden, next to the joined description.
            dataview.table.addColumn("material_group_id", "分组id").hide();
            // Without the join below the alias "b" would not exist in the query.
            dataview.table.addColumn("b.desc", "groupDesc", "所属分组");
            dataview.table.addColumn("type", "素材类型")
                .setComponent(
                    "AllelorTextView",
                    new
                    {
                        map = new JObject
                        {
                            { "1", "图片" },
                            { "2", "视频" },
                            { "3", "音频" },
                            { "4", "文档" },
                            { "5", "图文" },
                            { "6", "其他" }
                        }
                    }
                );
            dataview.table.addColumn("desc", "素材描述");
            // The same path is shown as an image in the list and set through an upload component
            // in the form.
            dataview.table.addColumn("path", "素材路径").setComponent("AllelorImageView");
            dataview.table.addColumn("created_at", "创建时间");
            // Produces "LEFT JOIN allelor_material_groups AS `b` ON b.id = a.material_group_id";
            // rows whose group is missing still appear, with a NULL groupDesc.
            dataview.table.leftJoin(
                new DataviewMapping.DataTable("allelor_material_groups", "b"),
                "material_group_id"
            );

            dataview.form.title = "素材管理";
            dataview.form.name = "allelor_materials";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("material_group_id", "请选择所属分组")
                .setComponent("AllelorSelect", new { dataview = "allelorMaterialsGroupsMan" });
            dataview.form.addColumn("type", "素材类型")
                .setComponent(
                    "AllelorSelect",
                    new
                    {
                        options = new[]
                        {
                        new { value = "1", label = "图片" },
                        new { value = "2", label = "视频" },
                        new { value = "3", label = "音频" },
                        new { value = "4", label = "文档" },
                        new { value = "5", label = "图文" },
                        new { value = "6", label = "其他" }
                        }
                    }
                );
            dataview.form.addColumn("desc", "素材描述");
            dataview.form.addColumn("path", "素材路径").setComponent("AllelorUpload");
        }
    }
}
