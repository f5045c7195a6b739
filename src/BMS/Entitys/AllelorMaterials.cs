/*
 * SqlSugar mapping of materials. Each row belongs to a material group and records a type code, an
 * optional description and a stored path.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 素材表

    [SugarTable("allelor_materials")]
    internal class AllelorMaterials : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }



        [SugarColumn(ColumnName = "material_group_id", ColumnDescription = "素材分组id", ColumnDataType = "bigint", IsNullable = false)]
        public long? materialGroupId { get; set; }


        /// <summary>
        /// Single-character code. Per the column description, 1 is image, 2 video, 3 audio, 4
        /// document, 5 rich text and 6 other.
        /// </summary>
        [SugarColumn(ColumnName = "type", ColumnDescription = "素材类型:1图片,2视频,3音频,4文档,5图文,6:其他", ColumnDataType = "char(1)", IsNullable = false)]
        public string type { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "素材描述", ColumnDataType = "varchar(50)")]
        public string? desc { get; set; }

        [SugarColumn(ColumnName = "path", ColumnDescription = "素材路径", ColumnDataType = "varchar(255)", IsNullable = false)]
        public string path { get; set; }

    }
}
