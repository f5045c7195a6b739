/*
 * SqlSugar mapping of per-role rights on a section, recording whether the role may add, update and
 * delete there.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    [SugarTable("allelor_role_page_rights")]
    internal class AllelorRolePageRights : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }

        /// <summary>
        /// Each row links a role id with a part id, which is the id of an allelor_parts section.
        /// </summary>
        [SugarColumn(ColumnName = "role_id", ColumnDescription = "角色id", ColumnDataType = "bigint", IsNullable = false)]
        public long? roleId { get; set; }



        [SugarColumn(ColumnName = "part_id", ColumnDescription = "栏目id", ColumnDataType = "bigint", IsNullable = false)]
        public long? partId { get; set; }



        /// <summary>
        /// Each right is a one-character flag, "1" for allowed and "0" for not allowed per the
        /// column descriptions. All three right columns default to "1".
        /// </summary>
        [SugarColumn(ColumnName = "allow_add", ColumnDescription = "允许添加 1:允许 0:不允许", ColumnDataType = "char(1)", DefaultValue = "1", IsNullable = false)]
        public string allowAdd { get; set; }



        [SugarColumn(ColumnName = "allow_update", ColumnDescription = "允许修改 1:允许 0:不允许", ColumnDataType = "char(1)", DefaultValue = "1", IsNullable = false)]
        public string allowUpdate { get; set; }



        [SugarColumn(ColumnName = "allow_delete", ColumnDescription = "允许删除 1:允许 0:不允许", ColumnDataType = "char(1)", DefaultValue = "1", IsNullable = false)]
        public string allowDelete { get; set; }

    }
}
