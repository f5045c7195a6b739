/*
 * Extends DataColumn with form-only settings (help text, validation rules, a required flag and a
 * linked child dataview name) and adds the first three to the base export when they carry
 * information.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Allelor.Bms.Dataview
{
    /// <summary>
    /// 数据视图表单字段类
    /// </summary>
    public class FormColumn: DataColumn
    {
        /// <summary>
        /// 字段帮助信息
        /// </summary>
        public string? helpMsg;
        /// <summary>
        /// 验证类型
        /// </summary>
        public List<object> rules = new List<object>();
        /// <summary>
        /// 是否必填
        /// </summary>
        public bool required=true;
        /// <summary>
        /// 如这个字段是关联字段,joinDataviewName的值指向的dataview都会被进行关联到执行处理
        /// 如果该关联dataview是一对多的关系那么该dataview的视图中外键字段必须是primaryKeyFieldName指向的字段
        /// </summary>
        public string? joinDataviewName = "";
        /// <summary>
        /// 将FormColumn对象导出为字典
        /// </summary>
        /// <returns></returns>
        public new Dictionary<string, object> export()
        {
            // export is declared new, not override, so this version runs only when called through
            // a FormColumn-typed reference.
            Dictionary<string, object> data = base.export();
            if (! string.IsNullOrEmpty(helpMsg))
            {
                data.Add("helpMsg", helpMsg);
            }
            if (rules is not null && rules.Count() > 0)
            {
                data.Add("rules" , rules);
            }
            // required defaults to true, so it is emitted unless set to false, in which case the
            // key is simply omitted.
            if (required)
            {
                data.Add("required", required);
            }
            return data;
        }
    }
}
