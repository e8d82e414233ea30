using System;

namespace DBService.Entities
{
    /// <summary>
    /// 分组表
    /// </summary>
    public class UiGroupEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Chinese and English texts are stored separately; any of these strings may be null.
        /// </summary>
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }

        /// <summary>
        /// 组类型
        /// </summary>
        public int GroupType { get; set; }
        /// <summary>
        /// 是否可见
        /// </summary>
        public int Visible { get; set; }

        /// <summary>
        /// 权限类型
        /// </summary>
        public int PermissionType { get; set; }
        /// <summary>
        /// Non-nullable DateTime: left unset it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime modifytime { get; set; }
    }
}
