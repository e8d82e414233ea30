/*
 * Loads the SourceLink XML configuration once, when the singleton is built, and keeps only the
 * items that pass validation. Other code reads SourceLinkItems directly or asks for the row-link
 * item of a block or the param-link item of a parameter. A missing file is logged and leaves the
 * list empty. Exceptions during parsing or filtering are caught and logged rather than leaving the
 * constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;
using XmlParseHelper = WELRITO.FileDataDefine.XmlParseHelper;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// SourceLink配置帮助类
    /// </summary>
    internal class SourceLinkConfigHelper : InstanceBase<SourceLinkConfigHelper>
    {
        /// <summary>
        /// 配置文件名
        /// </summary>
        private const string _xmlFilePath = "SourceLinkConfig.config";
        /// <summary>
        /// SourceLink配置项列表
        /// </summary>
        private List<SourceLinkItem> _sourceLinkItems = new List<SourceLinkItem>();

        /// <summary>
        /// SourceLink配置项列表
        /// </summary>
        public List<SourceLinkItem> SourceLinkItems { get { return _sourceLinkItems; } }

        /// <summary>
        /// 初始化
        /// </summary>
        public SourceLinkConfigHelper()
        {
            // The file is looked for in the application base directory, not in the current working
            // directory.
            string fileName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _xmlFilePath);
            if (!File.Exists(fileName))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", fileName));
                return;
            }

            try
            {
                var sourceLinkConfig = XmlParseHelper.Instance.ParseXml<SourceLinkConfig>(fileName, new List<string>() { "CommonBase.SourceLinkServer" });
                _sourceLinkItems = sourceLinkConfig.SourceLinkItems;

                // The index advances only for valid items, because RemoveAt shifts the next item
                // into the same slot; with [A, B, C] and B invalid, C moves to index 1 and is
                // checked next.
                var iIndex = 0;
                while (iIndex < _sourceLinkItems.Count)
                {
                    var sourceLinkItem = _sourceLinkItems[iIndex];
                    if (VerifySourceLinkConfig(sourceLinkItem))
                    {
                        iIndex++;
                        continue;
                    }

                    _sourceLinkItems.RemoveAt(iIndex);
                    // The invalid item is reported after it has been removed from the list.
                    LinkHelper.Instance.ThrowLinkConfigError(sourceLinkItem, "SourceLinkConfigHelper construct");
                }
            }
            catch (System.Exception ex)
            {
                // Only the exception message is logged, and the list keeps whatever was assigned
                // or filtered before the failure.
                Logger.Error("SourceLinkConfigHelper error : " + ex.Message);
            }
        }

        /// <summary>
        /// 获取行联动Link配置项(一个块有可能会有部分参数设置行联动)
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public SourceLinkItem GetRowLinkItem(int blockId)
        {
            // The list is replaced by the parsed one during construction, so it is checked for
            // null before use.
            if (SourceLinkItems == null) { return null; }
            SourceLinkItem sourceLink = null;
            // The first row-link item for the block wins; null is returned when none matches.
            foreach (var item in SourceLinkItems)
            {
                var linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(item);
                if (linkType == SourceLinkType.RowLink)
                {
                    if (item.BlockId.Value == blockId)
                    {
                        sourceLink = item;
                        break;
                    }
                }
            }
            return sourceLink;
        }

        /// <summary>
        /// 获取指定参数的Link配置项
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public SourceLinkItem GetParamLinkItem(int paramId)
        {
            if (SourceLinkItems == null) { return null; }
            SourceLinkItem souceLink = null;
            // The first param-link item for the parameter wins; null is returned when none
            // matches.
            foreach (var item in SourceLinkItems)
            {
                var linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(item);
                if (linkType == SourceLinkType.ParamLink)
                {
                    if (item.ParamId.Value == paramId)
                    {
                        souceLink = item;
                        break;
                    }
                }
            }
            return souceLink;
        }

        /// <summary>
        /// 校验参数联动配置
        /// </summary>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        private bool VerifySourceLinkConfig(SourceLinkItem linkItem)
        {
            //关联的参数ID和块ID需要存在其中一个
            if ((linkItem.BlockId == null) && (linkItem.ParamId == null))
            {
                // An item must name at least one of a block or a parameter.
                return false;
            }

            //源参数块列表
            if ((linkItem.SourceBlocks == null) || (!linkItem.SourceBlocks.Any()))
            {
                return false;
            }

            //数据整合列表
            if ((linkItem.DataMapItems == null) || (!linkItem.DataMapItems.Any()))
            {
                return false;
            }

            //表定位 和 行定位 需要存在其中一个
            if ((linkItem.TableOrientateItems == null) ||
                (!linkItem.TableOrientateItems.Any()))
            {
                // Empty table-orientation items are allowed only when row-orientation items are
                // present.
                if ((linkItem.RowOrientateItems == null) || (!linkItem.RowOrientateItems.Any()))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
