/*
 * Writes and reads dataview-backed records through DbClient for the current administrator. save
 * splits incoming form data into main-table fields, the primary key and child change lists. It
 * then inserts or updates the main row inside a transaction and applies each child add, update or
 * delete by building the child dataview and calling save or delete on it. delete and
 * deleteByConditions issue plain DELETE statements against the table definition, while
 * getEditDataByRecID builds a form-column SELECT with joins to load one record for editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Allelor.Core.Ioc;
using Allelor.Component.ORM;
using Allelor.Bms.Entitys;
using Allelor.Core.Exception;
using Allelor.Component.ORM.Exception;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace Allelor.Bms.Dataview
{
    [AllelorComponent]
    public class DataviewService
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        public DbClient db { get; set; }
        /// <summary>
        /// 当前登录用户
        /// </summary>
        public AllelorAdministrator admin { get; set; }
        /// <summary>
        /// 数据视图构建者
        /// </summary>
        public DataviewBuilder dataviewBuilder { get; set; }
        /// <summary>
        /// 包含关联视图数据保存
        /// 如果formdata 包含关联视图数据以及其它一对多视图数据，此方法将自动完成
        /// </summary>
        /// <param name="dataview"></param>
        /// <param name="formData"></param>
        /// <returns>返回主记录的插入或保存的数据ID</returns>
        public long save(Dataview dataview,Dictionary<string,object> formData)
        {
            // An empty dictionary is rejected before any database work starts.
            if (formData.Count == 0)
            {
                throw new Exception("未传入保存数据");
            }
            Dictionary<string, object?> bindData = new Dictionary<string, object?>();
            string primaryKeyFieldName = dataview.form.primaryKeyFieldName;
            string? recId = null;
            List<Dictionary<string, object?>> children= new List<Dictionary<string, object?>>();
            foreach (var frm in dataview.form.columns)
            {
                // Only form columns whose alias is present with a non-null value are considered;
                // other columns never reach bindData and so are not written.
                object? valObj = formData.GetValueOrDefault(frm.alias);
                if (valObj is not null)
                {
                    string val = valObj.ToString();
                    // A column naming a joined dataview carries a JSON array of change items; it
                    // is queued as a child and not written to the main table.
                    if (!string.IsNullOrEmpty(frm.joinDataviewName) && val !="")
                    {
                        var con = new Dictionary<string, object?>();
                        con.Add("dataview",frm.joinDataviewName);
                        con.Add("changeData", JsonConvert.DeserializeObject<List<Dictionary<string, object?>>>(val));
                        children.Add(con);
                    }
                    else if (frm.primaryKey && (frm.name == primaryKeyFieldName|| frm.alias == primaryKeyFieldName))
                    {
                        // Only a key column matching primaryKeyFieldName by name or alias sets
                        // recId; an empty value leaves recId null, so the record is inserted
                        // instead of updated.
                        if (val != "")
                        {
                            recId = val;
                        }
                    }
                    else
                    {
                        // Empty strings are replaced by the column's default value; other values
                        // are stored as their ToString() text, keyed by column name, not alias.
                        bindData.Add(frm.name, val == "" ? frm.getDefaultValue() : val);
                    }
                }
                
            }
            long insertedId=0;
            // Audit fields are added after the loop, so a form column with the same name would
            // make Add throw on the duplicate key.
            bindData.Add("modify_administrator_id", admin.id);
            bindData.Add("updated_at", DateTime.Now.ToLocalTime().ToString());
            // The main write and every child change share this transaction, so a failure anywhere
            // rolls all of them back; nested save calls also call beginTransaction on the same db.
            db.beginTransaction();
            try
            {
                if (recId is null)
                {
                    bindData.Add("create_administrator_id", admin.id);
                    bindData.Add("created_at", DateTime.Now.ToLocalTime().ToString());
                    insertedId = db.insert(dataview.form.name, bindData);
                }
                else
                {
                    // recId must parse as a long or long.Parse throws and the transaction is
                    // rolled back; the key is added to bindData so update can locate the row.
                    insertedId = long.Parse(recId);
                    bindData.Add(primaryKeyFieldName, insertedId);
                    // Zero or fewer affected rows counts as failure and aborts the whole save.
                    if (db.update(dataview.form.name, bindData,primaryKeyFieldName) <= 0)
                    {
                        throw new Exception("主记录修改失败!");
                    }
                }
                for (int i = 0; i < children.Count; i++)
                {
                    var con = children[i];
                    var data = (List<Dictionary<string, object?>>)con["changeData"];
                    var dv = dataviewBuilder.build(con["dataview"].ToString());
                    if (dv is null)
                    {
                        throw new Exception("关联视图配置错误,修改失败!");
                    }
                    foreach (var item in data)
                    {
                        // Each change item must carry action and recData, plus foreignFieldName
                        // for adds; recData is cast to JObject because Newtonsoft deserializes
                        // nested JSON objects that way.
                        string action = item["action"].ToString();
                        var recData = ((JObject)item["recData"]!).ToObject<Dictionary<string, object?>>()!;
                        if (action == "add")
                        {
                            // The child's foreign key is set to the main record id, which for an
                            // update is the parsed recId; e.g. saving order 42 with an add item
                            // whose foreignFieldName is order_id sets order_id = 42.
                            recData[item["foreignFieldName"].ToString()] = insertedId;
                            try
                            {
                                // A child failure is rethrown with a generic message in place of
                                // the original exception, which then triggers the outer rollback.
                                this.save(dv, recData);
                            }catch(Exception ex)
                            {
                                throw new Exception("子记录插入失败!");    
                            }
                        }
                        else if (action == "delete")
                        {
                            // The child key is read from recData under the child form's
                            // primaryKeyFieldName, while delete matches it against the child
                            // table's key name.
                            this.delete(dv, recData[dv.form.primaryKeyFieldName].ToString());
                        }
                        else if (action == "update")
                        {
                            try
                            {
                                this.save(dv, recData);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("子记录修改失败!");
                            }
                        }
                    }
                }
                db.commitTransaction();
            }
            catch(Exception ex)
            {
                // Rolls back before rethrowing, so the caller still sees the failure.
                db.rollBackTransaction();
                throw ex;
            }
            return insertedId;
        }
        /// <summary>
        /// 根据primary key删除 dataview,注意此方法仅仅用于单表dataview的删除,不会删除关联的子视图数据
        /// </summary>
        /// <param name="dataview"></param>
        /// <param name="recId">主键可以输入多个id,用,进行组合如:1,2,3,4</param>
        /// <returns>返回受影响的记录数</returns>
        public int delete(Dataview dataview,string recId)
        {
            // Entries are trimmed and any that do not parse as long are dropped; e.g. " 1, x,3"
            // becomes 1,3.
            var ids = (recId ?? "").Split(',').Select(id => id.Trim()).Where(id => long.TryParse(id, out _));
            // Uses the table definition's name and key, whereas save writes through the form
            // definition.
            string sql = "delete from " + dataview.table.name + "  where `" + dataview.table.primaryKeyFieldName + "` in (" + string.Join(",", ids) + ")";
            return db.execute(sql);
        }
        /// <summary>
        /// 根据条件删除,注意此删除无法处理子表数据
        /// </summary>
        /// <param name="dataview">视图对象</param>
        /// <param name="conditions">条件表达式如:`id`=1</param>
        /// <returns>返回受影响的记录数</returns>
        public int deleteByConditions(Dataview dataview, string conditions)
        {
            foreach (var dtCol in dataview.table.columns)
            {
                // Qualified column expressions such as tableExpr.expr are rewritten to backticked
                // bare column names so they refer to the unaliased table in the DELETE.
                conditions = conditions.Replace((dataview.table.getTableNameExpr())+"."+dtCol.expr, "`" + dtCol.name+"`");
            }
            string sql = "delete from " + dataview.table.name + "  where "+conditions;
            return db.execute(sql);
        }
        /// <summary>
        /// 用于编辑时，根据recid获得编辑所需数据
        /// </summary>
        /// <param name="dataview"></param>
        /// <param name="recId"></param>
        /// <returns>返回编辑数据，一般用于编辑时初始化表单，此方法不会返回关联表的数据，需要另外查询</returns>
        public List<Dictionary<string, object?>> getEditDataByRecID(Dataview dataview,int recId)
        {
            string sql = "";
            List<string> filedsLists = new List<string>();
            List<string> retFiledLists = new List<string>();
            string? primaryKeyFieldName = null;
            foreach (var dataColumn in dataview.form.columns)
            {
                filedsLists.Add(dataColumn.getSelectExpr());
                retFiledLists.Add("`" + dataColumn.getAlias() + "`");
                // The first key column belonging to the form's own alias wins, so key columns of
                // joined tables are skipped; if none qualifies, form.primaryKeyFieldName is used.
                if (primaryKeyFieldName is null && dataColumn.primaryKey && dataColumn.tableAlias== dataview.form.alias)
                {
                    primaryKeyFieldName = dataColumn.name;
                }
            }
            sql = "SELECT " + string.Join(",", filedsLists) + " FROM ";
            sql += dataview.form.getTableNameExpr();
            foreach (var join in dataview.form.joins)
            {
                sql += " " + join.getSelectExpr();
            }
            // recId is an int, so its text goes directly into the WHERE clause; e.g. if getAlias
            // returns f, with key id and recId 7, this gives where f.id=7.
            sql += " where "+ dataview.form.getAlias()+"." + (primaryKeyFieldName ?? dataview.form.primaryKeyFieldName) + "="+ recId.ToString();
            var res = db.query(sql);
            return res;
        }
    }
}
