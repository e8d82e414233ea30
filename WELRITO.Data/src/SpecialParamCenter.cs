/*
 * Holds static lookup sets shared by the whole process. One group holds the names used in the
 * receive/transmit copy mode, kept in Chinese and English and chosen by
 * LanguageSetting.CurrentLanguage. The other holds the ids of blocks whose tables carry nodes
 * inside rows. The sets are mutable statics and can change at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.Language;

namespace WELRITO.Data
{
    public static class SpecialParamCenter
    {
        public static HashSet<int> NeedHideEyeBtnPassWordPbs = new HashSet<int>();

        //收发复制模式，lf和right模块相同组的参数
        public static HashSet<string> LfCopyGroupNamesCn = new HashSet<string> { "接收" };
        public static HashSet<string> LfCopyGroupNamesEn = new HashSet<string> { "RX" };
        public static HashSet<string> RightCopyGroupNamesCn = new HashSet<string> { "发射" };
        public static HashSet<string> RightCopyGroupNamesEn = new HashSet<string> { "TX" };

        /// <summary>
        /// A CurrentLanguage of 0 selects the Chinese sets and any other value the English ones, so
        /// "RX" matches only when the language is not 0.
        /// </summary>
        public static bool IsCopyGroup(string groupName)
        {
            return LanguageSetting.CurrentLanguage == 0
                       ? (LfCopyGroupNamesCn.Contains(groupName) || RightCopyGroupNamesCn.Contains(groupName))
                       : (LfCopyGroupNamesEn.Contains(groupName) ||RightCopyGroupNamesEn.Contains(groupName));
        }

        /// <summary>
        /// True only for names in the left-side set of the current language, e.g. "RX" in English;
        /// "TX" gives false.
        /// </summary>
        public static bool IsLfCopyGroup(string groupName)
        {
            return IsCopyGroup(groupName) &&
                   (LanguageSetting.CurrentLanguage == 0
                       ? LfCopyGroupNamesCn.Contains(groupName)
                       : LfCopyGroupNamesEn.Contains(groupName));
        }

        /// <summary>
        /// Mirror of IsLfCopyGroup for the right-side set, so in English "TX" gives true and "RX"
        /// false.
        /// </summary>
        public static bool IsRtCopyGroup(string groupName)
        {
            return IsCopyGroup(groupName) &&
                   (LanguageSetting.CurrentLanguage == 0
                       ? RightCopyGroupNamesCn.Contains(groupName)
                       : RightCopyGroupNamesEn.Contains(groupName));
        }

        #region 行内带节点Table

        /// <summary>
        /// Seeded with block ids 1 and 4.
        /// </summary>
        private static HashSet<int> RowNodeBlock = new HashSet<int>() { 1, 4 };

        public static bool IsRowNodeTableBlock(int blockId)
        {
            return RowNodeBlock.Contains(blockId);
        }

        /// <summary>
        /// Only adds: ids already present are skipped, and nothing removes ids.
        /// </summary>
        public static void AddRowNodeBolckIds(ICollection<int> blocks)
        {
            foreach (var blockId in blocks)
            {
                if (!RowNodeBlock.Contains(blockId))
                {
                    RowNodeBlock.Add(blockId);
                }
            }
        }
        #endregion
    }
}
