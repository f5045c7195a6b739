/*
 * SqlSugar mapping of system configuration stored as key-value text pairs.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 系统配置表

    [SugarTable("allelor_sys_cfgs")]
    internal class AllelorSysCfgs : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "配置id", IsNullable = false)]
        public long id { get; set; }




        /// <summary>
        /// Keys hold up to 50 characters and values up to 1000, and both are required. Any typed
        /// setting is therefore held as text.
        /// </summary>
        [SugarColumn(ColumnName = "key", ColumnDescription = "配置key", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string key { get; set; }



        [SugarColumn(ColumnName = "value", ColumnDescription = "配置value", ColumnDataType = "varchar(1000)", IsNullable = false)]
        public string value { get; set; }
    }
}
