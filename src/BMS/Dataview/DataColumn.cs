/*
 * Describes one column of a data view and renders it as SQL fragments and as an exported map.
 * Setting name can also fill tableAlias from a "table.column" value. The alias, field and select
 * expressions are all built from name and tableAlias, so name should be set before they are read.
 */
using System;
using System.Collections.Generic;
using Allelor.Core.Support;
using System.Text;

namespace Allelor.Bms.Dataview
{
    public class DataColumn
    {
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                // Only the first two dot-separated parts count: "u.user_name" sets tableAlias "u"
                // and name "user_name", and "a.b.c" keeps "a" and "b". Without a dot, tableAlias
                // is left as it was.
                if (!string.IsNullOrEmpty(value))
                {
                    string[] vs = value.Split(".");
                    if ( vs.Length>1)
                    {
                        tableAlias = vs[0];
                        _name = vs[1];
                    }
                    else
                    {
                        _name = value;
                    }
                }else{
                    _name= value;
                }
            }
        }
        public string tableAlias = "";
        public bool primaryKey = false;
        public bool markDelete = false;
        private string _name = "";
        public string alias
        {
            get
            {
                if (string.IsNullOrEmpty(_alias))
                {
                   return name.toCamel();
                }
                else
                {
                    return _alias;
                }
            }
            // An empty value stores name.toCamel() of the current name, so later changes to name
            // do not change this alias. While _alias is empty, the getter instead recomputes the
            // value on every read.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _alias = name.toCamel();
                }
                else
                {
                    _alias = value;
                }
            }
        }
        private string _alias = "";
        public string expr = "";
        public bool visible = true;
        public string title = "";
        public string forLangKey = "";
        public string defaultValue = "NULL";
        public string componentName = "";


        public string getAlias()
        {
            // This hand-made conversion runs only when alias yields "". It lowercases the first
            // underscore part and capitalises each later one, so "USER_NAME" gives "user" + "Name"
            // = "userName".
            if (alias == "")
            {
                StringBuilder aliasName = new StringBuilder();
                string[] nameList = name.Split("_");

                foreach (var item in nameList)
                {
                    if (aliasName.Length == 0)
                    {
                        aliasName.Append(item.ToLowerInvariant());
                    }
                    else
                    {

                        aliasName.Append(item.Substring(0, 1).ToUpperInvariant());
                        aliasName.Append(item.Substring(1).ToLowerInvariant());
                    }
                }
                return aliasName.ToString();
            }
            else
            {
                return alias;
            }
        }

        public string getFieldExpr()
        {
            // Only the column is backticked: tableAlias "u" with name "user_name" gives
            // u.`user_name`, and with no table alias the result is just `user_name`.
            return (tableAlias != "" ? tableAlias + "." : "") + "`" + name + "`";
        }

        public string getSelectExpr()
        {
            if (!string.IsNullOrEmpty(expr))
            {

                return "(" + expr + ") AS `" + getAlias() + "`";
            } else if (!string.IsNullOrEmpty(alias) && !alias.Equals(name))
            {
                return getFieldExpr() + " AS `" + alias + "`";
            }
            else
                return getFieldExpr();
        }

        public string? getDefaultValue()
        {
            string value = defaultValue.ToLowerInvariant() == null? "NULL": defaultValue;
            // A value with "(" after any ">" and without the "expr:" prefix is returned as is,
            // treating it as a function call.
            if (value.IndexOf("(") > value.IndexOf(">") && value.IndexOf("expr:") != 0)
            {
                return value;
            }
            else if (value.IndexOf("expr:") == 0)
            {
                // The "expr:" prefix is removed, so "expr:now()" returns "now()". Replace drops
                // every "expr:" in the value, not only the leading one.
                value = value.Replace("expr:", "");
                return value;
            }
            else
            {
                // Only the exact text "NULL" becomes null; "null" in lower case is returned as a
                // string.
                return value == "NULL" ? null : value;
            }

        }

        public Dictionary<string,object> export()
        {
            Dictionary<string, object> column = new Dictionary<string, object>();

            // name always comes from getAlias(). The other keys appear only when they differ from
            // their initial values: visible only when false, and defaultValue only when it is
            // neither "" nor "NULL".
            column.Add("name",getAlias());
            if ( title != ""){
                column.Add("title", title);
            }
            if (visible != true)
            {
                column.Add("visible", visible);
            }
            if (forLangKey != "")
            {
                column.Add("forLangKey", forLangKey);
            }
            if (defaultValue != "" && defaultValue != "NULL")
            {
                column.Add("defaultValue", defaultValue);
            }
           if (componentName != "")
            {
                column.Add("componentName", componentName);
            }
            return column;
        }
    }
}
