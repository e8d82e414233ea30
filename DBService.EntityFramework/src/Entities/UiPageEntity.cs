/*
 * Page row with paired Cn and En names and descriptions, integer Visible and Type codes, and a
 * non-nullable modification timestamp from System.DateTime.
 */
using System;

namespace DBService.Entities
{
    /// <summary>
    /// 分组集合页
    /// </summary>
    public class UiPageEntity
    {
        public int Id { get; set; }
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public int Visible { get; set; }

        public int Type { get; set; }
        public DateTime modifytime { get; set; }
    }
}
