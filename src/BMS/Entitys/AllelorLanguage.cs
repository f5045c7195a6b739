/*
 * SqlSugar mapping of the table of available languages, each with a description, a default flag, a
 * unique key and a field suffix.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 多语言表

    [SugarTable("allelor_language")]
    internal class AllelorLanguage : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }


        [SugarColumn(ColumnName = "desc", ColumnDescription = "语言描述如（中文、英语、日语）", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string desc { get; set; }



        /// <summary>
        /// One-character flag whose column default is "0". The property has no C# initializer, so
        /// it is null on a new object until it is set.
        /// </summary>
        [SugarColumn(ColumnName = "is_default", ColumnDescription = "是否是默认语言:1是,2否", ColumnDataType = "char(1)", DefaultValue = "0", IsNullable = false)]
        public string isDefault { get; set; }


        
        /// <summary>
        /// Key of up to 20 characters, described as the language's unique identifier.
        /// AllelorLanguageLibrary rows point to a language by its numeric id, not by this key.
        /// </summary>
        [SugarColumn(ColumnName = "key", ColumnDescription = "语言唯一标识", ColumnDataType = "varchar(20)", IsNullable = false)]
        public string key { get; set; }



        [SugarColumn(ColumnName = "field_suffix", ColumnDescription = " 多语言字段后缀", ColumnDataType = "varchar(20)", IsNullable = false)]
        public string fieldSuffix { get; set; }


    }
}
