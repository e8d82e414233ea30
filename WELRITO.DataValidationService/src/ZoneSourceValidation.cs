/*
 * Checks that each zone row in block 7 has a channel param -5 that fits its channel type param
 * 136. A digital type must name a digital channel from block 1 whose quick GPS is off. An analog
 * type must name an analog channel from block 4. A None type must hold the language package's None
 * text. ValidationDataSource builds both alias lists once, then walks every row of every zone
 * table, replacing each row's FormatWrong items on every run and adding one when the row fails.
 * Type texts are compared only for zh-CN and en-US.
 */
using DotNet.Language;
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 区域表选中信道是否引用有效的数字或模拟信道
    /// </summary>
    class ZoneSourceValidation : DataSourceValidationBase
    {
        #region 成员变量

        //数字信道BlockId
        private readonly int _digitalChannelBlockId = 1;
        //数字信道别名ParamId
        private readonly int _digitalChannelAliasParamId = 1;
        //快捷GPSParamId
        private readonly int _digitalChannelQuickGpsParamId = 4019;

        //模拟信道BlockId
        private readonly int _analogChannelBlockId = 4;
        //模拟信道别名ParamId
        private readonly int _analogChannelAliasParamId = 77;

        /// <summary>
        /// 区域-信道类型参数ID
        /// </summary>
        private readonly int _zoneChannelTypeParamId = 136;

        /// <summary>
        /// 区域-信道参数ID
        /// </summary>
        private readonly int _zoneChannelAliaseParamId = -5;

        //关闭别名
        private readonly string _offAliaseCn = "关闭";
        private readonly string _offAliaseEn = "Off";

        //数字信道别名
        private readonly string _digitalAliaseCn = "数字";
        private readonly string _digitalAliaseEn = "Digital";

        //模拟信道别名
        private readonly string _analogAliaseCn = "模拟";
        private readonly string _analogAliaseEn = "Analog";

        //空信道别名
        private readonly string _noneAliaseCn = "空信道";
        private readonly string _noneAliaseEn = "None";

        #endregion

        #region .ctor

        /// <summary>
        /// 构造
        /// </summary>
        public ZoneSourceValidation() : base()
        {
            // BlockId selects the zone table in Table2DsData, while the channel tables are found
            // through their own block constants.
            BlockId = 7;
        }

        #endregion

        #region 虚方法重写

        /// <summary>
        /// 区域表数据源验证
        /// </summary>
        /// <param name="businessData">业务数据</param>
        /// <param name="destData">验证数据</param>
        /// <param name="sourceConfig">数据源配置数据</param>
        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // A null sourceConfig stops the whole check, so rows keep their earlier items.
            if (businessData == null || sourceConfig == null) return;

            //得到区域表数据
            var zoneTable =
                businessData.Table2DsData.FirstOrDefault(x => x.BlockId == BlockId);
            if (zoneTable == null || zoneTable.TablesData == null || !zoneTable.TablesData.Any()) return;

            var digitalChannelAliases = GetDigitalChannelAliases(businessData);
            var analogChannelAliases = GetAnalogChannelAliases(businessData);

            // The expected value for an empty slot comes from the language package, while the type
            // texts compared below come from the constant fields.
            string noneValue = LanguagePackage.FindKey("None");

            //区域表数据
            foreach (var tableInfo in zoneTable.TablesData)
            {
                foreach (var paramGroup in tableInfo.TableData)
                {
                    var typeParamInfo = paramGroup.GetParamInformation(_zoneChannelTypeParamId);
                    // Rows without a type param are skipped before the clearing step, so they keep
                    // any earlier FormatWrong items.
                    if (typeParamInfo == null) continue;

                    //清除验证的数据
                    if (paramGroup.ValidationItems.Exists(p =>
                    p.Result == DataValidationResultType.FormatWrong))
                    {
                        // Old FormatWrong items are removed before the row is checked again, so a
                        // corrected row comes out without them; items of other result types stay.
                        paramGroup.ValidationItems.RemoveAll(p =>
                        p.Result == DataValidationResultType.FormatWrong
                        );
                    }

                    var channelAliasParam = paramGroup.ParamsData.FirstOrDefault(p => p.Id == _zoneChannelAliaseParamId);
                    // A row with a type but no channel param has its old items cleared and then
                    // gets no new item.
                    if (channelAliasParam == null) continue;

                    //数字信道
                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _digitalAliaseCn == typeParamInfo.Value)
                        || (LanguagePackage.CurrentLanguageType == "en-US" && _digitalAliaseEn == typeParamInfo.Value))
                    {
                        // The list from GetDigitalChannelAliases holds only channels whose quick
                        // GPS is off, so a digital channel with quick GPS on is treated here as
                        // missing.
                        if (!digitalChannelAliases.Contains(channelAliasParam.Value))
                        {
                            var item = new ValidationItem
                            {
                                Result = DataValidationResultType.FormatWrong,
                            };
                            paramGroup.ValidationItems.Add(item);
                        }
                        continue;
                    }

                    //模拟信道
                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _analogAliaseCn == typeParamInfo.Value)
                        || (LanguagePackage.CurrentLanguageType == "en-US" && _analogAliaseEn == typeParamInfo.Value))
                    {
                        // Analog channels are accepted by alias alone, with no further condition
                        // on the channel row.
                        if (!analogChannelAliases.Contains(channelAliasParam.Value))
                        {
                            var item = new ValidationItem
                            {
                                Result = DataValidationResultType.FormatWrong,
                            };
                            paramGroup.ValidationItems.Add(item);
                        }
                        continue;
                    }

                    //空信道
                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _noneAliaseCn == typeParamInfo.Value)
                        || (LanguagePackage.CurrentLanguageType == "en-US" && _noneAliaseEn == typeParamInfo.Value))
                    {
                        // The None type passes only when the channel value equals noneValue
                        // exactly; any other text fails, even the alias of an existing channel.
                        if (noneValue != channelAliasParam.Value)
                        {
                            var item = new ValidationItem
                            {
                                Result = DataValidationResultType.FormatWrong,
                            };
                            paramGroup.ValidationItems.Add(item);
                        }
                        continue;
                    }

                    //出现其他情况，认为以上设定都不满足，则返回验证失败
                    {
                        // This is reached when the type text matches none of the three branches
                        // for the current language; under a language other than zh-CN or en-US,
                        // that includes every row that has both params.
                        var item = new ValidationItem
                        {
                            Result = DataValidationResultType.FormatWrong,
                        };
                        paramGroup.ValidationItems.Add(item);
                    }
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 从数字信道表中获取数字信道别名列表，别名为快捷GPS处于关闭状态的别名集合
        /// </summary>
        /// <param name="businessData">业务数据</param>
        /// <returns>数字信道别名列表</returns>
        private List<string> GetDigitalChannelAliases(FileBusinessData businessData)
        {
            var aliases = new List<string>();

            //数字信道表数据
            var digitalchannelTable =
                businessData.TablesData.FirstOrDefault(
                    x => x.BlockId == _digitalChannelBlockId);
            // Only a missing table is handled here. A table that is found gives one alias for each
            // row that has both a quick GPS param and an alias param and passes the off test.
            if (digitalchannelTable == null) return aliases;

            //根据快捷GPS处于关闭状态的条件过滤数据
            foreach (var item in digitalchannelTable.TableData)
            {
                var param = item.GetParamInformation(_digitalChannelQuickGpsParamId);
                // The test works as one rule per language: zh-CN requires 关闭, en-US requires Off,
                // and any other language accepts every value. E.g. en-US with "Off" gives (true)
                // && (true), so the alias is added; en-US with "On" gives (true) && (false), so it
                // is skipped.
                if(param != null)
                {
                    //快捷GPS处于关闭状态时，加入有效别名集合
                    if ((LanguagePackage.CurrentLanguageType != "zh-CN" || _offAliaseCn == param.Value)
                        && (LanguagePackage.CurrentLanguageType != "en-US" || _offAliaseEn == param.Value))
                    {
                        var aliasParam = item.GetParamInformation(_digitalChannelAliasParamId);
                        if (aliasParam != null)
                        {
                            // A duplicate alias is added again, but the list is only used with
                            // Contains, so duplicates do not change the result.
                            aliases.Add(aliasParam.Value);
                        }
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
        private List<string> GetAnalogChannelAliases(FileBusinessData businessData)
        {
            var aliases = new List<string>();

            //模拟信道表数据
            var analogchannelTable =
                businessData.TablesData.FirstOrDefault(
                    x => x.BlockId == _analogChannelBlockId);
            if (analogchannelTable == null) return aliases;

            // Every analog row with param 77 adds its alias, with no state filter, unlike the
            // digital list.
            foreach (var item in analogchannelTable.TableData)
            {
                var param = item.GetParamInformation(_analogChannelAliasParamId);
                if (param != null)
                {
                    aliases.Add(param.Value);
                }
            }

            return aliases;
        }

        #endregion

    }
}
