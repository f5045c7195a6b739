using System;
using System.Collections.Generic;

namespace Allelor.Bms.DataviewMapping
{
    /// <summary>
    /// Shared base for a table or form definition: table name, alias, key field and joins.
    /// </summary>
    public class BasData
    {
        /// <summary>
        /// 数据视图标题
        /// </summary>
        public string title = "";

        /// <summary>
        /// 数据表名称
        /// </summary>
        public string name = "M_T";

        /// <summary>
        /// 数据表别名
        /// </summary>
        public string alias = "";

        /// <summary>
        /// 删除字段
        /// </summary>
        public string markDeleteFieldName = "";

        /// <summary>
        /// 数据表的主键字段名
        /// </summary>
        public string primaryKeyFieldName = "id";

        /// <summary>
        /// 关联查询
        /// </summary>
        public List<DataTableJoin> joins = new List<DataTableJoin>();

        public BasData() { }

        public BasData(string name, string alias)
        {
            this.alias = alias;
            this.name = name;
        }

        /// <summary>
        /// 创建数据列
        /// </summary>
        /// <param name="name"></param>
        /// <param name="alias"></param>
        /// <param name="title"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T createColumn<T>(string name, string alias, string title)
            where T : DataColumn, new()
        {
            // A dotted name such as "b.desc" binds the column to that table alias; only the first
            // two parts are used.
            string[] tableAliasName = name.Split(".");
            string tableAlias = this.alias;
            if (tableAliasName.Length > 1)
            {
                tableAlias = tableAliasName[0];
                name = tableAliasName[1];
            }
            T col = new T();
            col.title = title;
            col.name = name;
            col.alias = alias;
            // A new column starts with an empty tableAlias, but setting name already
            // stores the prefix, so this fills in only undotted names.
            if (String.IsNullOrEmpty(col.tableAlias))
            {
                col.tableAlias = tableAlias;
            }
            return col;
        }

        /// <summary>
        /// A foreign name without a dot is qualified with this table's alias, e.g. "language_id"
        /// becomes "a.language_id"; the join always matches on the joined table's primary key.
        /// </summary>
        public DataTableJoin join(string type, DataTable joinTable, string foreignName)
        {
            DataTableJoin join =
                new DataTableJoin()
                {
                    type = type,
                    name = joinTable.name,
                    alias = joinTable.alias,
                    foreign =
                        foreignName.Split(".").Length > 1
                            ? foreignName
                            : getAlias() + "." + foreignName,
                    primary = joinTable.getAlias() + "." + joinTable.primaryKeyFieldName,
                };
            joins.Add(join);
            return join;
        }

        public DataTableJoin leftJoin(DataTable joinTable, string foreignName)
        {
            return join("LEFT", joinTable, foreignName);
        }

        public DataTableJoin rightJoin(DataTable joinTable, string foreignName)
        {
            return join("RIGHT", joinTable, foreignName);
        }

        /// <summary>
        /// 获取数据表别名
        /// </summary>
        /// <returns></returns>
        public string getAlias()
        {
            // Falls back to the table name when no alias is set, matching how unaliased tables
            // qualify columns.
            return alias != null && alias != "" ? alias : name;
        }

        /// <summary>
        /// 获取表名的表达式
        /// </summary>
        /// <returns></returns>
        public string getTableNameExpr()
        {
            // Gives "allelor_roles AS `a`", or just the bare name when there is no alias.
            return name + (alias != null && alias != "" ? " AS `" + alias + "`" : "");
        }
    }
}
