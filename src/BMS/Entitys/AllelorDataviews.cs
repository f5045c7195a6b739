/*
 * SqlSugar mapping of the table of stored data views, each with a name, a description and a
 * definition text.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 虚拟表

    [SugarTable("allelor_dataviews")]
    internal class AllelorDataviews : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }


        [SugarColumn(ColumnName = "name", ColumnDescription = "视图名称", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string name { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "视图描述", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string desc { get; set; }



        /// <summary>
        /// Held as a text column, so the definition is not bound by the 150-character limit placed
        /// on name and desc.
        /// </summary>
        [SugarColumn(ColumnName = "define", ColumnDescription = "视图定义", ColumnDataType = "text", IsNullable = false)]
        public string define { get; set; }
    }
}
