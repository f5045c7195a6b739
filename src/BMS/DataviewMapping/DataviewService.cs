/*
 * Runs create, read, update and delete operations for one Dataview definition: paged lists,
 * exports, loading a form record, saving with cascading child changes, and deleting by id or by
 * conditions. DataviewServiceFactory sets the dataview field after resolving the service, and
 * every method dereferences it. Writes go through DbService and are logged through
 * BmsOperateLogService. Encrypted list conditions and orderings are decrypted by DataSafetyService
 * before use. Subclasses can override execAction for custom actions and save for custom
 * persistence.
 */
using Allelor.Bms.Dtos;
using Allelor.Bms.Services;
using Allelor.Core.Ioc;
using Allelor.Core.Services;
using Allelor.Core.Support;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Allelor.Bms.DataviewMapping
{
    [AllelorService(ServiceLifetime.Transient)]
    public class DataviewService
    {

        [AllelorInject]
        public BmsOperateLogService operateLogService { get; set; }

        [AllelorInject]
        public DataSafetyService dataSafety { get; set; }

        [AllelorInject]
        public DataviewServiceFactory dataviewServiceFactory { get; set; }

        [AllelorInject]
        public DbService db { get; set; }

        /// <summary>
        /// Null until DataviewServiceFactory.build assigns it.
        /// </summary>
        public Dataview dataview;

        
        public virtual ApiResult execAction(string name, Dictionary<string, object> data, AdminDto admin)
        {
           // The base version rejects every action name with code "1".
           return  ApiResult.toFail("1", "未知动作!");
        }


        public Dictionary<string, Dictionary<string, object>> exportViewDefine()
        {
            // Each key, "table" or "form", is present only when that part of the definition is
            // non-null.
            var view = new Dictionary<string, Dictionary<string, object>>();
            if (dataview.table != null)
            {
                view.Add("table", dataview.table.export());
            }

            if (dataview.form != null)
            {
                view.Add("form", dataview.form.export());
            }


            return view;
        }

        public int delete(string recId, string operatorId)
        {
            // Ids are split, trimmed and parsed, so "3, 5,,7" becomes "3,5,7". A non-numeric entry
            // throws FormatException before any SQL runs.
            string idList = string.Join(",", (recId ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(id => long.Parse(id)));
            string sql = $"DELETE FROM {dataview.table.name} WHERE `{dataview.table.primaryKeyFieldName}` IN ({idList})";
            // When a mark-delete field is configured, rows are flagged with 1 rather than removed.
            if (!string.IsNullOrEmpty(dataview.table.markDeleteFieldName))
            {
                sql = $"UPDATE {dataview.table.name} SET {dataview.table.markDeleteFieldName} = 1 WHERE `{dataview.table.primaryKeyFieldName}` IN ({idList})";
            }
            var resultNum = db.execute(sql);
            // The delete log, holding the table and the exact SQL, is written only when some row
            // was affected.
            if (resultNum > 0)
            {
                operateLogService.writeDeleteLog(JsonConvert.SerializeObject(new Dictionary<string, string> { { "table", dataview.table.name }, { "sql", sql } }), operatorId);
            }
            return resultNum;
        }

        public int deleteByConditions(string conditions, string operatorId)
        {
         
            // Each occurrence of "<table name expr>.<column expr>" is replaced by the backticked
            // column name, so the conditions work against the bare table in the statement below.
            foreach (var column in dataview.table.columns)
            {
                conditions = conditions.Replace( dataview.table.getTableNameExpr()+"."+column.expr, "`" + column.name + "`");
            }
            var sql = "DELETE from " + dataview.table.name + " WHERE " + conditions;
            if (!string.IsNullOrEmpty(dataview.table.markDeleteFieldName))
            {
                sql = $"UPDATE {dataview.table.name} SET {dataview.table.markDeleteFieldName} = 1 WHERE {conditions}";
            }
            var resultNum = db.execute(sql);
            if (resultNum > 0)
            {
                operateLogService.writeDeleteLog(JsonConvert.SerializeObject(new Dictionary<string, string> { { "table", dataview.table.name }, { "sql", sql } }), operatorId);
            }
            return resultNum;
        }


        public List<Dictionary<string, object>> getEditDataByRecID(int recId)
        {
            var columnExprArr = new List<string>();
            string primaryKeyName = null;
            foreach (var column in dataview.form.columns)
            {
                columnExprArr.Add(column.getSelectExpr());
                // The key is the first primary-key column on the form's own alias. If there is
                // none, form.primaryKeyFieldName is used.
                if (string.IsNullOrEmpty(primaryKeyName) && column.primaryKey && column.tableAlias == dataview.form.alias)
                {
                    primaryKeyName = column.name;
                }
            }
            var sql = "SELECT " + string.Join(",", columnExprArr) + " FROM " + dataview.form.getTableNameExpr();
            foreach (DataTableJoin join in dataview.form.joins)
            {
                sql += (" " + join.getSelectExpr());
            }
            sql += $" WHERE `{dataview.form.alias}`.`{primaryKeyName ?? dataview.form.primaryKeyFieldName}`={recId}";
            // Returns a list that is empty when no row matches the id.
            return db.query(sql);
        }

        public ApiResult getTableList(string pageNo, string recCount, string conditions, string orders)
        {
            
            SqlBuilder sqlBuilder = dataview.query();
            if (!string.IsNullOrEmpty(conditions))
            {
                conditions = dataSafety.decrypt(conditions);
                sqlBuilder.setWhere(conditions);
            }
            if (!string.IsNullOrEmpty(orders))
            {
                orders = dataSafety.decrypt(orders);
                sqlBuilder.setOrderBy(orders);
            }

            var recordCount = 0;
            // pageNo and recCount are parsed as short, so non-numeric text or values outside
            // -32768..32767 throw. recordCount receives the total row count for "total".
            List<Dictionary<string, object>> resultData = db.queryPageList(sqlBuilder.toSql(), short.Parse(pageNo), short.Parse(recCount),out recordCount);
            return ApiResult.toSuccess(resultData).addData("total", recordCount);
        }

        public void exportData(string conditions, string orders, ExportDataAction exportDataAction)
        {
            
            SqlBuilder sqlBuilder = dataview.query();
            
            if (!string.IsNullOrEmpty(conditions))
            {
                conditions = dataSafety.decrypt(conditions);
                sqlBuilder.setWhere(conditions);
            }
            if (!string.IsNullOrEmpty(orders))
            {
                orders = dataSafety.decrypt(orders);
                sqlBuilder.setOrderBy(orders);
            }
            var titles = new List<string>();
            var columns  = new List<string>();
            // Only visible columns are exported, in definition order: the alias picks the value
            // and the title becomes the header.
            foreach(var column in dataview.table.columns)
            {
                if (column.visible)
                {
                    columns.Add(column.alias);
                    titles.Add(column.title);
                }
            }
            // The file name is the table title followed by the current time as yyyyMMddHHmmss. The
            // returned callback receives each batch.
            var exportCallback = exportDataAction(dataview.table.title + DateTime.Now.ToString("yyyyMMddHHmmss"), titles);
            (int pageNo, int itemNum) = (1, 10000);
            while (true)
            {
                List<Dictionary<string, object>> records = db.queryPageList(sqlBuilder.toSql(), pageNo, itemNum);
                if (records!= null && records.Count > 0) {
                    exportCallback(records, columns);
                }
                else
                {
                    break;
                }
                pageNo++;
            }
        }

        public virtual long save(Dictionary<string, object> formData, string operatorId)
        {
            if(formData.Count == 0)
            {
                throw new Exception("未传入保存数据");
            }
            var saveData = new Dictionary<string, object>();
            var primaryKeyName = dataview.form.primaryKeyFieldName;
            string? primaryKeyValue = null;
            var cascadingOperations = new List<DataviewCascadingOperation>();
            foreach (var column in dataview.form.columns)
            {
                // A value is looked up by alias first. Non-join columns then fall back to the
                // column name; join columns are matched by alias only.
                var dataValue = formData.ContainsKey(column.alias!) ? formData[column.alias!] : null;
                if(dataValue == null && string.IsNullOrEmpty(column.joinDataviewName))
                {
                    dataValue = formData.ContainsKey(column.name!) ? formData[column.name!] : null;
                }
                if(dataValue != null)
                {
                    
                    var valueString = dataValue.ToString();
                    // A join column with non-empty JSON becomes a queued cascading operation. Its
                    // service is built now but runs only after the parent row is written.
                    if (!string.IsNullOrEmpty(column.joinDataviewName)&& !string.IsNullOrEmpty(valueString) )
                    {
                        var changeDataList = JsonConvert.DeserializeObject<DataviewChangeDataArray>(valueString);
                        if(changeDataList!= null)
                        {
                            cascadingOperations.Add(new DataviewCascadingOperation(dataviewServiceFactory.build(column.joinDataviewName), changeDataList));
                        }     
                    }
                    else if (column.primaryKey && (column.name == primaryKeyName || column.alias == primaryKeyName))
                    {
                        if (valueString != "")
                        {
                            primaryKeyValue = valueString;
                        }
                    }
                    else
                    {
                        
                        // Values are stored as strings under the column name. An empty value, or
                        // one equal to defaultValue, is replaced by getDefaultValue(). A second
                        // column with the same name makes Add throw.
                        saveData.Add(column.name, valueString != "" && valueString != column.defaultValue ? valueString : column.getDefaultValue());
                    }

                }
            }
            long recId = 0;
            // Audit fields are added on every save, so the form's table is expected to have these
            // columns.
            saveData.Add("modify_administrator_id", operatorId);
            saveData.Add("updated_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // The transaction spans the parent write, the log writes and all cascading operations.
            // Any exception rolls it back and is rethrown.
            db.beginTransaction();
            try
            {
           
                var writeLogData = new Dictionary<string, object>();
                writeLogData.Add("table", dataview.table.name);
                writeLogData.Add("data", saveData);
                // With no primary key the row is inserted with creation fields, and the id
                // returned by insert becomes recId for the child rows.
                if (primaryKeyValue == null)
                {
                    saveData.Add("create_administrator_id", operatorId);
                    saveData.Add("created_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    recId = db.insert(dataview.form.name, saveData);
                    operateLogService.writeAddLog(JsonConvert.SerializeObject(writeLogData), operatorId);
                }
                else
                {
                    // A non-numeric key throws FormatException inside the try and rolls back. Zero
                    // updated rows also throws and rolls back.
                    recId = long.Parse(primaryKeyValue);
                    saveData.Add(primaryKeyName!, recId);
                    writeLogData.Add("recId", recId);
                    if (db.update(dataview.form.name, saveData, primaryKeyName) <= 0)
                    {
                        throw new Exception("主记录修改失败!");
                    }
                    operateLogService.writeUpdateLog(JsonConvert.SerializeObject(writeLogData), operatorId);
                }

                // Children run after the parent is written so that added child rows receive the
                // parent's recId.
                cascadingOperations.ForEach(cascadingOperation =>
                {
                    cascadingOperation.execAction(recId, operatorId);
                });
                db.commitTransaction();
            }
            catch (Exception)
            {
                db.rollBackTransaction();
                throw;
            }

            return recId;
        }

    }
}
