/*
 * Checks each row of the scan list in block 869 against the digital channel table in block 1. A
 * row's param -100 must name an existing digital channel alias, and that channel's quick GPS param
 * 4019 must hold the current language's off text. ValidationDataSource builds an alias list that
 * stays index-aligned with the channel table rows. It then passes each scan row to ValidationRow,
 * which finds the alias by position to reach the matching channel row. A failed row gets a
 * FormatError item in its ValidationItems.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 前导数字优选扫描信道表选中信道是否引用关闭的数字信道
    /// </summary>
    class PriorDigitalChannelScanListSourceValidation : DataSourceValidationBase
    {
        #region 成员变量

        /// <summary>
        /// The digital channel table is both the source of the aliases and, at the same index, the
        /// row whose quick GPS value is checked.
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;

        //数字信道别名参数Id
        private readonly int _channelAliaseParamId = 1;

        //快捷GPS参数Id
        private readonly int _quickGPSParamId = 4019;

        //信道组中简易中顺序分集参数id
        private readonly int _roamListAliaseParamId = -100;

        //关闭中文别名
        private readonly string _offCn = "关闭";

        //关闭英文别名
        private readonly string _offEn = "Off";

        #endregion

        #region .ctor

        public PriorDigitalChannelScanListSourceValidation()
        {
            // BlockId selects the scan list in Table2DsData, while the channel table is found
            // separately through _digitalChannelBlockId.
            BlockId = 869;
        }

        #endregion

        #region 虚方法重写

        /// <summary>
        /// 扫描表数据源验证
        /// </summary>
        /// <param name="businessData">业务数据</param>
        /// <param name="destData">验证数据</param>
        /// <param name="sourceConfig">数据源配置数据</param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            if (businessData == null || sourceConfig == null) return;

            //得到数字优选扫描表数据
            var priorDigitalChannelScanList = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == BlockId);
            if (priorDigitalChannelScanList == null || priorDigitalChannelScanList.TablesData == null) return;

            //数字信道别名列表
            var digitalChannelAliases = new List<string>();

            //数字信道表
            var digitalChannelTable =
                businessData.TablesData.FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);
            // When the channel table or its rows are missing, no scan row is visited, so every row
            // keeps the validation items it already carries.
            if (digitalChannelTable == null || digitalChannelTable.TableData == null) return;
            if (digitalChannelTable.TableData.Any())
            {
                foreach (var group in digitalChannelTable.TableData)
                {
                    var temp = group.ParamsData.FirstOrDefault(q => q.Id == _channelAliaseParamId);

                    if (temp == null)
                    {
                        // A null placeholder keeps the alias list the same length and order as
                        // TableData, so an index found by IndexOf in ValidationRow points at the
                        // same channel row; e.g. aliases [A, null, B] send B to TableData[2].
                        digitalChannelAliases.Add(null);
                        continue;
                    }
                    digitalChannelAliases.Add(temp.Value);
                }
            }

            //扫描表数据
            foreach (var tableInfo in priorDigitalChannelScanList.TablesData)
            {
                foreach (var paramGroup in tableInfo.TableData)
                {
                    ValidationRow(paramGroup, digitalChannelTable, digitalChannelAliases);
                }
            }
        }

        /// <summary>
        /// 验证一行数据
        /// </summary>
        /// <param name="targetRow">目标行</param>
        /// <param name="digitalChannelTable">数字信道数据表</param>
        /// <param name="digitalChannelAliases">数字信道别名列表</param>
        private void ValidationRow(ParamGroupInformation targetRow, TableInformation digitalChannelTable,
            List<string> digitalChannelAliases)
        {
            var roamListAliaseParam = targetRow.ParamsData.FirstOrDefault(p => p.Id == _roamListAliaseParamId);
            // Rows without param -100 are skipped entirely, including the clearing below.
            if (roamListAliaseParam == null) return;

            // A FormatError from an earlier run is cleared before the row is checked again, so a
            // corrected row loses it.
            targetRow.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.FormatError);

            // Contains uses ordinal string equality, so the match is case-sensitive; an empty
            // channel table leaves the list empty and every checked row fails here.
            if (!digitalChannelAliases.Contains(roamListAliaseParam.Value))
            {
                if (!targetRow.ValidationItems.Exists(p =>
                    p.Result == DataValidationResultType.FormatError))
                {
                    var item = new ValidationItem
                    {
                        Result = DataValidationResultType.FormatError,
                    };
                    targetRow.ValidationItems.Add(item);
                }
            }
            else
            {
                // IndexOf returns the first match, so with duplicate aliases only the first such
                // channel row's quick GPS value is checked; a null row value matches the first
                // null placeholder.
                var index = digitalChannelAliases.IndexOf(roamListAliaseParam.Value);
                var data = digitalChannelTable.TableData[index];
                var param = data.ParamsData.FirstOrDefault(p => p.Id == _quickGPSParamId);
                // A channel row without param 4019 counts as valid.
                if (param != null)
                {
                    //快捷GPS未处于关闭状态时，记为错误数据
                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _offCn != param.Value)
                        || (LanguagePackage.CurrentLanguageType == "en-US" && _offEn != param.Value))
                    {
                        // Only zh-CN and en-US are tested, so under any other language neither
                        // clause holds and no error is added; e.g. en-US with value "On" gives
                        // "Off" != "On", so the row is flagged.
                        if (!targetRow.ValidationItems.Exists(p =>
                            p.Result == DataValidationResultType.FormatError))
                        {
                            var item = new ValidationItem
                            {
                                Result = DataValidationResultType.FormatError,
                            };
                            targetRow.ValidationItems.Add(item);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
