/*
 * Validates the designated channel chosen in the scan list tables of block 869. For each table
 * whose attached scan mode param 5190 holds the designated-channel text in either language, the
 * attached param 5195 must name a digital channel whose quick GPS param 4019 reads off. The set of
 * accepted aliases comes from the digital channel table in block 1. It is built at most once per
 * call, when the first such table is met, and is shared by the later tables. A failure is recorded
 * as FormatWrong in the param's own ValidationErrors, not on a row.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 数字扫描表指定信道表选中信道是否引用关闭的数字信道
    /// </summary>
    class PriorScanDesignatedChannelSourceValidation : DataSourceValidationBase
    {
        #region 成员变量

        private readonly int _digitalChannelBlockId = 1;

        //数字信道别名参数Id
        private readonly int _digitalChannelAliasParamId = 1;

        //快捷GPS参数Id
        private readonly int _quickGPSParamId = 4019;

        //扫描表BlockId
        private readonly int _scanListBlockId = 869;

        //扫描表设置中扫描类型的ParamId，将根据此ID，在Table2DInformation下查找AttachParams，找到相关扫描类型的那个表
        private readonly int _scanTXModeParamId = 5190;

        //指定信道发送方式
        private readonly string _designedTxChannelAliaseCn = "指定信道";
        private readonly string _designedTxChannelAliaseEn = "Designed Tx Channel";

        //关闭别名
        private readonly string _offAliaseCn = "关闭";
        private readonly string _offAliaseEn = "Off";

        #endregion

        #region .ctor

        /// <summary>
        /// 构造
        /// </summary>
        public PriorScanDesignatedChannelSourceValidation() : base()
        {
            // ParamId names the attached param whose value is checked, and
            // ValidationDesignatedChannelByChannelAliases looks it up in AttachParamInformations.
            ParamId = 5195;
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
            if (businessData == null) return;

            //得到扫描表数据
            var scanTable2D =
                businessData.Table2DsData.FirstOrDefault(x =>
                    x.BlockId == _scanListBlockId);
            // sourceConfig is not checked here, so the validation still runs when the
            // configuration is null.
            if (scanTable2D == null || scanTable2D.TablesData == null || !scanTable2D.TablesData.Any()) return;

            //数字信道别名列表
            SortedSet<string> digitalChannelAliases = null;

            //扫描表数据
            foreach (TableInformation tableInfo in scanTable2D.TablesData)
            {
                var scanTypeParamDefine = tableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == _scanTXModeParamId);
                if (scanTypeParamDefine != null)
                {
                    // Both language texts are accepted whatever the current language is; tables in
                    // any other mode are skipped and keep their existing errors on param 5195.
                    if (scanTypeParamDefine.Value.Equals(_designedTxChannelAliaseCn) || scanTypeParamDefine.Value.Equals(_designedTxChannelAliaseEn))
                    {
                        // The set is built lazily, so if no table uses designated mode, the
                        // channel table is never read.
                        if (digitalChannelAliases == null)
                        {
                            digitalChannelAliases = GetChannelAliasesFormDigitalChannel(businessData);
                        }

                        ValidationDesignatedChannelByChannelAliases(tableInfo, digitalChannelAliases);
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
            if (paramInfo == null) return;

            // Errors are cleared before the check so that a value corrected since the last run no
            // longer carries FormatWrong; a table without param 5195 keeps its old errors.
            paramInfo.ValidationResult.ValidationErrors.Clear();
            //参数值不在信道集合中
            if (!channelAliases.Contains(paramInfo.Value))
            {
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
            var aliases = new SortedSet<string>();

            //数字信道表数据
            var digitalchannelTable =
                businessData.TablesData.FirstOrDefault(
                    x => x.BlockId == _digitalChannelBlockId);
            // An empty set makes every checked designated channel fail.
            if (digitalchannelTable == null || digitalchannelTable.TableData == null || !digitalchannelTable.TableData.Any()) return aliases;

            //根据快捷GPS处于关闭状态的条件过滤数据
            foreach (var item in digitalchannelTable.TableData)
            {
                var param = item.GetParamInformation(_digitalChannelAliasParamId);
                if (param == null) continue;
                // Skipping an alias already in the set only avoids adding it again. An alias whose
                // first row had quick GPS on is not yet in the set, so it is still examined on
                // later rows. Any row with that alias and GPS off makes it valid.
                if (aliases.Contains(param.Value)) continue;

                var quickGpsParam = item.GetParamInformation(_quickGPSParamId);
                // Rows without param 4019 add no alias, and the off text is matched in either
                // language; e.g. a row with alias X and value "Off" adds X even under zh-CN.
                if (quickGpsParam != null)
                {
                    //快捷GPS处于关闭状态时，加入有效别名集合
                    if (quickGpsParam.Value.Equals(_offAliaseCn)
                        || quickGpsParam.Value.Equals(_offAliaseEn))
                    {
                        aliases.Add(param.Value);
                    }
                }
            }
            return aliases;
        }

        #endregion
    }
}
