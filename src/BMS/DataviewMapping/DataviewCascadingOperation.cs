/*
 * Applies a list of child-record changes (add, update, delete) through the DataviewService of a
 * joined dataview. DataviewService.save builds one of these for each join column from the posted
 * JSON. It runs them after the parent row is written and inside its transaction, passing the
 * parent id. Any exception thrown here therefore rolls back the whole save.
 */
using Newtonsoft.Json;

namespace Allelor.Bms.DataviewMapping
{
    public class DataviewCascadingOperation
    {
        
        public DataviewService dvService;
        public DataviewChangeDataArray changeDataList;
        public DataviewCascadingOperation(DataviewService dvService, DataviewChangeDataArray changeDataList)
        {
            this.dvService = dvService;
            this.changeDataList = changeDataList;
        }

        public void execAction(string operatorId)
        {
            execAction(null, operatorId);
        }

        public void execAction(long? recId, string operatorId)
        {
            // A null service means the factory could not build the joined dataview; the save is
            // aborted before any child change is applied.
            if (dvService == null)
            {
                throw new Exception("保存失败,字段配置错误!");
            }

            changeDataList.ForEach(changeData =>
            {
                var recData = changeData.recData;
                if (changeData.action == "add")
                {
                    // For adds, the parent id is written into the foreign-key field and overwrites
                    // any posted value. With no recId, as in the overload above, rows are saved as
                    // sent.
                    if (!string.IsNullOrEmpty(changeData.foreignFieldName) && recId != null)
                    {
                        if (recData.ContainsKey(changeData.foreignFieldName))
                        {
                            recData[changeData.foreignFieldName] = recId;
                        }
                        else
                        {
                            recData.Add(changeData.foreignFieldName, recId!);
                        }
                        
                    }

                    dvService.save(recData,operatorId);

                }
                else if (changeData.action == "delete")
                {
                    // recId may be a comma-separated list. Zero affected rows aborts the loop and,
                    // inside a parent save, the transaction.
                    if (dvService.delete(changeData.recId,operatorId) <= 0)
                    {
                        throw new Exception("删除失败！");
                    }
                }
                else if (changeData.action == "update")
                {
                    // Updates go through the same save as adds; save updates rather than inserts
                    // only when recData carries a non-empty primary key. Actions other than add,
                    // delete and update are skipped.
                    dvService.save(recData, operatorId);
                } 
            });
        }

    }



    public class DataviewChangeData
    {
        public string action { get; set; } = "";
        public string foreignFieldName { get; set; } = "";

        public string recId { get; set; } = "";

        public Dictionary<string, object> recData { get; set; }

    }



    public class DataviewChangeDataArray : List<DataviewChangeData>
    {
        
    }

}
