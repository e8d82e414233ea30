/*
 * Category row with paired Cn and En names and descriptions, an integer visibility flag and a
 * modification time.
 */
using System;

namespace DBService.Entities
{
    /// <summary>
    /// 类别
    /// </summary>
    public class UiCategoryEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public int Visible { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value holds DateTime.MinValue.
        /// </summary>
        public DateTime modifytime { get; set; }
    }
}
