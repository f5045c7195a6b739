/*
 * Describes the list view of a dataview: the main table, its displayed columns, separate filter
 * columns and the default row count. Columns and filters are both created with createColumn from
 * BasData, so an undotted name is bound to the table's alias as it is at the time of the call; the
 * alias must be set before columns are added. Joins added with leftJoin or rightJoin from BasData
 * supply the other aliases that dotted names refer to. export gathers the settings into a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Allelor.Bms.DataviewMapping
{
    public class DataTable : BasData
    {
        /// <summary>
        /// SQL语句
        /// </summary>
        public string sql;

        /// <summary>
        /// 默认查询行数
        /// </summary>
        public int recCount = 10;

        /// <summary>
        /// 过滤列
        /// </summary>
        public List<DataColumn> filters = new List<DataColumn>();

        /// <summary>
        /// 列数据
        /// </summary>
        public List<TableColumn> columns = new List<TableColumn>();

        /// <summary>
        /// 构造方法
        /// </summary>
        public DataTable() { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="alias"></param>
        public DataTable(string name, string alias) : base(name, alias) { }

        /// <summary>
        /// 添加一个列
        /// </summary>
        /// <param name="name">列的名称，可以包含表名，如果没有表名的话默认为 表的别名</param>
        /// <param name="alias">列的别名</param>
        /// <param name="title">列的标题</param>
        /// <returns>TableColumn</returns>
        public TableColumn addColumn(string name, string alias, string title)
        {
            var col = this.createColumn<TableColumn>(name, alias, title);
            this.columns.Add(col);
            return col;
        }

        public TableColumn addColumn(string name, string title)
        {
            // An empty alias makes the column derive its alias from the name.
            return this.addColumn(name, "", title);
        }

        /// <summary>
        /// 添加一个过滤列
        /// </summary>
        /// <param name="name">列的名称，可以包含表名，如果没有表名的话默认为 表的别名</param>
        /// <param name="alias">列的别名</param>
        /// <param name="title">列的标题</param>
        /// <returns>TableColumn</returns>
        public TableColumn addFilterColumn(string name, string alias, string title)
        {
            // Filter columns are kept in filters, apart from the displayed columns, and are
            // exported under "filterColumns".
            TableColumn col = this.createColumn<TableColumn>(name, alias, title);
            filters.Add(col);
            return col;
        }

        public TableColumn addFilterColumn(string name, string title)
        {
            return this.addFilterColumn(name, "", title);
        }

        /// <summary>
        /// 导出所有属性
        /// </summary>
        public Dictionary<string, dynamic> export()
        {
            Dictionary<string, dynamic> re = new Dictionary<string, dynamic>();
            if (!String.IsNullOrEmpty(this.title))
            {
                re.Add("title", this.title);
            }
            if (this.filters.Count() > 0)
            {
                re.Add("filterColumns", this.filters.Select((col) => col.export()).ToList());
            }
            if (this.columns.Count() > 0)
            {
                re.Add("columns", this.columns.Select((col) => col.export()).ToList());
            }
            // A recCount of zero or below is left out of the export; the default of 10 is exported
            // unless it is changed.
            if (this.recCount > 0)
            {
                re.Add("recCount", this.recCount);
            }
            return re;
        }
    }
}
