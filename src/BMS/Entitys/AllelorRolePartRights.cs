/*
 * SqlSugar mapping of the link between roles and sections, with one row per role id and part id
 * pair and no separate add, update or delete flags.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    [SugarTable("allelor_role_part_rights")]
    internal class AllelorRolePartRights : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }

        [SugarColumn(ColumnName = "role_id", ColumnDescription = "角色id", ColumnDataType = "bigint", IsNullable = false)]
        public long? roleId { get; set; }



        [SugarColumn(ColumnName = "part_id", ColumnDescription = "栏目id", ColumnDataType = "bigint", IsNullable = false)]
        public long? partId { get; set; }

    }
}
