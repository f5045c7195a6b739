/*
 * Describes one column of a dataview and turns it into SQL fragments and an exportable dictionary.
 * Assigning name splits a dotted value into tableAlias and the bare column name. alias falls back
 * to a value derived from name, so name has to be set before alias. getFieldExpr, getSelectExpr
 * and getDefaultValue build the text used when reading or inserting rows, while export produces
 * the settings sent out with the dataview. The set and hide methods return the same instance, so a
 * column can be configured in one chained call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Allelor.Core.Support;
using Microsoft.AspNetCore.Http.Extensions;
using Newtonsoft.Json.Linq;

namespace Allelor.Bms.DataviewMapping
{
    public class DataColumn
    {
        /// <summary>
        /// 绑定表的别名
        /// </summary>
        public string tableAlias = "";

        /// <summary>
        /// 数据列的标题
        /// </summary>
        /// <value></value>
        public string title { get; set; } = "";

        /// <summary>
        /// 是否是主键
        /// </summary>
        public bool primaryKey = false;

        /// <summary>
        /// 是否是删除标记
        /// </summary>
        public bool markDelete = false;

        /// <summary>
        /// 数据视图中的语言标识
        /// </summary>
        /// <value></value>
        public string forLangKey = "";

        /// <summary>
        /// 数据列的名称
        /// </summary>
        private string _name = "";

        /// <summary>
        /// 数据列的名称
        /// </summary>
        /// <value></value>
        /// 输入的值name是1个字符串，如果该字符串中包含.将被认为是【表名.列名】，例如 'a.id' - 表名.列名

        public string name
        {
            get { return _name; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Only the first two dot-separated parts count: "b.desc" gives tableAlias "b"
                    // and name "desc", and with "x.y.z" the part after the second dot is dropped.
                    var temp = value.Split(".");
                    if (temp.Length > 1)
                    {
                        // This overwrites any tableAlias set earlier, which is why createColumn in
                        // BasData fills tableAlias only when it is still empty after name is
                        // assigned.
                        tableAlias = temp[0];
                        _name = temp[1];
                    }
                    else
                    {
                        _name = value;
                    }
                }
                else
                {
                    // A null or empty value is stored as given and tableAlias is left untouched.
                    _name = value;
                }
            }
        }

        private string _alias = "";
        public string alias { 
            get{
                // When no alias was stored, the getter derives one from the current name on every
                // read, so it follows later changes of name.
                return string.IsNullOrEmpty(this._alias) ?name.toCamel() : _alias;
            }
            set
            {
                if(string.IsNullOrEmpty(value)){
                    // Unlike the getter's fallback, an empty value is replaced by the alias
                    // derived from name at this moment and kept, so a later change of name does
                    // not change it; name must already be set.
                    this._alias = this.name.toCamel();
                }else{
                    this._alias = value;
                }
            }
        }

        /// <summary>
        /// 数据字段值的默认表达式
        /// </summary>
        /// <remarks>
        /// 如果该值以 'expr:' 开头，则被视为一个表达式；
        /// 否则将强制为一个字符串
        /// </remarks>
        public string defaultValue = null;

        /// <summary>
        /// 自定义选择时的表达式
        /// </summary>
        public string expr = "";

        /// <summary>
        /// 绑定的组件名称
        /// </summary>
        /// <value></value>
        public string componentName = "";

        /// <summary>
        /// 绑定组件的属性设置
        /// </summary>
        public JObject componentProps;

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool visible = true;

        /// <summary>
        /// One lock object is shared by every column, so number generation in getDefaultValue runs
        /// one call at a time across all instances.
        /// </summary>
        public static object LOCK_KEY = new object();

        /// <summary>
        /// 获取数据列的别名
        /// </summary>
        /// <returns></returns>
        public string getAlias()
        {
            // Builds a camel-case alias from an underscore name when alias is empty:
            // "parent_role_id" splits into parent, role and id and becomes "parentRoleId". The
            // first part is only lowercased.
            if (this.alias == "")
            {
                StringBuilder sb = new StringBuilder();
                string[] arr = this.name.Split("_");
                foreach (var t in arr)
                {
                    if (sb.Length == 0)
                    {
                        sb.Append(t.ToLowerInvariant());
                    }
                    else
                    {
                        sb.Append(t.Substring(0, 1).ToUpperInvariant());
                        sb.Append(t.Substring(1).ToLowerInvariant());
                    }
                }
                return sb.ToString();
            }
            else
            {
                return this.alias;
            }
        }

        /// <summary>
        /// 获取 {table_alias}.`{column_name}`
        /// </summary>
        /// <returns></returns>
        public string getFieldExpr()
        {
            // Example: tableAlias "a" and name "desc" give "a.`desc`"; an empty tableAlias gives
            // just "`desc`", which is what columns of a table or form without an alias get.
            return (this.tableAlias != "" ? this.tableAlias + "." : "") + "`" + this.name + "`";
        }

        /// <summary>
        /// 获取 {table_alias}.`{column_name}` AS `{column_alias}`
        /// </summary>
        /// <returns></returns>
        public string getSelectExpr()
        {
            // A custom expression wins over the plain column: it is wrapped in parentheses and
            // given the column alias, as in "(CASE ... END) AS `alias`".
            if (!String.IsNullOrEmpty(this.expr))
            {
                return "(" + this.expr + ") AS `" + this.getAlias() + "`";
            }
            else if (!String.IsNullOrEmpty(this.alias) && !this.alias.Equals(this.name))
            {
                // An alias that differs from the name adds an AS clause: name "parent_role_id",
                // alias "parentId" and tableAlias "a" give "a.`parent_role_id` AS `parentId`". The
                // comparison is case-sensitive.
                return this.getFieldExpr() + " AS `" + this.alias + "`";
            }
            else return this.getFieldExpr();
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public DataColumn setDefaultValue(string defaultValue)
        {
            this.defaultValue = defaultValue;
            return this;
        }

        /// <summary>
        /// 获取默认值
        /// </summary>
        /// <returns></returns>
        public string getDefaultValue()
        {
            // Only values that begin with "expr:" are treated as generators; anything else,
            // including null, is returned unchanged.
            if (this.defaultValue != null && this.defaultValue.IndexOf("expr:") == 0)
            {
                string expr = this.defaultValue.Replace("expr:", "");
                List<string> exprParams = new List<string>();
                // After the prefix, the text is split on ":" into a generator name and parameters:
                // "expr:no:PO:yyyyMMdd:3" gives "no" with PO, yyyyMMdd and 3. Because of this
                // split, a parameter can never contain a colon, so a date format such as HH:mm
                // would be cut apart. A colon at position 0 does not count.
                if (expr.IndexOf(":") > 0)
                {
                    string[] temp = expr.Split(":");
                    if (temp.Length == 1)
                    {
                        expr = temp[0];
                    }
                    else if (temp.Length > 1)
                    {
                        expr = temp[0];
                        for (int i = 1, c = temp.Length; i < c; i++)
                        {
                            exprParams.Add(temp[i]);
                        }
                    }
                }

                // 唯一ID
                if (expr == "uuid")
                {
                    // The result is an optional prefix from the first parameter plus a GUID as 32
                    // hex digits without hyphens; "expr:uuid:U" gives "U" followed by the 32
                    // digits.
                    string prefix =
                        exprParams.Count() > 0 && !String.IsNullOrEmpty(exprParams[0])
                            ? exprParams[0]
                            : "";
                    return prefix + Guid.NewGuid().ToString("N");
                }
                // 唯一编号
                else if (expr == "no")
                {
                    // With no parameters, "expr:no" uses the prefix "on", a timestamp down to
                    // milliseconds and five random digits.
                    string prefix =
                        exprParams.Count() > 0 && !String.IsNullOrEmpty(exprParams[0])
                            ? exprParams[0]
                            : "on";
                    string dateFormat =
                        exprParams.Count() > 1 && !String.IsNullOrEmpty(exprParams[1])
                            ? exprParams[1]
                            : "yyyyMMddHHmmssfff";
                    // A missing, empty or non-numeric third parameter falls back to 5 digits.
                    int randomLength =
                        exprParams.Count() > 2
                        && !String.IsNullOrEmpty(exprParams[2])
                        && Int32.TryParse(
                            exprParams[2],
                            out int paramLength
                        )
                            ? paramLength
                            : 5;
                        lock (LOCK_KEY)
                        {
                            Random rd = new Random();
                            // round is the smallest number with randomLength digits: for 5,
                            // 10^5/10 = 10000, and Next(10000, 99999) yields 10000 to 99998,
                            // always five digits. The timestamp is local time from DateTime.Now.
                            int round = Convert.ToInt32(Math.Pow(10, randomLength) / 10);
                            return prefix
                                + DateTime.Now.ToString(dateFormat)
                                + rd.Next(round, round * 10 - 1).ToString();
                        }
                    
                }
                // Any other generator name is returned as plain text: "expr:CURRENT_TIMESTAMP"
                // gives "CURRENT_TIMESTAMP". When the text has colons, only the part before the
                // first one is kept.
                return expr;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 设置languageKey
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataColumn setLanguageKey(string key)
        {
            this.forLangKey = key;
            return this;
        }

        /// <summary>
        /// 设置表达式
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public DataColumn setExpr(string expr)
        {
            this.expr = expr;
            return this;
        }

        /// <summary>
        /// 不显示
        /// </summary>
        /// <returns></returns>
        public DataColumn hide()
        {
            this.visible = false;
            return this;
        }

        /// <summary>
        /// 设为主键
        /// </summary>
        /// <param name="visible">是否显示为列</param>
        /// <returns></returns>
        public DataColumn setPrimary(bool visible)
        {
            // Besides marking the primary key, this sets visibility; the parameterless overload
            // below hides the column.
            this.primaryKey = true;
            this.visible = visible;
            return this;
        }

        /// <summary>
        /// 设为主键
        /// </summary>
        /// <returns></returns>
        public DataColumn setPrimary()
        {
            return this.setPrimary(false);
        }
        
        /// <summary>
        /// 设置可视化组件
        /// </summary>
        /// <param name="name">组件名称</param>
        /// <returns></returns>
        public DataColumn setComponent(string name)
        {
            this.componentName = name;
            return this;
        }
        /// <summary>
        /// 设置可视化组件
        /// </summary>
        /// <param name="name">组件名称</param>
        /// <param name="prop">组建属性</param>
        /// <returns></returns>
        public DataColumn setComponent(string name, object prop)
        {
            // A null prop keeps any componentProps already set and changes only the component
            // name. Otherwise the object is converted with JObject.FromObject, so its property
            // names become the JSON keys.
            if (prop != null)
            {
                this.componentProps = JObject.FromObject(prop);
            }
            this.setComponent(name);
            return this;
        }

        /// <summary>
        /// 导出所有属性
        /// </summary>
        public Dictionary<string, dynamic> export()
        {
            // The exported "name" is the column alias from getAlias, not the SQL column name.
            // Other keys are added only when they differ from their defaults; for example, visible
            // appears only when it is false.
            var re = new Dictionary<string, dynamic>
            {
                { "name", getAlias() }
            };
            if (this.title != "")
            {
                re.Add("title", this.title);
            }
            if (!this.visible)
            {
                re.Add("visible", this.visible);
            }
            if (this.forLangKey != "")
            {
                re.Add("forLangKey", this.forLangKey);
            }
            // A defaultValue of "" or the text "NULL" is left out of the export.
            if (this.defaultValue != "" && this.defaultValue != "NULL")
            {
                re.Add("defaultValue", this.defaultValue);
            }
            if (this.componentName != "")
            {
                re.Add("componentName", this.componentName);
            }
            if (this.componentProps != null)
            {
                re.Add("componentProps", this.componentProps.ToDictionary());
            }
            return re;
        }
    }
}
