/*
 * Holds a dataview's form: a table name plus an ordered list of FormColumn entries built through
 * createColumn from BasData. A dotted name like "b.desc" binds the column to that alias, and an
 * undotted one binds it to the form's own alias. export returns only the title and each column's
 * exported settings.
 */
using System.Collections.Generic;
using System.Linq;

namespace Allelor.Bms.DataviewMapping
{
    public class DataForm: BasData
    {
        /// <summary>
        /// 列数据
        /// </summary>
        public List<FormColumn> columns = new List<FormColumn>();

        /// <summary>
        /// 构造方法
        /// </summary>
        public DataForm() { }

        /// <summary>
        /// 添加一个列
        /// </summary>
        /// <param name="name">列的名称，可以包含表名，如果没有表名的话默认为 表的别名</param>
        /// <param name="alias">列的别名</param>
        /// <param name="title">列的标题</param>
        /// <returns>FormColumn</returns>
        public FormColumn addColumn(string name, string alias, string title)
        {
            var col = this.createColumn<FormColumn>(name, alias, title);
            this.columns.Add(col);
            return col;
        }

        public FormColumn addColumn(string name, string title)
        {
            // An empty alias lets the column derive its alias from its name.
            return this.addColumn(name, "", title);
        }

        public Dictionary<string, dynamic> export()
        {
            var re = new Dictionary<string, dynamic>();
            // Empty parts are left out, so a form with no title and no columns exports an empty
            // dictionary.
            if (!string.IsNullOrEmpty(this.title))
            {
                re.Add("title", this.title);
            }
            if (this.columns.Count() > 0)
            {
                re.Add("columns", this.columns.Select((col) => col.export()).ToList());
            }
            return re;
        }
    }
}
