/*
 * Resolves a dataview by name: a non-null cached entry is returned first; otherwise the JSON in
 * the define column of allelor_dataviews is deserialized with Newtonsoft.Json.
 */
using System.Collections.Generic;
using Allelor.Core.Ioc;
using Allelor.Component.ORM;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace Allelor.Bms.Dataview
{
    /// <summary>
    /// 数据视图生成器,用于生成dataview实体，静态dataview将从json定义中生成,动态的将从数据库读取
    /// </summary>
    [AllelorComponent]
    public class DataviewBuilder
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        public DbClient db { get; set; }
        private  Dictionary<string,Dataview> _dataviewCache = new Dictionary<string, Dataview>();
        public Dataview? build(string name)
        {
            if (_dataviewCache.ContainsKey(name) && _dataviewCache[name]!=null)
            {
                return _dataviewCache[name];
            }
            else
            {
                string json = db.getValueByString("SELECT define FROM allelor_dataviews WHERE name=@name", new { name });
                // A null or empty define makes build return null, which DataviewService.save
                // treats as a configuration error for child dataviews.
                json = json == null ? "" : json;
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<Dataview>(json);
                }
            }
            return null;
        }
    }
}
