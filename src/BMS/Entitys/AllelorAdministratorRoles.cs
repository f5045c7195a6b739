/*
 * SqlSugar mapping of the link table that pairs administrators with roles, with one row per
 * administrator and role id pair.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 管理员角色表

    [SugarTable("allelor_administrator_roles")]
    internal class AllelorAdministratorRoles : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "管理员和角色的关联id",IsNullable = false)]
        public long id { get; set; }

        /// <summary>
        /// Holds the id of an allelor_roles row, while administratorId holds the id of an
        /// allelor_administrators row.
        /// </summary>
        [SugarColumn(ColumnName = "role_id", ColumnDescription = "角色id", ColumnDataType = "bigint",IsNullable = false)]
        public long? roleId { get; set; }

        [SugarColumn(ColumnName = "administrator_id", ColumnDescription = "管理员id", ColumnDataType = "bigint", IsNullable = false)]
        public long? administratorId { get; set; }
    }
}
