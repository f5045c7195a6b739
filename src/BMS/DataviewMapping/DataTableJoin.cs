using System;

namespace Allelor.Bms.DataviewMapping
{
    /// <summary>
    /// One JOIN clause of a view query, built by BasData.join.
    /// </summary>
    public class DataTableJoin
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 数据表别名
        /// </summary>
        public string alias { get; set; }

        /// <summary>
        /// The type of join
        /// </summary>
        public string type{get;set;} = "LEFT";

        /// <summary>
        /// 主键，格式为[表名].[列名]
        /// </summary>
        public string primary{get;set;} = "";

        /// <summary>
        /// 外键，格式为[表名].[列名]
        /// </summary>
        public string foreign{get;set;} = "";

        /// <summary>
        /// 索引条件表达式
        /// </summary>
        public string where{get;set;}

        public DataTableJoin() { }

        /// <summary>
        /// 获取数据表别名
        /// </summary>
        /// <returns></returns>
        public string getAlias()
        {
            return alias != null && alias != "" ? alias : name;
        }

        public string getSelectExpr()
        {
            // With an alias the table name is left unquoted, e.g. allelor_roles AS `b`; without
            // one it is backtick-quoted.
            string tableName = alias != null && alias != "" ? name + " AS `" + alias + "`": "`" + name + "`";
            // Gives "LEFT JOIN allelor_language AS `b` ON b.id = a.language_id".
            string select = this.type.ToUpper() + " JOIN " + tableName + " ON " + primary + " = " +foreign;
            if(where!=null && where!="")
            {
                // The condition is part of the join's ON, so later joins and a WHERE may follow.
                select+=" AND " + where;
            }
            return select;
        }
        public DataTableJoin setWhere(string where)
        {
            this.where = where;
            return this;
        }
    }
}
