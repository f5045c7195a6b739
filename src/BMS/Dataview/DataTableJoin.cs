/*
 * One join of a data view, rendered as a SQL JOIN clause from its type, table name, alias, key
 * expressions and optional extra condition.
 */
using System;

namespace Allelor.Bms.Dataview
{
    public class DataTableJoin
    {
        public string name;
        public string type = "LEFT";
        public string foreign = "";
        public string primary = "";
        public string alias;
        public string where;
        public string getAlias()
        {
            return alias != null && alias != "" ? alias : name;
        }
        public string getSelectExpr()
        {
            string tableNameExpr = alias != null && alias != "" ? name + " AS `" + alias + "`" : "`" + name + "`";
            // Example: type "left", name "roles", alias "r", primary "r.id" and foreign
            // "u.role_id" give LEFT JOIN roles AS `r` ON r.id = u.role_id. Without an alias, the
            // table name is backticked instead.
            string joinSql = type.ToUpper() + " JOIN " + tableNameExpr +
                " ON " + primary + " = " + foreign;
            if (where != null && where != "")
            {
                joinSql += " AND " + where;
            }
            return joinSql;
        }
    }
}
