/*
 * SqlSugar mapping of the translation library, in which each row stores one translated text for a
 * key in one language.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 多语言库

    [SugarTable("allelor_language_library")]
    internal class AllelorLanguageLibrary : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "语言库id", IsNullable = false)]
        public long id { get; set; }



        /// <summary>
        /// Points at a language by its numeric id. The key and value columns hold the lookup key
        /// and the translated text, of up to 500 and 5000 characters.
        /// </summary>
        [SugarColumn(ColumnName = "language_id", ColumnDescription = "语言id ", ColumnDataType = "bigint", IsNullable = false)]
        public long? languageId { get; set; }



        [SugarColumn(ColumnName = "key", ColumnDescription = "语言唯一标识", ColumnDataType = "varchar(500)", IsNullable = false)]
        public string key { get; set; }



        [SugarColumn(ColumnName = "value", ColumnDescription = "语言", ColumnDataType = "varchar(5000)", IsNullable = false)]
        public string value { get; set; }


    }
}
