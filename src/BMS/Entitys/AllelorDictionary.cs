/*
 * SqlSugar mapping of a key-value dictionary table in which each entry also records a type label
 * for its value.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 字典表

    [SugarTable("allelor_dictionary")]
    internal class AllelorDictionary : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "字典id", IsNullable = false)]
        public long id { get; set; }


        /// <summary>
        /// The key holds up to 50 characters and value up to 1000. The type column is a separate
        /// label of up to 100 characters, and all three columns are required.
        /// </summary>
        [SugarColumn(ColumnName = "key", ColumnDescription = "键", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string key { get; set; }


        
        [SugarColumn(ColumnName = "value", ColumnDescription = "值", ColumnDataType = "varchar(1000)", IsNullable = false)]
        public string value { get; set; }


        
        [SugarColumn(ColumnName = "type", ColumnDescription = "值类型", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string type { get; set; }


    }
}
