/*
 * Rebuilds the prioritized scan-list table, block 869, from an imported Table2DInformation by
 * turning each row's alias into a position in the digital-channel table, block 1. The constructor
 * declares the alias and index parameters, the target block and a dependency on the channel alias
 * parameter. ImportConvert requires block 1 in the business data. It builds a position-to-alias
 * map with GetAliases, then fills each scan page with locked rows written by SetRowValues.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ErrorService;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// wcdma/PrioritizedChannelScan/bChannelAlias转换脚本
    /// </summary>
    class PriorDigitalChannelScanListImport : ImportConvertBase
    {
       

        /// <summary>
        /// 数字通道管理界面
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;

        /// <summary>
        /// wcdma/ChannelList/bSelectedAlias
        /// </summary>
        private readonly int _digitalChannelAliasParamId = 1;
        /// <summary>
        /// 3994别名，和wcdma/ChannelList/bSelectedAlias的ID一样，可以直接取对应的行值
        /// </summary>
        private readonly int _scanAliasParamId = -100;

        /// <summary>
        /// mPrefFreqList /GroupIndex
        /// </summary>
        private readonly int _channelIndexParamId = 5172;

        /// <summary>
        /// Index written for rows whose alias is the current-channel label instead of a channel in
        /// block 1.
        /// </summary>
        private readonly int _currentChanelIndex = 65535;

        public PriorDigitalChannelScanListImport()
        {
            this.ParamIds.Add(_scanAliasParamId);
            this.ParamIds.Add(_channelIndexParamId);
            this.BlockId = 869;
            this.DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
        }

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

            var table = sourceData as Table2DInformation;
            if (table.BlockId != this.BlockId)
            {
                return;
            }

            //以下可以转换数据不能删除
            var digitalChannelParam = businessData.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);
            // Unlike the other checks, missing channel data in the business data raises an error
            // code instead of returning silently.
            if (digitalChannelParam == null)
            {
                throw new ErrorCodeException(1245187, "");
            }

            var digitalChannelBlock = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template, false);
            if (digitalChannelBlock == null || digitalChannelBlock.Table == null)
            {
                return;
            }

            var digitalChannelAliasDic = GetAliases(digitalChannelBlock.Table, _digitalChannelAliasParamId, 1);
            var scanTableData = BlockDataFactory.Instance.FindBlockData(this.BlockId.Value, template, false).Table2D;
            // Falls back to the literal key when the language package returns null or empty.
            var currentChannel = LanguagePackage.FindKey("CurrentChanel");
            if (string.IsNullOrEmpty(currentChannel))
            {
                currentChannel = "CurrentChanel";
            }
            // Imported page i overwrites scan page i after its rows are cleared, and extra
            // imported pages are appended. Scan pages beyond the imported count keep their old
            // rows; for example, with three existing pages and two imported, the third is left as
            // it was.
            for (int i = 0; i < table.TablesData.Count; i++)
            {
                var tableData = table.TablesData[i];
                TableParam scanTableParam = null;
                if (i < scanTableData.TableParams.Count)
                {
                    scanTableParam = scanTableData.TableParams[i];
                    scanTableParam.RowParams.Clear();
                }
                else
                {
                    scanTableParam = scanTableData.AddPage(true);
                }
                scanTableParam.Name = tableData.Name;
                foreach (var row in tableData.TableData)
                {
                    var scanAliasParam = row.ParamsData.FirstOrDefault(p => p.Id == _scanAliasParamId);
                    if (scanAliasParam == null || string.IsNullOrEmpty(scanAliasParam.Value))
                    {
                        continue;
                    }
                    // FirstOrDefault on the map yields a pair with Key 0 and a null Value when no
                    // alias matches, hence the check on Value. With channels "A" and "B" mapped to
                    // {1:"A", 2:"B"}, alias "B" produces a row with index 2.
                    var aliasInfo = digitalChannelAliasDic.FirstOrDefault(p => p.Value == scanAliasParam.Value);
                    if (!string.IsNullOrEmpty(aliasInfo.Value))
                    {
                        var newRow = new RowItemParam(scanTableData.DataTemplate);
                        SetRowValues(newRow, aliasInfo.Key, scanAliasParam.Value);
                        scanTableParam.RowParams.Add(newRow);
                    }
                    else if (scanAliasParam.Value.Equals(currentChannel))
                    {
                        // An alias matching no channel but equal to the current-channel label gets
                        // the fixed index; any other unmatched alias is dropped and produces no
                        // row.
                        var newRow = new RowItemParam(scanTableData.DataTemplate);
                        SetRowValues(newRow, _currentChanelIndex, currentChannel);
                        scanTableParam.RowParams.Add(newRow);
                    }
                }
            }
        }

        private void SetRowValues(RowItemParam row, int index, string alias)
        {
            if (row == null)
            {
                return;
            }
            // If the row template lacks either parameter, the method returns without writing
            // anything, and the caller still adds the empty row.
            var channelIndexParam = row.GetParamByParamId(_channelIndexParamId);
            var channelAlias = row.GetVirtualParamById(_scanAliasParamId);
            if (channelIndexParam == null || channelAlias == null)
            {
                return;
            }
            channelIndexParam.Value = index.ToString();
            channelAlias.Value = alias;
            channelAlias.IndexPb = channelIndexParam;

            // Every generated row is locked from editing.
            row.CanEdit = false;
        }

        /// <summary>
        /// Keys are row position plus startIndex, so with startIndex 1 the first row is key 1. A
        /// row without the alias parameter is skipped but still uses up its position; rows 0 to 2
        /// with row 1 missing give keys 1 and 3. Values come from UiValue.
        /// </summary>
        private Dictionary<int, string> GetAliases(TableParam table, int aliasId, int startIndex)
        {
            Dictionary<int, string> keyValuePairs = new Dictionary<int, string>();
            // A null or empty table gives an empty map, so no imported alias can match a channel.
            if (table == null || !table.RowParams.Any())
            {
                return keyValuePairs;
            }
            for (int i = 0; i < table.RowParams.Count;i++)
            {
                var param = table.RowParams[i].GetParamByParamId(aliasId);
                if (param != null)
                {
                    keyValuePairs.Add(i + startIndex, param.UiValue);
                }
            }
            return keyValuePairs;
        }
    }
}
