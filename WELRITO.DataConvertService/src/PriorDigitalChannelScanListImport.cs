/*
 * Imports a two-dimensional scan list (block 869) from source table data into the cloud template,
 * replacing channel aliases with their channel numbers. It first builds a map from 1-based digital
 * channel number to alias out of the template's digital channel table. It then rebuilds each cloud
 * page from the matching source page: existing pages are cleared and reused, and missing ones are
 * added. Each source row is kept only if its alias is a known digital channel or the
 * current-channel marker. SetRowValues writes the number and alias into each new row and marks it
 * non-editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ErrorService;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    class PriorDigitalChannelScanListImport : ImportConvertBase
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
        /// 扫描表别名参数Id
        /// </summary>
        private readonly int _scanAliasParamId = -100;

        /// <summary>
        /// 通道索引参数Id
        /// </summary>
        private readonly int _channelIndexParamId = 5172;

        /// <summary>
        /// 当前通道序号
        /// </summary>
        private readonly int _currentChanelIndex = 65535;

        #endregion

        #region .ctor

        /// <summary>
        /// Declares the scan alias and channel index parameters as handled, binds the converter to
        /// block 869, and lists the digital channel alias (block 1, parameter 1) as a dependency
        /// item.
        /// </summary>
        public PriorDigitalChannelScanListImport()
        {
            ParamIds.Add(_scanAliasParamId);
            ParamIds.Add(_channelIndexParamId);
            BlockId = 869;

            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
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

            // Only two-dimensional table data is converted, and only for this converter's own
            // block, which is checked below.
            if (!(sourceData is Table2DInformation))
            {
                return;
            }
            Table2DInformation table2DData = sourceData as Table2DInformation;

            if (table2DData.BlockId != BlockId)
            {
                return;
            }

            //1、从电台读取数字表信息，包括别名和通道信息
            var digitalChannelTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);

            // A missing digital channel table in the business data is reported as an error code
            // instead of producing an empty scan list.
            if (digitalChannelTable == null)
            {
                throw new ErrorCodeException(1245187, "");
            }

            var digitalChannelBlockData = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
            if (digitalChannelBlockData == null || digitalChannelBlockData.Table == null)
            {
                return;
            }

            // A startIndex of 1 makes the keys match 1-based channel numbers.
            Dictionary<int, string> digitalAliases = GetAliases(digitalChannelBlockData.Table, _digitalChannelAliasParamId, 1);

            //2、将采集表的转换到Cloud
            var cloudTable2D = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template).Table2D;
            var currentChanelStr = LanguagePackage.FindKey("CurrentChanel");

            // When the language package has no text for the key, the literal key is used as the
            // current-channel marker.
            if (string.IsNullOrEmpty(currentChanelStr))
            {
                currentChanelStr = "CurrentChanel";  // paramInformstion中当前通道字符串为当前通道，但是cloud中当前通道为CurrentChanel
            }

            //将tmo二维表转换为cloud二维表
            for (int i = 0; i < table2DData.TablesData.Count; i++)
            {
                var tableInformation = table2DData.TablesData[i];
                // Page i of the source fills page i of the cloud table, so page order is
                // preserved.
                TableParam tableParam = null;
                //有些页不存在，就新增一页
                if (i < cloudTable2D.TableParams.Count)
                {
                    tableParam = cloudTable2D.TableParams[i];
                    // Rows are cleared before refilling, so a reused page ends up holding only the
                    // converted source rows.
                    tableParam.RowParams.Clear();
                }
                else
                {
                    tableParam = cloudTable2D.AddPage(true);
                }

                tableParam.Name = tableInformation.Name;
                foreach (var item in tableInformation.TableData)
                {
                    var aliasParam = item.ParamsData.FirstOrDefault(p => p.Id == _scanAliasParamId);
                    // Rows with no alias parameter, or an empty alias, are dropped.
                    if (aliasParam == null || string.IsNullOrEmpty(aliasParam.Value))
                    {
                        continue;
                    }

                    // The lookup goes from alias to channel number. When nothing matches,
                    // FirstOrDefault returns a default pair whose Value is null, which the next
                    // check treats as not found. For example, with {1:"Ch A", 2:"Ch B"}, a row
                    // alias of "Ch B" yields channel 2.
                    var keyValue = digitalAliases.FirstOrDefault(p => p.Value == aliasParam.Value);
                    if (!string.IsNullOrEmpty(keyValue.Value)) //通道
                    {
                        var row = new RowItemParam(cloudTable2D.DataTemplate);
                        SetRowValues(row, keyValue.Key, aliasParam.Value);
                        tableParam.RowParams.Add(row);
                    }
                    else if (aliasParam.Value.Equals(currentChanelStr))  // 当前通道
                    {
                        // An alias that is not a digital channel but equals the current-channel
                        // text gets the fixed index 65535; aliases matching neither case are not
                        // added at all.
                        var row = new RowItemParam(cloudTable2D.DataTemplate);
                        SetRowValues(row, _currentChanelIndex, currentChanelStr);  //_currentChanelIndex 代表当前通道序号值
                        tableParam.RowParams.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// 设置对应行的参数
        /// </summary>
        private void SetRowValues(RowItemParam row, int index, string alias)
        {
            if (row == null)
            {
                return;
            }
            // The index is a regular parameter while the alias is a virtual one. If the row
            // template lacks either, the row is left unset, but the caller still adds it.
            var indexParam = row.GetParamByParamId(this._channelIndexParamId);
            var aliasParam = row.GetVirtualParamById(this._scanAliasParamId);
            if (indexParam == null || aliasParam == null)
            {
                return;
            }
            indexParam.Value = index.ToString();
            aliasParam.Value = alias;
            // Linking IndexPb ties the alias parameter to the channel index parameter just
            // written.
            aliasParam.IndexPb = indexParam;
            row.CanEdit = false;
        }

        /// <summary>
        /// 获取表别名
        /// </summary>
        Dictionary<int, string> GetAliases(TableParam table, int aliasId, int startIndex)
        {
            Dictionary<int, string> galsaRexses = new Dictionary<int, string>();
            if (table == null || !table.RowParams.Any())
            {
                return galsaRexses;
            }

            // A row without the alias parameter is skipped but still uses up its number, so keys
            // always equal row position plus startIndex. With startIndex 1, the third row gets key
            // 3 even when the second row was skipped.
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                var aliasParam = table.RowParams[i].GetParamByParamId(aliasId);
                if (aliasParam != null)
                {
                    // The display value (UiValue) is stored because it is compared with the alias
                    // text of the source rows.
                    galsaRexses.Add(i + startIndex, aliasParam.UiValue);
                }
            }

            return galsaRexses;
        }
        #endregion
    }
}
