/*
 * Restores the designated channel setting of the scan list block (619), which the source table
 * data lacks, by rebuilding the choice list of each cloud page's designated channel parameter from
 * the channel tables. Page data is read from the business data's two-dimensional tables for this
 * block; sourceData is only checked for its type. Cloud pages are first trimmed to the source page
 * count, and missing ones are added. For each page where both the source and cloud sides carry the
 * designated channel parameter and the scan TX mode is "2", the scan type and channel type pick
 * either the analog or the digital alias list. That list becomes the combo range before the source
 * value is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 扫描列表指定方式导入
    ///     采集表不包括指定方式，需要自行从电台上读取
    /// </summary>
    class ScanListDesignatedChannelImport : ImportConvertBase
    {
        #region Properties

        /// <summary>
        /// 数字表BlockId
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;

        /// <summary>
        /// 数字表别名参数Id
        /// </summary>
        private readonly int _digitalChannelAliasParamId = 1;

        /// <summary>
        /// 数字表QuickGPS参数Id
        /// </summary>
        private readonly int _quickGPSParamId = 4019;

        /// <summary>
        /// 模拟表BlockId
        /// </summary>
        private readonly int _analogChannelBlockId = 4;

        /// <summary>
        /// 模拟表别名参数Id
        /// </summary>
        private readonly int _analogChannelAliasParamId = 77;

        /// <summary>
        /// 指定方式参数Id
        /// </summary>
        private readonly int _designatedChannelParamId = 1190;

        /// <summary>
        /// 扫描类型参数ID
        /// </summary>
        private readonly int _scanTypeParamId = 1186;

        /// <summary>
        /// 扫描发起方ID
        /// </summary>
        private readonly int _scanTXModeParamId = 1188;

        /// <summary>
        /// 指定方式下发起和挂机时通道选择ID
        /// </summary>
        private readonly int _designatedCHChTypeParamId = 1191;
        #endregion

        #region .ctor
        public ScanListDesignatedChannelImport()
        {
            // Binds the converter to block 619 and handles only the designated channel parameter.
            // The dependency items name the scan type, TX mode and channel-type parameters of the
            // same block, plus the digital alias, QuickGPS and analog alias parameters that the
            // alias lists are built from.
            BlockId = 619;
            ParamIds.Add(_designatedChannelParamId);

            DependencyItems.Add(new DependencyItem(BlockId, this._scanTypeParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _scanTXModeParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _designatedCHChTypeParamId));
            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _quickGPSParamId));
            DependencyItems.Add(new DependencyItem(_analogChannelBlockId, _analogChannelAliasParamId));
        }
        #endregion

        #region Methods

        /// <summary>
        /// 导入转换
        /// </summary>
        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            if (!(sourceData is Table2DInformation))
            {
                return;
            }
            // Reads the stored page data of this block from businessData rather than converting
            // sourceData itself.
            Table2DInformation table2DData = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (table2DData == null || table2DData.TablesData == null || !table2DData.TablesData.Any())
            {
                return;
            }

            var cloudTable2D = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template);
            if (cloudTable2D == null || cloudTable2D.Table2D == null || !cloudTable2D.Table2D.TableParams.Any())
            {
                return;
            }

            //当数据为空的时候无法解析参数描述
            while (cloudTable2D.Table2D.TableParams.Count > table2DData.TablesData.Count)
            {
                cloudTable2D.Table2D.TableParams.RemoveAt(cloudTable2D.Table2D.TableParams.Count - 1);
            }

            // Both alias maps start as null and are filled at most once per call, on the first
            // page that needs them, then reused for later pages.
            Dictionary<string, string> digitalValues = null;
            Dictionary<string, string> analogValues = null;

            //将tmo二维表转换为cloud二维表
            for (int i = 0; i < table2DData.TablesData.Count; i++)
            {
                var tableInformation = table2DData.TablesData[i];
                TableParam tableParam = null;

                //有些页不存在，就新增一页
                if (i >= cloudTable2D.Table2D.TableParams.Count)
                {
                    tableParam = cloudTable2D.Table2D.AddPage(true);
                }
                else
                {
                    tableParam = cloudTable2D.Table2D.TableParams[i];
                }

                // A page is changed only if the source page carries the designated channel value
                // and the cloud page has a parameter with the same id to receive it.
                var designatedChannelParam = tableInformation.AttachParamInformations.FirstOrDefault(p => p.Id == _designatedChannelParamId);
                if (designatedChannelParam != null)
                {
                    var ucParentDesignatedChannel = tableParam.AttachedData.FirstOrDefault(p => p.Id == _designatedChannelParamId);
                    if (ucParentDesignatedChannel != null)
                    {
                        ParamBase scanTxMode = tableParam.AttachedData.FirstOrDefault(p => p.Id == _scanTXModeParamId);
                        // The scan settings are read from the cloud page's attached data, so the
                        // chosen list depends on values already in the template page, not on the
                        // source page.
                        if (scanTxMode != null && scanTxMode.Value.Equals("2"))
                        {   // 连续方式
                            ParamBase scanType = tableParam.AttachedData.FirstOrDefault(p => p.Id == _scanTypeParamId);
                            ParamBase designatedCHChType = tableParam.AttachedData.FirstOrDefault(p => p.Id == _designatedCHChTypeParamId);
                            if (scanType != null && designatedCHChType != null)
                            {   //与正式机保持同样的逻辑
                                // The analog list is used for scan type "1", or scan type "0" with
                                // channel type "1". The digital list is used for scan type "2", or
                                // scan type "0" with channel type "0". Any other combination
                                // leaves the parameter unchanged.
                                if (scanType.Value.Equals("1") || (scanType.Value.Equals("0") && designatedCHChType.Value.Equals("1")))
                                {
                                    if (analogValues == null)
                                    {
                                        analogValues = this.GetAnalogChannelAliases(template);
                                    }
                                    //根据通道类型动态指定通道下拉值
                                    ucParentDesignatedChannel.SetUiType(ParamUiType.UiIntRangesComboxType);
                                    // The UI type is switched to a combo, then the alias map is
                                    // set as its range, and finally the source value is applied
                                    // through SetUIValue.
                                    ucParentDesignatedChannel.SetRange(analogValues, true);
                                    ucParentDesignatedChannel.SetUIValue(designatedChannelParam.Value);
                                }
                                else if (scanType.Value.Equals("2") || (scanType.Value.Equals("0") && designatedCHChType.Value.Equals("0")))
                                {   //数字
                                    if (digitalValues == null)
                                    {
                                        digitalValues = this.GetDigitalChannelAliases(template);
                                    }
                                    ucParentDesignatedChannel.SetUiType(ParamUiType.UiIntRangesComboxType);
                                    ucParentDesignatedChannel.SetRange(digitalValues, true);
                                    ucParentDesignatedChannel.SetUIValue(designatedChannelParam.Value);
                                }
                            }
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// 获取数字表通道的所有别名
        /// </summary>
        Dictionary<string, string> GetDigitalChannelAliases(TemplateBase template)
        {
            Dictionary<string, string> alias = new Dictionary<string, string>();

            var table = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
            if (table == null || table.Table == null || !table.Table.RowParams.Any())
            {
                return alias;
            }

            for (int i = 0; i < table.Table.RowParams.Count; i++)
            {
                var rowParam = table.Table.RowParams[i];
                var quickGpsParam = rowParam.GetParamByParamId(_quickGPSParamId);
                // Only rows whose QuickGPS value is "0" are listed; rows with any other value, or
                // without that parameter, are left out of the digital choice list.
                if (quickGpsParam != null && quickGpsParam.Value.Equals("0")) //非GPS
                {
                    //构造新式字典
                    var aliasParam = rowParam.GetParamByParamId(_digitalChannelAliasParamId);
                    if (aliasParam != null)
                    {
                        // Keys are the 1-based row position as text, so skipped rows leave gaps.
                        // For example, rows 1 and 3 non-GPS with row 2 GPS give keys "1" and "3",
                        // each mapped to its display alias.
                        alias.Add((i + 1).ToString(), aliasParam.UiValue); //通道从1开始
                    }
                }
            }

            return alias;
        }

        /// <summary>
        /// 获取模拟表所有通道别名
        /// </summary>
        Dictionary<string, string> GetAnalogChannelAliases(TemplateBase template)
        {
            Dictionary<string, string> alias = new Dictionary<string, string>();

            var table = BlockDataFactory.Instance.FindBlockData(_analogChannelBlockId, template);
            if (table == null || table.Table == null || !table.Table.RowParams.Any())
            {
                return alias;
            }

            for (int i = 0; i < table.Table.RowParams.Count; i++)
            {
                //构造新式字典
                var aliasParam = table.Table.RowParams[i].GetParamByParamId(_analogChannelAliasParamId);
                // Every analog row that has an alias parameter is listed, keyed by its 1-based row
                // position as text, so a row without one leaves a gap in the keys.
                if (aliasParam != null)
                {
                    alias.Add((i + 1).ToString(), aliasParam.UiValue); //通道从1开始
                }
            }

            return alias;
        }
        #endregion
    }
}
