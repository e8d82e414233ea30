/*
 * Loads the source link configuration from the application base directory once, when the singleton
 * instance is built, and drops items that fail validation. It then serves lookups over the
 * remaining items. GetRowLinkItem and GetParamLinkItem classify each item through
 * SourceLinkItemHelper and return the first one whose link type and id match. A missing file, or a
 * list that parses as absent, leaves an empty or null item list, and callers check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.CommonLib;
using System.IO;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// sourceLinkConfig.config的帮助类。
    /// </summary>
    class SourceLinkConfigHelper : InstanceBase<SourceLinkConfigHelper>
    {
        /// <summary>
        /// 相对于base dir的Xml文件路径。
        /// </summary>
        private const string _xmlFilePath = "SourceLinkConfig.config";

        public List<SourceLinkItem> SourceLinkItems
        {
            get
            {
                return _sourceLinkItems;
            }
        }

        public SourceLinkConfigHelper()
        {
            // The file name is resolved against the AppDomain base directory, not the current
            // working directory.
            string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _xmlFilePath);
            // With no file, the error is logged and the list stays the empty one set at field
            // initialisation.
            if (!File.Exists(fullPath))
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", fullPath));
                return;
            }

            try
            {
                List<string> nameSpaceList = new List<string>() { typeof(SourceLinkConfigHelper).Namespace };
                SourceLinkConfig sourceLinkConfig = XmlParseHelper.Instance.ParseXml<SourceLinkConfig>(fullPath, nameSpaceList);
                // If the parsed config has no item list, this becomes null, the Count below
                // throws, and the catch leaves SourceLinkItems null; that is why the lookups check
                // for null.
                _sourceLinkItems = sourceLinkConfig.SourceLinkItems;
                int i = 0;
                // A manual index is used because removal shifts items; after RemoveAt(i) the next
                // item slides into slot i, so the loop continues without incrementing. For
                // example, in [A,B,C] with B invalid at i=1, C moves to index 1 and is checked
                // next.
                while (i < _sourceLinkItems.Count)
                {
                    SourceLinkItem sourceLinkItem = _sourceLinkItems[i];
                    if(!VerifySourceLinkConfig(sourceLinkItem))
                    {
                        _sourceLinkItems.RemoveAt(i);
                        // The item is already removed before the error helper runs; if that helper
                        // throws, the catch below ends validation, and later items stay unchecked.
                        LinkHelper.Instance.ThrowLinkConfigError(sourceLinkItem, "SourceLinkConfigHelper construct");
                        continue;
                    }

                    ++i;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the list keeps whatever state it had reached.
                DotNet.Log4Net.LogBuilder.Logger.Error("SourceLinkConfigHelper error : " + e.Message);
            }
        }

        /// <summary>
        /// 获取整行关联的信息。如果找不到，返回null。
        /// </summary>
        public SourceLinkItem GetRowLinkItem(int blockId)
        {
            // Null here means loading failed partway, as described in the constructor.
            if (SourceLinkItems == null)
            {
                return null;
            }

            SourceLinkItem result = null;
            foreach (var item in SourceLinkItems)
            {
                SourceLinkType? type = SourceLinkItemHelper.Instance.GetSourceLinkType(item);
                // First match wins; BlockId.Value is read only after the type check, so RowLink
                // items are expected to carry a BlockId.
                if (type.HasValue && SourceLinkType.RowLink == type.Value && item.BlockId.Value == blockId)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取单个参数关联的信息。如果找不到，返回null。
        /// </summary>
        public SourceLinkItem GetParamLinkItem(int paramId)
        {
            if (SourceLinkItems == null)
            {
                return null;
            }

            SourceLinkItem result = null;
            foreach (var item in SourceLinkItems)
            {
                SourceLinkType? type = SourceLinkItemHelper.Instance.GetSourceLinkType(item);
                // First match wins; ParamId.Value is read only after the type check, so
                // ParamLink items are expected to carry a ParamId.
                if (type.HasValue && SourceLinkType.ParamLink == type.Value && item.ParamId.Value == paramId)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 校验关联项的配置是否完整。
        /// </summary>
        private bool VerifySourceLinkConfig(SourceLinkItem linkItem)
        {
            // 块Id和参数Id至少要有一个
            if (!linkItem.BlockId.HasValue && !linkItem.ParamId.HasValue)
            {
                return false;
            }

            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {
                return false;
            }

            if (linkItem.DataMapItems == null || !linkItem.DataMapItems.Any())
            {
                return false;
            }

            // 表格定位和行定位至少要有一个
            if ((linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Any())
                && (linkItem.RowOrientateItems == null || !linkItem.RowOrientateItems.Any()))
            {
                return false;
            }

            return true;
        }

        #region member

        /// <summary>
        /// Starts as an empty list, so a missing file gives no items rather than null.
        /// </summary>
        private List<SourceLinkItem> _sourceLinkItems = new List<SourceLinkItem>();

        #endregion
    }
}
