/*
 * SqlSugar mapping of material groups, which can nest through an optional parent group id.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 素材分组表

    [SugarTable("allelor_material_groups")]
    internal class AllelorMaterialGroups : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }


        /// <summary>
        /// Nullable, so a group without a parent is stored with NULL here.
        /// </summary>
        [SugarColumn(ColumnName = "parent_group_id", ColumnDescription = "父分组id", ColumnDataType = "bigint")]
        public long? parentGroupId { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "分组描述", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string desc { get; set; }

    }
}
