using System;

namespace WELRITO.Data.XMLStructData
{
    #region 电话簿

    /// <summary>
    /// TMO组
    /// </summary>
    public struct DRANONOGroupStruct
    {
        /// <summary>
        /// TMO组信息块（100C）
        /// </summary>
        public const int BlockId = 12;

        /// <summary>
        /// GSSI
        /// </summary>
        public const int GSSI = 895;

        /// <summary>
        /// 名称
        /// </summary>
        public const int NAME = 893;

        /// <summary>
        /// 缩写
        /// </summary>
        public const int COU = 187;
    }

    /// <summary>
    /// TMO文件夹列表
    /// </summary>
    public struct DRANONOFolderListStruct
    {
        /// <summary>
        /// 文件夹列表（100D）
        /// </summary>
        public const int BlockId = 13;

        /// <summary>
        /// 索引号
        /// </summary>
        public const int PreIndex = 157;
    }

    /// <summary>
    /// TMO文件夹成员
    /// </summary>
    public struct DRANONOFolderMemberStruct
    {
        /// <summary>
        /// 文件夹成员（1019）
        /// </summary>
        public const int BlockId = 25;

        /// <summary>
        /// 文件夹成员
        /// </summary>
        public const int Index = 234;
    }

    /// <summary>
    /// TMO组
    /// </summary>
    public struct TMOBGGroupStruct
    {
        /// <summary>
        /// BG组（101B）
        /// </summary>
        public const int BlockId = 36;

        /// <summary>
        /// 收藏夹列表
        /// </summary>
        public const int GrpIndex = 281;
    }

    /// <summary>
    /// TMO扫描群组成员
    /// </summary>
    public struct DRANONOScanListMemberStruct
    {
        /// <summary>
        /// 联系人来源于电话簿（1C25）
        /// </summary>
        public const int BlockId = 584;

        /// <summary>
        /// 索引指向电话簿
        /// </summary>
        public const int GrpIndex = 908;

        /// <summary>
        /// 缩写
        /// </summary>
        public const int COU = 909;
    }

    #endregion

    #region 电话簿
    /// <summary>
    /// TMO收发频率
    /// </summary>
    public struct DRANONODuplexSpacingCustomizeStruct
    {
        /// <summary>
        ///TMO收发频率（1023）
        /// </summary>
        public const int BlockId = 35;

        /// <summary>
        /// 收发间隔
        /// </summary>
        public const int FlexsibleDuplexSpace = 52;
    }

    /// <summary>
    /// 组成员设置
    /// </summary>
    public struct DRANONOGroupSettingStruct
    {
        /// <summary>
        /// 组设置
        /// </summary>
        public const int BlockId = 37;

        /// <summary>
        /// 组成员
        /// </summary>
        public const int DefaultIndex = 991;

        /// <summary>
        /// 组成员文件夹
        /// </summary>
        public const int SelectedFolderIndex = 993;
    }

    #endregion
}
