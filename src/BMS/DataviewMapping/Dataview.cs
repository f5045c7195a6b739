/*
 * Holds a dataview definition, made of a list table and an edit form, and turns the table part
 * into the base SELECT that list and export queries build on through SqlBuilder.
 */
using Allelor.Core.Support;

namespace Allelor.Bms.DataviewMapping
{
    public class Dataview
    {
        public DataTable table { get; set; } = new DataTable();
        public DataForm form { get; set; } = new DataForm();

        public string toQuerySql()
        {
            // A non-blank table.sql is used as written. Otherwise an inner query selects each
            // column expression over the table and its joins, and an outer query re-selects only
            // the backticked aliases from the derived table VT. Two columns aliased id and name
            // therefore give SELECT `id`,`name` FROM(...) AS VT, so conditions and orderings can
            // be written against the aliases.
            string sql = table.sql;
            if (sql == null || sql.Trim() == "")
            {
                var columnExprArr = new List<string>();
                var viewColumnExprArr = new List<string>();
                foreach (var column in table.columns)
                {
                    columnExprArr.Add(column.getSelectExpr());
                    viewColumnExprArr.Add("`" + column.getAlias() + "`");
                }
                sql = "SELECT " + string.Join(",", columnExprArr) + " FROM " + table.getTableNameExpr();
                foreach (DataTableJoin join in table.joins)
                {
                    sql += (" " + join.getSelectExpr());
                }
                sql = "SELECT " + string.Join(",", viewColumnExprArr) + " FROM(" + sql + ") AS VT";
            }
            
            return sql;
        }

        public SqlBuilder query()
        {
            return new SqlBuilder(toQuerySql()); 
        }


        
    }
}
