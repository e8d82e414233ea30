/*
 * Checks the designated channel parameter (ParamId 1190) of every scan list table in block 619
 * whose TX mode is the designated channel, and flags it with FormatWrong when its value is not a
 * known channel alias. The table's scan type and designated channel type choose the alias set.
 * Vote, or Normal with Analog, is checked against the analog aliases from block 4. Prior Digital
 * CH. Scan, or Normal with Digital, is checked against the aliases of block 1 rows whose quick GPS
 * is off. Each set is built once per call and shared by the helper that clears the parameter's
 * errors and then re-checks its value.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 扫描列表指定信道表选中信道是否为引用模拟信道或数字信道
    /// </summary>
    class ScanListDesignatedChannelSourceValidation : DataSourceValidationBase
    {
        #region 成员变量

        //数字信道BlockId
        private readonly int _digitalChannelBlockId = 1;
        //数字信道别名ParamId
        private readonly int _digitalChannelAliasParamId = 1;
        //快捷GPSParamId
        private readonly int _quickGPSParamId = 4019;

        //模拟信道BlockId
        private readonly int _analogChannelBlockId = 4;
        //模拟信道别名ParamId
        private readonly int _analogChannelAliasParamId = 77;

        //扫描列表BlockId
        private readonly int _scanListBlockId = 619;
        //扫描类型Id
        private readonly int _scanTypeParamId = 1186;
        //扫描发送方式
        private readonly int _scanTXModeParamId = 1188;
        //指定信道信道类型
        private readonly int _designatedCHChTypeParamId = 1191;
        //正常别名
        private readonly string _normalAliaseCn = "普通";
        /// <summary>
        /// A Normal scan type pairs with a channel type only in the same language: "普通" with "模拟"
        /// or "数字", and "Normal" with "Analog" or "Digital". A mixed pair such as "Normal" with
        /// "模拟" matches neither branch, so that table is left as it was.
        /// </summary>
        private readonly string _normalAliaseEn = "Normal";
        //vote
        private readonly string _voteAliaseCn = "Vote";
        /// <summary>
        /// Both Vote fields hold the same text, so the two Vote tests compare against one value.
        /// </summary>
        private readonly string _voteAliaseEn = "Vote";
        //数字优选扫描
        private readonly string _priorDigitalCH_ScanAliaseCn = "数字优选扫描";
        /// <summary>
        /// A prior digital scan goes to the digital set whatever the channel type holds, but the
        /// channel type parameter must still be present.
        /// </summary>
        private readonly string _priorDigitalCH_ScanAliaseEn = "Prior Digital CH. Scan";
        //指定信道
        private readonly string _designedTxChannelAliaseCn = "指定信道";
        /// <summary>
        /// Matched against the value of TX mode parameter 1188.
        /// </summary>
        private readonly string _designedTxChannelAliaseEn = "Designed Tx Channel";
        //数字信道别名
        private readonly string _digitalAliaseCn = "数字";
        /// <summary>
        /// Digital and analog values are read from channel type parameter 1191.
        /// </summary>
        private readonly string _digitalAliaseEn = "Digital";
        //模拟信道别名
        private readonly string _analogAliaseCn = "模拟";
        private readonly string _analogAliaseEn = "Analog";
        //关闭别名
        private readonly string _offAliaseCn = "关闭";
        /// <summary>
        /// Compared with the quick GPS value of digital channel rows; any other value keeps that
        /// row out of the digital set.
        /// </summary>
        private readonly string _offAliaseEn = "Off";

        #endregion

        #region .ctor

        /// <summary>
        /// 构造
        /// </summary>
        public ScanListDesignatedChannelSourceValidation() : base()
        {
            // The helper looks up this Id among each table's attach parameters to find the value
            // it checks.
            ParamId = 1190;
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
            // A null sourceConfig does not stop this check.
            if (businessData == null) return;

            //得到扫描表数据
            var scanTable2D = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == _scanListBlockId);
            // A missing or empty scan list ends the call before any alias set is built, and no
            // table is touched.
            if (scanTable2D == null || scanTable2D.TablesData == null || !scanTable2D.TablesData.Any()) return;

            //数字信道别名列表
            SortedSet<string> digitalChannelAliases = null;

            //模拟信道别名列表
            SortedSet<string> analogChannelAliases = null;

            //扫描表数据
            foreach (TableInformation tableInfo in scanTable2D.TablesData)
            {
                // If a table holds several parameters with this Id, only the first is read.
                var scanTXModeParam = tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == _scanTXModeParamId);
                if (scanTXModeParam != null)
                {
                    // Only designated-TX-channel tables are checked; tables of any other mode keep
                    // the errors they already had.
                    if (scanTXModeParam.Value.Equals(_designedTxChannelAliaseCn) || scanTXModeParam.Value.Equals(_designedTxChannelAliaseEn))
                    {
                        var scanType = tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == _scanTypeParamId);
                        // Both lookups run before the null check below, so both parameters must
                        // exist before either branch is tried.
                        var designatedCHChType = tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == _designatedCHChTypeParamId);
                        // A table missing either the scan type or the channel type parameter is
                        // skipped without being cleared or checked.
                        if (scanType != null && designatedCHChType != null)
                        {
                            //如果是Vote扫描或普通的模拟信道或数字优选扫描或普通的数字信道，则设置需要验证的信道集合
                            if (scanType.Value.Equals(_voteAliaseCn) || scanType.Value.Equals(_voteAliaseEn) || 
                                ((scanType.Value.Equals(_normalAliaseCn) && designatedCHChType.Value.Equals(_analogAliaseCn)) || (scanType.Value.Equals(_normalAliaseEn)&& designatedCHChType.Value.Equals(_analogAliaseEn))))
                            {
                                // Each alias set is built lazily and at most once per call, then
                                // shared across tables.
                                if (analogChannelAliases == null)
                                {
                                    analogChannelAliases = GetChannelAliasesFormAnalogChannel(businessData);
                                }

                                // Example: scan type Vote with channel type Digital still takes
                                // this branch and is checked against the analog aliases.
                                ValidationDesignatedChannelByChannelAliases(tableInfo, analogChannelAliases);
                            }
                            else if (scanType.Value.Equals(_priorDigitalCH_ScanAliaseCn) || scanType.Value.Equals(_priorDigitalCH_ScanAliaseEn)
                                || ((scanType.Value.Equals(_normalAliaseCn) && designatedCHChType.Value.Equals(_digitalAliaseCn)) || (scanType.Value.Equals(_normalAliaseEn) && designatedCHChType.Value.Equals(_digitalAliaseEn))))
                            {
                                if (digitalChannelAliases == null)
                                {
                                    digitalChannelAliases = GetChannelAliasesFormDigitalChannel(businessData);
                                }
                                // A scan type outside the listed values, for example Normal with a
                                // mixed-language channel type, reaches neither branch, and its
                                // parameter keeps its earlier errors.
                                ValidationDesignatedChannelByChannelAliases(tableInfo, digitalChannelAliases);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 根据别名集合，验证选中信道
        /// </summary>
        /// <param name="tableInfo">数据表</param>
        /// <param name="channelAliases">信道别名集合</param>
        private void ValidationDesignatedChannelByChannelAliases(TableInformation tableInfo, SortedSet<string> channelAliases)
        {
            //根据paramId获取需要处理的参数
            var paramInfo = tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == ParamId);
            // A table without parameter 1190 keeps whatever errors it already had.
            if (paramInfo == null) return;

            // Clearing before the test lets a now-valid value drop an old FormatError.
            paramInfo.ValidationResult.ValidationErrors.Clear();
            //参数值不在信道集合中
            if (!channelAliases.Contains(paramInfo.Value))
            {
                // Only one FormatWrong is added because the list was just cleared; with an empty
                // alias set every designated value fails here.
                paramInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.FormatWrong);
            }
        }

        /// <summary>
        /// 从数字信道表中获取数字信道别名列表
        /// </summary>
        /// <param name="businessData">业务数据</param>
        /// <returns>数字信道别名列表</returns>
        private SortedSet<string> GetChannelAliasesFormDigitalChannel(FileBusinessData businessData)
        {
            // Returned empty when the digital table is missing or has no rows, so every digital
            // designation then fails.
            var aliases = new SortedSet<string>();

            //数字信道表数据
            var digitalchannelTable =
                businessData.TablesData.FirstOrDefault(
                    x => x.BlockId == _digitalChannelBlockId);
            if (digitalchannelTable == null || digitalchannelTable.TableData == null || !digitalchannelTable.TableData.Any()) return aliases;

            //根据快捷GPS处于关闭状态的条件过滤数据
            foreach (var item in digitalchannelTable.TableData)
            {
                // Rows without an alias parameter add nothing and are skipped.
                var param = item.GetParamInformation(_digitalChannelAliasParamId);
                if (param == null) continue;
                // Duplicate aliases: only the first row is looked at, so a later row with quick
                // GPS off does not make that alias valid.
                if (aliases.Contains(param.Value)) continue;

                // A row with no quick GPS parameter is never added, so designating it is reported
                // as an error.
                var quickGpsParam = item.GetParamInformation(_quickGPSParamId);
                if(quickGpsParam != null)
                {
                    //快捷GPS处于关闭状态时，加入有效别名集合
                    if (quickGpsParam.Value.Equals(_offAliaseCn)
                        || quickGpsParam.Value.Equals(_offAliaseEn))
                    {
                        // Only rows whose quick GPS is off get here. The Contains skip above
                        // passes over aliases that are already accepted. Example: a row A with
                        // quick GPS On and then a row A with Off; the first adds nothing, and the
                        // second adds A.
                        aliases.Add(param.Value);
                    }
                }
            }
            return aliases;
        }

        /// <summary>
        /// 从模拟信道表中获取模拟信道别名列表
        /// </summary>
        /// <param name="businessData">业务数据</param>
        /// <returns>模拟信道别名列表</returns>
        private SortedSet<string> GetChannelAliasesFormAnalogChannel(FileBusinessData businessData)
        {
            // Returned empty when the analog table is missing or has no rows, which makes every
            // analog designation fail.
            var aliases = new SortedSet<string>();

            //模拟信道表数据
            var analogchannelTable =
                businessData.TablesData.FirstOrDefault(
                    x => x.BlockId == _analogChannelBlockId);
            if (analogchannelTable == null || analogchannelTable.TableData == null || !analogchannelTable.TableData.Any()) return aliases;

            foreach (var item in analogchannelTable.TableData)
            {
                var param = item.GetParamInformation(_analogChannelAliasParamId);
                if (param == null) continue;
                // Every analog alias is valid; there is no quick GPS filter for analog channels.
                if (aliases.Contains(param.Value)) continue;
                // SortedSet.Add ignores a value that is already present, so the Contains skip
                // above does not change the result.
                aliases.Add(param.Value);
            }

            return aliases;
        }

        #endregion
    }
}
