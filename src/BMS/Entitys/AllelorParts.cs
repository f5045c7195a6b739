/*
 * SqlSugar mapping of menu sections. Each section has a route, a description, a display location,
 * an optional parent for nesting, a sort number and an optional icon.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 栏目表
    [SugarTable("allelor_parts")]
    internal class AllelorParts : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }


        
        /// <summary>
        /// One-character code, 1 for the main menu and 2 for a drop-down per the column
        /// description. The column default is "1".
        /// </summary>
        [SugarColumn(ColumnName = "location_shown", ColumnDescription = "显示位置:1:主菜单,2:下拉菜单", ColumnDataType = "char(1)", DefaultValue = "1", IsNullable = false)]
        public string locationShown { get; set; }


        /// <summary>
        /// Nullable, so a section without a parent stores NULL here.
        /// </summary>
        [SugarColumn(ColumnName = "parent_id", ColumnDescription = "父栏目id", ColumnDataType = "bigint")]
        public long? parentId { get; set; }


        [SugarColumn(ColumnName = "route", ColumnDescription = "页面路由地址", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string route { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "栏目描述", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string desc { get; set; }


        /// <summary>
        /// Declared int(5) with a column default of 0, while the property itself is a nullable int.
        /// </summary>
        [SugarColumn(ColumnName = "sort_no", ColumnDescription = "排序序号", ColumnDataType ="int(5)", DefaultValue ="0", IsNullable = false)]
        public int? sortNo { get; set; }


        [SugarColumn(ColumnName = "icon_name", ColumnDescription = "栏目icon", ColumnDataType = "varchar(50)")]
        public string? iconName { get; set; }

    }
}
