/*
 * SqlSugar mapping of a region hierarchy in China. Rows link through code and parent code rather
 * than through id, and each row also stores its level, the names of its enclosing units, pinyin
 * forms, and postal, phone and coordinate data as text.
 */
using Allelor.Core.Entitys;
using Allelor.Core.Ioc;
using SqlSugar;

namespace Allelor.Bms.Entitys
{
    // 中国地区
    [SugarTable("allelor_regions")]
    internal class AllelorRegions : BasEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnName = "id", ColumnDescription = "id", IsNullable = false)]
        public long id { get; set; }



        /// <summary>
        /// Region code of up to 20 characters. parentCode holds the code of the enclosing region,
        /// so finding children means matching parent_code against a code value.
        /// </summary>
        [SugarColumn(ColumnName = "code", ColumnDescription = "地区代码", ColumnDataType = "varchar(20)", IsNullable = false)]
        public string code { get; set; }



        [SugarColumn(ColumnName = "parent_code", ColumnDescription = "父地区代码", ColumnDataType = "varchar(20)", IsNullable = false)]
        public string parentCode { get; set; }



        /// <summary>
        /// Single character per the column description: 1 province, 2 city, 3 district, 4 street.
        /// It is the only column of this table that may be null.
        /// </summary>
        [SugarColumn(ColumnName = "level", ColumnDescription = "1:省,2:市,3:区,4:街道", ColumnDataType = "char(1)")]
        public string? level { get; set; }



        [SugarColumn(ColumnName = "desc", ColumnDescription = "地区描述", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string desc { get; set; }



        /// <summary>
        /// Province, city, district and street names are copied into every row as redundant fields,
        /// per their descriptions, so they have to be kept in step when an enclosing region is
        /// renamed.
        /// </summary>
        [SugarColumn(ColumnName = "province_desc", ColumnDescription = "所属省描述:冗余字段", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string provinceDesc { get; set; }



        [SugarColumn(ColumnName = "city_desc", ColumnDescription = "所属市描述:冗余字段", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string cityDesc { get; set; }



        [SugarColumn(ColumnName = "district_desc", ColumnDescription = "所属区描述:冗余字段", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string districtDesc { get; set; }



        [SugarColumn(ColumnName = "town_desc", ColumnDescription = "所属街道描述:冗余字段", ColumnDataType = "varchar(100)", IsNullable = false)]
        public string townDesc { get; set; }



        /// <summary>
        /// Full pinyin of up to 300 characters, with its abbreviated form and its first letter held
        /// in the next two columns.
        /// </summary>
        [SugarColumn(ColumnName = "pinyin", ColumnDescription = "拼音", ColumnDataType = "varchar(300)", IsNullable = false)]
        public string pinyin { get; set; }



        [SugarColumn(ColumnName = "jianpin", ColumnDescription = "拼音简写", ColumnDataType = "varchar(50)", IsNullable = false)]
        public string jianpin { get; set; }



        [SugarColumn(ColumnName = "firstchar", ColumnDescription = "首字母", ColumnDataType = "varchar(5)", IsNullable = false)]
        public string firstchar { get; set; }



        [SugarColumn(ColumnName = "tel_area_code", ColumnDescription = "电话区号", ColumnDataType = "varchar(5)", IsNullable = false)]
        public string telAreaCode { get; set; }



        [SugarColumn(ColumnName = "postal_code", ColumnDescription = "邮政编码", ColumnDataType = "varchar(20)", IsNullable = false)]
        public string postalCode { get; set; }



        /// <summary>
        /// Longitude and latitude are stored as strings, not numbers, so any numeric comparison
        /// needs a conversion first.
        /// </summary>
        [SugarColumn(ColumnName = "lng", ColumnDescription = "经度", ColumnDataType = "varchar(30)", IsNullable = false)]
        public string lng { get; set; }


        [SugarColumn(ColumnName = "lat", ColumnDescription = "纬度", ColumnDataType = "varchar(30)", IsNullable = false)]
        public string lat { get; set; }

    }
}
