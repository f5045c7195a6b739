/*
 * Builds a query from a base statement plus optional WHERE and ORDER BY text, set through chained
 * calls in any order.
 */
namespace Allelor.Core.Support;

/// <summary>
/// 在查询语句后加上 WHERE 与 ORDER BY
/// </summary>
public class SqlBuilder
{
    private readonly string sql;
    private string where = "";
    private string orderBy = "";

    public SqlBuilder(string sql)
    {
        this.sql = sql;
    }

    public SqlBuilder setWhere(string where)
    {
        this.where = where;
        return this;
    }

    public SqlBuilder setOrderBy(string orderBy)
    {
        this.orderBy = orderBy;
        return this;
    }

    public string toSql()
    {
        // The fragments are inserted as raw text, and an empty or null fragment is left out.
        // Example: base "SELECT * FROM t" with where "a=1" gives "SELECT * FROM t WHERE a=1".
        return sql
            + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where)
            + (string.IsNullOrEmpty(orderBy) ? "" : " ORDER BY " + orderBy);
    }
}
