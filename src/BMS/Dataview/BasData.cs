/*
 * Table-level settings that DataForm and DataTable inherit: display title, table name, optional
 * alias, soft-delete and primary-key column names, and joins.
 */
using System.Collections.Generic;

namespace Allelor.Bms.Dataview
{
    public class BasData
    {
        public string tableAlias
        {
            get
            {
                return alias != null && alias != "" ? alias : name;
            }
        }
        public string getAlias()
        {
            return tableAlias;
        }
        public string tableNameExpr
        {
            get
            {
                // Only the alias is backticked: name "users" with alias "u" gives "users AS `u`",
                // and an empty alias gives plain "users".
                return name + (alias != null && alias != "" ? " AS `" + alias + "`" : "");
            }
        }
        public string getTableNameExpr()
        {
            return tableNameExpr;
        }

        public string title = "";
        public string name = "";
        public string alias = "";
        public string markDeleteFieldName = "";
        public string primaryKeyFieldName = "id";
        public List<DataTableJoin> joins = new List<DataTableJoin>();

    }
}
