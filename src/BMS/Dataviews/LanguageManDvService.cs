/*
 * Configures the dataview for the allelor_language table under the key "allelorLanguageMan", the
 * key that the language library form uses to fill its language select. The list view aliases the
 * table as "a", and the form mirrors the same columns for editing.
 */
using System.Dynamic;
using Allelor.Core.Ioc;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.Dataviews
{
    [AllelorService("allelorLanguageMan")]
    public class LanguageManDvService : DataviewMapping.DataviewService
    {
        public LanguageManDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "语言管理";
            dataview.table.name = "allelor_language";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("desc", "语言描述");
            // The TextView map here and the form's select options below use the same "1" and "0"
            // codes and must be kept in step.
            dataview.table.addColumn("is_default", "默认语言")
                .setComponent("AllelorTextView", new
                {
                    map = new JObject
                    {
                        { "1", "是" },
                        { "0", "否" }
                    }
                });
            dataview.table.addColumn("key", "语言唯一标识");
            dataview.table.addColumn("field_suffix", "多语言字段后缀");

            dataview.form.title = "语言管理";
            // The form sets no alias, so its columns get an empty table alias and select
            // unqualified, as in "`desc`".
            dataview.form.name = "allelor_language";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("desc", "语言描述");
            dataview.form.addColumn("is_default", "默认语言")
                .setComponent(
                    "AllelorSelect",
                    new { options = new[] { new { value = "1", label = "是" }, new { value = "0", label = "否" } } }
                );
            dataview.form.addColumn("key", "语言唯一标识");
            dataview.form.addColumn("field_suffix", "多语言字段后缀");
        }
    }
}
