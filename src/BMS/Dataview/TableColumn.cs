/*
 * Extends DataColumn with table display width and alignment, exporting each only when it differs
 * from its default.
 */
using System.Collections.Generic;

namespace Allelor.Bms.Dataview
{
    /// <summary>
    /// 数据视图视图表格字段
    /// </summary>
    public class TableColumn:DataColumn
    {
        public string width = "";
        public string align = "center";
        /// <summary>
        /// 将TableColumn对象导出为字典
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, object> export()
        {
            Dictionary<string, object> data = base.export();
            // An empty or "auto" width and an empty or "center" alignment are left out of the
            // export.
            if (width != "" && width!= "auto")
            {
                data.Add("width", width);
            }
            if (align != "" && align != "center")
            {
                data.Add("align", align);
            }
            return data;
        }
    }
}
