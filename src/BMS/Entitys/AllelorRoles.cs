/*
 * SqlSugar mapping of roles, which can nest through an optional parent role id and carry a
 * description of up to 50 characters.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 角色表

    [SugarTable("allelor_roles")]
    internal class AllelorRoles : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }



        /// <summary>
        /// Nullable, so a role can be stored without a parent.
        /// </summary>
        [SugarColumn(ColumnName = "parent_role_id", ColumnDescription = "父角色id", ColumnDataType = "bigint")]
        public long? parentRoleId { get; set; }

        [SugarColumn(ColumnName = "desc", ColumnDescription = "角色描述", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string desc { get; set; }

    }
}
