/*
 * Builds the drop-down list and value for the designated-channel parameter of each scan list page
 * in block 619, drawing on either analog or digital channel aliases. ImportConvert takes its pages
 * from the business data rather than from sourceData. It first makes the template's page count
 * match the imported one, trimming surplus pages and adding missing ones. For each page that
 * carries the designated-channel parameter and whose transmit mode is "2", the page's scan type
 * and designated channel type decide which alias list becomes the range. Each alias dictionary is
 * built at most once per call and then shared by every later page.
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
    /// 扫描列表表中，指定信道table 的别名转换
    /// </summary>
    internal class ScanListDesignatedChannelImport : ImportConvertBase
    {
        private readonly int _digitalChannelBlockId = 1;                    //对应MMI 数字信道的blockId
        private readonly int _digitalChannelAliasParamId = 1;               //对应MMI 数字信道的信道别名Id

        private readonly int _quickGPSParamId = 4019;                       //对应MMI 数字信道的快速卫星定位参数Id
        
        private readonly int _analogChannelBlockId = 4;                     //对应MMI 模拟信道的blockId
        private readonly int _analogChannelAliasParamId = 77;               //对应MMI 模拟信道的信道别名Id

        private readonly int _designatedChannelParamId = 1190;           //对应MMI 扫描列表的指定信道参数Id
        private readonly int _scanTypeParamId = 1186;                    //对应MMI 扫描列表的扫描类型参数Id
        private readonly int _scanTXModeParamId = 1188;                  //对应MMI 扫描列表的发射模式
        private readonly int _designatedCHChTypeParamId = 1191;          //对应MMI 扫描列表的指定信道类别

        /// <summary>
        /// Registers parameter 1190 of block 619 as the one this converter writes. It lists as
        /// dependencies the scan type, transmit mode and designated-channel-type parameters of the
        /// same block. It also lists the alias and quick GPS parameters of the digital channel
        /// block and the alias parameter of the analog channel block, because ImportConvert and the
        /// alias helpers read these.
        /// </summary>
        public ScanListDesignatedChannelImport()
        {
            BlockId = 619;
            ParamIds.Add(_designatedChannelParamId);

            DependencyItems.Add(new DependencyItem(BlockId, _scanTypeParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _scanTXModeParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _designatedCHChTypeParamId));
            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _quickGPSParamId));
            DependencyItems.Add(new DependencyItem(_analogChannelBlockId, _analogChannelAliasParamId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null  )
            {
                return;
            }

            if (!(sourceData is Table2DInformation))
            {
                return;
            }

            // The imported pages for block 619 drive the whole loop, and the method does nothing
            // when there are none.
            var info =
                businessData.Table2DsData.FirstOrDefault(
                    p => p.BlockId == BlockId);
            if (info == null || info.TablesData == null || !info.TablesData.Any())
            {
                return;
            }

            var blockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template);
            if (blockData == null || blockData.Table2D == null || !blockData.Table2D.TableParams.Any()) 
            {
                return;
            }

            // Removes pages from the end of the template until it has no more than the imported
            // count. For example, 4 template pages and 2 imported pages leaves pages 0 and 1. The
            // loop below adds a page whenever the template has fewer pages than the import.
            while (blockData.Table2D.TableParams.Count > info.TablesData.Count)
            {
                blockData.Table2D.TableParams.RemoveAt(blockData.Table2D.TableParams.Count - 1);
            }

            // Both dictionaries stay null until a page first needs them, so a block with no analog
            // (or digital) designated channels never reads that channel block.
            Dictionary<string, string> digitalChannelAliases = null;
            Dictionary<string, string> analogChannelAliases = null;
            for (var i = 0; i < info.TablesData.Count; i++)
            {
                var tableInfo = info.TablesData[i];
                TableParam table = null;

                if (i >= blockData.Table2D.TableParams.Count)
                {
                    table = blockData.Table2D.AddPage();
                }
                else
                {
                    table = blockData.Table2D.TableParams[i];
                }

                // A page whose source lacks the designated-channel parameter keeps its template
                // parameter unchanged, including its UI type and range.
                var designatedChParamInfo =
                    tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == _designatedChannelParamId);

                //找到指定信道参数
                if (designatedChParamInfo != null)
                {
                    var designatedChParam =
                        table.AttachedData.FirstOrDefault(p => p.Id == _designatedChannelParamId);

                    //设置指定信道的数据
                    if (designatedChParam != null)
                    {
                        // Transmit mode, scan type and designated channel type come from the
                        // template page's attached data, not from the imported page.
                        var scanTxModeParam =
                            table.AttachedData.FirstOrDefault(p => p.Id == _scanTXModeParamId);

                        // Only transmit mode "2" converts the designated channel. With any other
                        // mode, or when the parameter is missing, the page is skipped.
                        if (scanTxModeParam !=null && scanTxModeParam.Value.Equals("2"))
                        {
                            var scanTypeParam =
                                table.AttachedData.FirstOrDefault(p => p.Id == _scanTypeParamId);
                            var designatedCHChTypeParam =
                                table.AttachedData.FirstOrDefault(p => p.Id == _designatedCHChTypeParamId);

                            if (scanTypeParam != null && designatedCHChTypeParam != null)
                            {
                                // Analog channels apply when scan type is "1", or when it is "0"
                                // and the designated channel type is "1". Because the digital test
                                // below needs scan type "2", or "0" with type "0", at most one of
                                // the two branches runs for a page.
                                if (scanTypeParam.Value.Equals("1") ||
                                    (scanTypeParam.Value.Equals("0") && designatedCHChTypeParam.Value.Equals("1")))
                                {
                                    if (analogChannelAliases == null)
                                    {
                                        analogChannelAliases = GetAnalogChannelAliases(template);
                                    }
                                    designatedChParam.SetUiType(ParamUiType.DropDownList);
                                    designatedChParam.SetRange(analogChannelAliases);

                                    // The source value is applied after the UI type and range have
                                    // switched to the analog alias list.
                                    designatedChParam.SetUIValue(designatedChParamInfo.Value);
                                }

                                // Digital channels apply when scan type is "2", or when it is "0"
                                // and the designated channel type is "0".
                                if (scanTypeParam.Value.Equals("2") ||
                                    (scanTypeParam.Value.Equals("0") && designatedCHChTypeParam.Value.Equals("0")))
                                {
                                    if (digitalChannelAliases == null)
                                    {
                                        digitalChannelAliases = GetDigitalChannelAliases(template);
                                    }
                                    designatedChParam.SetUiType(ParamUiType.DropDownList);
                                    designatedChParam.SetRange(digitalChannelAliases);

                                    designatedChParam.SetUIValue(designatedChParamInfo.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each row's 1-based position in the digital channel table, as a string, to its alias
        /// UiValue. Only rows whose quick GPS parameter is "0" are included. Skipped rows keep
        /// their numbering gap: if only rows 1 and 3 qualify, the keys are "1" and "3". Returns an
        /// empty dictionary when the block or its rows are missing, and positions are unique, so
        /// Add cannot throw on duplicate keys.
        /// </summary>
        private Dictionary<string, string> GetDigitalChannelAliases(TemplateBase template)
        {
            var aliases = new Dictionary<string, string>();
            var blockData = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
            if (blockData == null || blockData.Table == null || !blockData.Table.RowParams.Any())
            {
                return aliases;
            }
          
            for (var i = 0; i < blockData.Table.RowParams.Count; i++)
            {
                var row = blockData.Table.RowParams[i];

                var quickGpsParam = row.GetParamByParamId(_quickGPSParamId);

                // Rows with no quick GPS parameter, or with any value other than "0", are left out
                // of the list.
                if (quickGpsParam != null && quickGpsParam.Value.Equals("0"))
                {
                    var channelAliasParam = row.GetParamByParamId(_digitalChannelAliasParamId);
                    if (channelAliasParam != null)
                    {
                        aliases.Add((i + 1).ToString(), channelAliasParam.UiValue);
                    }
                }
            }
            return aliases;
        }

        /// <summary>
        /// Same key scheme as the digital list: the 1-based row position maps to the alias UiValue.
        /// Here every row that has an alias parameter is included, with no quick GPS filter.
        /// </summary>
        private Dictionary<string, string> GetAnalogChannelAliases(TemplateBase template)
        {
            var aliases = new Dictionary<string, string>();
            var blockData = BlockDataFactory.Instance.FindBlockData(_analogChannelBlockId, template);
            if (blockData == null || blockData.Table == null || !blockData.Table.RowParams.Any())
            {
                return aliases;
            }

            for (var i = 0; i < blockData.Table.RowParams.Count; i++)
            {
                var row = blockData.Table.RowParams[i];
                
                    var channelAliasParam = row.GetParamByParamId(_analogChannelAliasParamId);
                    if (channelAliasParam != null)
                    {
                        aliases.Add((i + 1).ToString(), channelAliasParam.UiValue);
                    }
            }
            return aliases;
        }
    }
}
