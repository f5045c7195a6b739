/*
 * Runs parameterized SQL over one lazily opened MySQL connection per instance and returns rows as
 * dictionaries keyed by column name. Every statement is built by command, which binds
 * anonymous-object or dictionary parameters and attaches the current transaction. Paging first
 * counts the query as a subquery, then reruns it with LIMIT. Transactions are tracked by a depth
 * counter, and only the outermost commit commits. Dispose releases the connection and any open
 * transaction.
 */
using System.Data.Common;
using Allelor.Core.Ioc;
using MySqlConnector;

namespace Allelor.Core.Services;

/// <summary>
/// 数据库: 每个请求一个连接; 事务可嵌套, 最外层提交, 任一层回滚即回滚全部
/// </summary>
[AllelorComponent]
public class DbService : IDisposable
{
    [AllelorSettingValue("ConnectionStrings:allelor")]
    public string connectionString { get; set; }

    /// <summary>
    /// Created on first use by the connection property, so an instance that never runs SQL never
    /// connects.
    /// </summary>
    private MySqlConnection _connection;
    private MySqlTransaction transaction;
    /// <summary>
    /// Number of beginTransaction calls not yet ended by a commit or rollback.
    /// </summary>
    private int transactionDepth;

    private MySqlConnection connection
    {
        get
        {
            if (_connection == null)
            {
                _connection = new MySqlConnection(connectionString);
                _connection.Open();
            }
            return _connection;
        }
    }

    public string database => connection.Database;

    /// <summary>
    /// The @ parameters of a statement: a dictionary as it is, else the properties of an anonymous object.
    /// </summary>
    private static Dictionary<string, object> parameters(object param)
    {
        // Example: new { id = 5 } becomes { "id": 5 }, and null gives an empty set. A dictionary
        // argument is returned as the same object.
        return param as Dictionary<string, object>
            ?? param?.GetType().GetProperties().ToDictionary(property => property.Name, property => property.GetValue(param))
            ?? new Dictionary<string, object>();
    }

    private MySqlCommand command(string sql, object param)
    {
        var cmd = connection.CreateCommand();
        cmd.CommandText = sql;
        // Puts every statement inside the open transaction, if there is one.
        cmd.Transaction = transaction;
        foreach (var value in parameters(param))
        {
            // Null values are sent as SQL NULL.
            cmd.Parameters.AddWithValue("@" + value.Key, value.Value ?? DBNull.Value);
        }
        return cmd;
    }

    public List<Dictionary<string, object>> query(string sql)
    {
        return query(sql, null);
    }

    public List<Dictionary<string, object>> query(string sql, object param)
    {
        using var cmd = command(sql, param);
        using DbDataReader reader = cmd.ExecuteReader();
        var rows = new List<Dictionary<string, object>>();
        while (reader.Read())
        {
            var row = new Dictionary<string, object>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                // NULL columns come back as null. If two columns share a name, the later one
                // overwrites the earlier, so aliases must be distinct.
                row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            }
            rows.Add(row);
        }
        return rows;
    }

    public int execute(string sql)
    {
        return execute(sql, null);
    }

    public int execute(string sql, object param)
    {
        using var cmd = command(sql, param);
        return cmd.ExecuteNonQuery();
    }

    public string getValueByString(string sql, object param)
    {
        // Reads the first column of the first row. No row or a NULL value gives null.
        return query(sql, param).FirstOrDefault()?.Values.FirstOrDefault()?.ToString();
    }

    public List<Dictionary<string, object>> queryPageList(string sql, int pageNo, int pageSize, out int total)
    {
        return queryPageList(sql, pageNo, pageSize, out total, null);
    }

    public List<Dictionary<string, object>> queryPageList(string sql, int pageNo, int pageSize, out int total, object param)
    {
        // The PAGE_T alias is needed because MySQL requires a name for a derived table.
        using (var cmd = command($"SELECT COUNT(*) FROM ({sql}) AS PAGE_T", param))
        {
            total = Convert.ToInt32(cmd.ExecuteScalar());
        }
        return queryPageList(sql, pageNo, pageSize, param);
    }

    public List<Dictionary<string, object>> queryPageList(string sql, int pageNo, int pageSize)
    {
        return queryPageList(sql, pageNo, pageSize, null);
    }

    private List<Dictionary<string, object>> queryPageList(string sql, int pageNo, int pageSize, object param)
    {
        // Copies the parameters so the paging keys are not added to the caller's dictionary.
        var values = new Dictionary<string, object>(parameters(param));
        // Page numbers below 1 count as page 1. pageNo 3 with pageSize 20 gives offset 40, and
        // pageNo 0 gives offset 0.
        values["pageOffset"] = (Math.Max(pageNo, 1) - 1) * pageSize;
        values["pageSize"] = pageSize;
        return query(sql + " LIMIT @pageOffset, @pageSize", values);
    }

    /// <summary>
    /// 插入一行, 返回新的 id
    /// </summary>
    public long insert(string table, Dictionary<string, object> values)
    {
        var names = values.Keys.ToList();
        // Values are bound by position as @p0, @p1 and so on, so key text never becomes a
        // parameter name. Table and column names are backquoted.
        var sql = $"INSERT INTO `{table}` ({string.Join(",", names.Select(name => $"`{name}`"))}) VALUES ({string.Join(",", names.Select((_, i) => "@p" + i))})";
        using var cmd = command(sql, names.Select((name, i) => ("p" + i, values[name])).ToDictionary(p => p.Item1, p => p.Item2));
        cmd.ExecuteNonQuery();
        // Returns the auto-increment value produced by this insert.
        return cmd.LastInsertedId;
    }

    /// <summary>
    /// 按主键修改一行, 返回匹配的行数
    /// </summary>
    public int update(string table, Dictionary<string, object> values, string primaryKeyName)
    {
        // The primary key is left out of SET and bound as @primaryKey, and it must be present in
        // values or the lookup throws. Example: { id: 3, name: "a" } with "id" gives SET
        // `name`=@p0 WHERE `id`=@primaryKey.
        var names = values.Keys.Where(name => name != primaryKeyName).ToList();
        var param = names.Select((name, i) => ("p" + i, values[name])).ToDictionary(p => p.Item1, p => p.Item2);
        param["primaryKey"] = values[primaryKeyName];
        var sql = $"UPDATE `{table}` SET {string.Join(",", names.Select((name, i) => $"`{name}`=@p{i}"))} WHERE `{primaryKeyName}`=@primaryKey";
        return execute(sql, param);
    }

    public void beginTransaction()
    {
        // Only the outermost call opens a real transaction. Nested calls just raise the count.
        if (transactionDepth++ == 0)
        {
            transaction = connection.BeginTransaction();
        }
    }

    public void commitTransaction()
    {
        // Inner commits only lower the count, and the outermost one commits. After any rollback
        // the transaction is gone, so later commits do nothing.
        if (transactionDepth > 0 && --transactionDepth == 0 && transaction != null)
        {
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
        }
    }

    public void rollBackTransaction()
    {
        if (transactionDepth == 0)
        {
            return;
        }
        // A rollback at any level rolls back the whole transaction at once. Outer levels still
        // have to commit or roll back to bring the depth back to zero.
        transactionDepth--;
        if (transaction != null)
        {
            transaction.Rollback();
            transaction.Dispose();
            transaction = null;
        }
    }

    public void Dispose()
    {
        // An uncommitted transaction is rolled back when it is disposed.
        transaction?.Dispose();
        _connection?.Dispose();
    }
}
