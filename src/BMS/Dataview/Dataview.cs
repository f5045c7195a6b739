/*
 * Holds a dataview's table and form definitions, exports them as nested dictionaries, and produces
 * the table's SELECT statement, using either the stored sql or one assembled from its columns and
 * joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Allelor.Core.Support;

namespace Allelor.Bms.Dataview
{
    public class Dataview
    {
        public Dictionary<string, Dictionary<string, object>> exportViewDefine()
        {
            Dictionary<string, Dictionary<string, object>> data = new Dictionary<string, Dictionary<string, object>>();
            // Only non-null parts are exported, so the result may hold neither, one or both of the
            // keys table and form.
            if (table is not null)
            {
                data.Add("table", table.export());
            }
            if (form is not null)
            {
                data.Add("form", form.export());
            }
            return data;
        }
        public string toQuerySql()
        {
            string sql = table.sql;
            // A table sql that is null or whitespace-only triggers generation; any other value is
            // returned exactly as written.
            if (sql is null || !(sql.Trim() != ""))
            {
                StringBuilder stringBuilder = new StringBuilder();
                sql = "";
                List<string> filedsLists = new List<string>();
                List<string> retFiledLists = new List<string>();
                foreach (var dataColumn in table.columns)
                {
                    filedsLists.Add(dataColumn.getSelectExpr());
                    retFiledLists.Add("`" + dataColumn.getAlias() + "`");
                }
                sql = "SELECT "+string.Join(",", filedsLists)+ " FROM " + table.getTableNameExpr();
                foreach (var join in table.joins)
                {
                    sql += " " + join.getSelectExpr();
                }
                // The generated query is wrapped as derived table VT and re-selected by backticked
                // alias, so callers see only alias names; e.g. columns aliased id and name give
                // SELECT `id`,`name` FROM(...) AS VT.
                sql = "SELECT " + string.Join(",", retFiledLists) + " FROM(" + sql + ") AS VT";
            }
            return sql;
        }
        public SqlBuilder query()
        {
            return new SqlBuilder(toQuerySql());
        }
        public DataTable table = new DataTable();
        public DataForm form = new DataForm();
    }
}
