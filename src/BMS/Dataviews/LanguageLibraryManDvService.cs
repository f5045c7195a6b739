using Allelor.Core.Ioc;

namespace Allelor.Bms.Dataviews
{
    /// <summary>
    /// Registered under this key; its language selector reads the language dataview
    /// "allelorLanguageMan".
    /// </summary>
    [AllelorService("allelorLanguageLibraryMan")]
    public class LanguageLibraryManDvService : DataviewMapping.DataviewService
    {
        public LanguageLibraryManDvService()
        {
            // 配置 table 属性
            dataview = new DataviewMapping.Dataview();
            dataview.table.title = "语言库";
            dataview.table.name = "allelor_language_library";
            dataview.table.alias = "a";
            dataview.table.addColumn("id", "id").setPrimary();
            dataview.table.addColumn("b.desc", "语言描述");
            dataview.table.addColumn("key", "语言唯一标识");
            dataview.table.addColumn("value", "翻译内容");
            // Joins allelor_language as "b" on a.language_id against b.id for the language's desc.
            dataview.table.leftJoin(new DataviewMapping.DataTable("allelor_language", "b"), "language_id");

            dataview.form.title = "语言库";
            dataview.form.name = "allelor_language_library";
            dataview.form.addColumn("id", "id").setPrimary();
            dataview.form.addColumn("language_id", "所属语言").setComponent("AllelorSelect", new { collection = "allelorLanguageMan" });
            dataview.form.addColumn("key", "语言唯一标识");
            dataview.form.addColumn("value", "翻译内容");
        }
    }
}
