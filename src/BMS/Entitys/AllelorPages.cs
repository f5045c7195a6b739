/*
 * SqlSugar mapping of pages, each with a route rule, a description and optional page code.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 页面表
    [SugarTable("allelor_pages")]
    internal class AllelorPages : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }

        [SugarColumn(ColumnName = "route", ColumnDescription = "页面路由定义（规则）", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string route { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "页面描述", ColumnDataType = "varchar(150)", IsNullable = false)]
        public string desc { get; set; }



        /// <summary>
        /// A nullable text column, so a page can be stored with a route and description before it
        /// has any code.
        /// </summary>
        [SugarColumn(ColumnName = "code", ColumnDescription = "页面代码", ColumnDataType = "text")]
        public string? code { get; set; }

    }
}
