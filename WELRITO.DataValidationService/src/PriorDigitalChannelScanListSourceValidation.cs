/*
 * Checks the rows of the scan-list block 869 against the digital channel table (block 1). Each
 * row's alias, parameter -100, must equal the alias of some digital channel, and that channel's
 * parameter 4019 must hold the off text for the current language. The channel aliases are
 * collected once per call into a list that matches table rows by position. Every row of every scan
 * table is then checked on its own, and a failing row gets one ValueWrong item.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 2D优先数字信道合法性验证，扫描表中的通道必须存在于数字信道中，
    /// 且该数字信道的快速扫描参数必须为关闭
    /// </summary>
    class PriorDigitalChannelScanListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Block and parameter ids that this check uses to find its tables and fields.
        /// </summary>
        readonly private int _digitalChannelBlockId = 1;    // 数字信道的BlockId
        readonly private int _channelAliaseParamId = 1;   // 通道别名Id
        readonly private int _quickGPSParamId = 4019;  // 快速扫描参数ID
        readonly private int _roamListAliaseParamId = -100; // 漫游通道Id
        /// <summary>
        /// Compared for exact equality with the stored value, so this text must match the data word
        /// for word.
        /// </summary>
        readonly private string _offCn = "关闭"; // 关闭中文  不能被修改
        readonly private string _offEn = "Off"; // 关闭英文

        public PriorDigitalChannelScanListSourceValidation()
        {
            // BlockId of the scan-list 2D table that this validator checks.
            BlockId = 869; // 扫描表的BlockId
        }

        /// <summary>
        /// 2D优先数字信道合法性验证
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        /// <param name="sourceConfig"></param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // 如果业务数据或者源数据为null则直接返回
            if (businessData == null || sourceConfig == null)
            {
                // sourceConfig is only tested for null; its contents are not used.
                return;
            }

            Table2DInformation block = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == BlockId);   // 扫描表

            // 需要是扫描表
            if (block == null || block.TablesData == null)
            {
                return;
            }

            List<string> digitalChannelAliases = new List<string>();    // 存储数字信道数据表的通道别名的字段

            TableInformation table1D = businessData.TablesData.FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);    // 获取数字信道数据表，通过可去寻找其对应的快速扫描规则

            if (table1D == null || table1D.TableData == null)
            {
                return;
            }

            // 数字信道表中获取其别名参数
            if (table1D.TableData.Any())
            {
                // Adds one entry per row, null when a row has no alias, so positions stay aligned
                // with TableData and IndexOf can map an alias back to its row. Rows A, (none), B
                // give ["A", null, "B"].
                foreach (ParamGroupInformation row in table1D.TableData)    // 获取数字信道数据表中的所有通道的通道别名
                {
                    ParamInformation channelAlias = row.ParamsData.FirstOrDefault(q => q.Id == _channelAliaseParamId);

                    if (channelAlias == null)
                    {
                        digitalChannelAliases.Add(null);
                        continue;
                    }

                    digitalChannelAliases.Add(channelAlias.Value);
                }
            }

            // 扫描表
            foreach (TableInformation table in block.TablesData)   // 获取一张扫描表
            {
                // Each scan table is checked row by row against the same alias list.
                foreach (ParamGroupInformation row in table.TableData)
                {
                    ValidationRow(row, table1D, digitalChannelAliases);    // 单独验证一行
                }
            }
        }

        /// <summary>
        /// 验证单独通道的依赖关系
        /// </summary>
        /// <param name="targetRow"></param>
        /// <param name="digitalChannelTable"></param>
        /// <param name="digitalChannelAliases"></param>
        private void ValidationRow(ParamGroupInformation targetRow, TableInformation digitalChannelTable, List<string> digitalChannelAliases)
        {
            // Rows without the alias parameter are skipped entirely, so any mark they already
            // carry stays.
            ParamInformation aliases = targetRow.ParamsData.FirstOrDefault(p => p.Id == _roamListAliaseParamId);    // 源表中的参数别名字段

            if (aliases == null)
            {
                return;
            }

            // A mark from an earlier run is cleared before the row is checked again, so a corrected
            // row loses it.
            targetRow.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.ValueWrong);

            // 不在数字信道中
            if (!digitalChannelAliases.Contains(aliases.Value))
            {
                if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.ValueWrong))
                {
                    ValidationItem validationItem1 = new ValidationItem();
                    validationItem1.Result = DataValidationResultType.ValueWrong;
                    targetRow.ValidationItems.Add(validationItem1);
                }

                return;
            }

            // 获取通道别名在数字信道数据表中的索引
            var index = digitalChannelAliases.IndexOf(aliases.Value);

            // 将数字信道数据表快速扫描参数值与通道别名索引后的快速扫描参数值比对
            var quickScan = digitalChannelTable.TableData[index].ParamsData.FirstOrDefault(p => p.Id == _quickGPSParamId);

            // IndexOf takes the first channel with that alias, so with repeated aliases only the
            // first channel's quick scan is checked. A channel without parameter 4019 passes.
            if (quickScan != null)
            {
                // Only zh-CN and en-US are compared. Under any other language the row passes, and
                // under zh-CN the value "Off" counts as not off.
                if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _offCn != quickScan.Value)
                || (LanguagePackage.CurrentLanguageType == "en-US") && _offEn != quickScan.Value)
                {
                    if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.ValueWrong))
                    {
                        ValidationItem validationItem1 = new ValidationItem();
                        validationItem1.Result = DataValidationResultType.ValueWrong;
                        targetRow.ValidationItems.Add(validationItem1);
                    }

                    return;
                }
            }
        }
    }
}
