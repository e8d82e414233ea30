/*
 * Validates each table in the scan-list block (619) of the 2D tables. Each row is keyed by its
 * scan-list alias parameter (id -7). A row naming the localized "CurrentChanel" text passes and
 * loses one Error item. Any other row is checked against the table's attached scan-type parameter
 * (id 1186). A digital-scan type requires the alias to exist in the digital channel table (block
 * 1, alias id 1), and a vote type requires it in the analog channel table (block 4, alias id 77);
 * a failure adds an Error ValidationItem to the row. After its rows, a table with no
 * current-channel row gets a single MissingData item. ValidationDataSource stores _currentChanel,
 * and ValidationRow reads it, so ValidationRow relies on that earlier assignment.
 */
namespace WELRITO.DataValidationService
{
    using DotNet.Language;
    using WELRITO.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ScanListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Block id of the digital channel table, looked up in TablesData.
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;

        /// <summary>
        /// Id of the parameter holding each digital channel's alias.
        /// </summary>
        private readonly int _digitalChannelAliasParamId = 1;

        /// <summary>
        /// Block id of the analog channel table, looked up in TablesData.
        /// </summary>
        private readonly int _analogChannelBlockId = 4;

        /// <summary>
        /// Id of the parameter holding each analog channel's alias.
        /// </summary>
        private readonly int _analogChannelAliasParamId = 77;

        /// <summary>
        /// Scan-type parameter, read from each scan-list table's attached parameters, not from its
        /// rows.
        /// </summary>
        private readonly int _scanTypeParamId = 1186;

        // 扫描列表别名参数
        private readonly int _scanListAliaseParamId = -7;

        /// <summary>
        /// current chanel
        /// </summary>
        private string _currentChanel;

        /// <summary>
        /// 普通
        /// </summary>
        private readonly string _galsaRexseCn = "普通";
        private readonly string _galsaRexseEn = "Normal";

        /// <summary>
        /// 投票
        /// </summary>
        private readonly string _voteAliaseCn = "Vote";
        /// <summary>
        /// Both language variants hold the same text, so vote matching does not depend on language.
        /// </summary>
        private readonly string _voteAliaseEn = "Vote";

        /// <summary>
        /// 优先频道扫描
        /// </summary>
        private readonly string _priorDigitalCH_ScanAliaseCn = "数字优选扫描";
        /// <summary>
        /// English text matched when the language is "en-US"; the Chinese field is matched under
        /// "zh-CN".
        /// </summary>
        private readonly string _priorDigitalCH_ScanAliaseEn = "Prior Digital CH. Scan";

        public ScanListSourceValidation()
        {
            // BlockId picks the scan-list table among the 2D tables.
            this.BlockId = 619;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="destData"></param>
        /// <param name="sourceConfig"></param>
        public override void ValidationDataSource(FileBusinessData businessData,
            object destData = null, object sourceConfig = null)
        {
            // sourceConfig is not read anywhere else, but a null value still ends validation
            // before any item changes.
            if (businessData == null || sourceConfig == null)
            {
                return;
            }

            var table = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == this.BlockId);
            if (table == null || table.TablesData == null)
            {
                return;
            }

            //当前频道
            this._currentChanel = LanguagePackage.FindKey("CurrentChanel");
            // Each item is one scan-list table; each entry of its TableData is one row.
            foreach (var item in table.TablesData)
            {
                foreach (var items in item.TableData)
                {
                    var scanListAliaseParam = items.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);
                    if (scanListAliaseParam != null)
                    {
                        //扫描列表为当前频道，则验证通过
                        if (this._currentChanel == scanListAliaseParam.Value)
                        {
                            // Only the first Error item is removed; any other items on the row
                            // stay.
                            if (items.ValidationItems.Exists(p => p.Result == DataValidationResultType.Error))
                            {
                                items.ValidationItems.Remove(items.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.Error));
                            }
                        }
                        else
                        {
                            //验证扫描类型参数
                            var scanTypeParam = item.AttachParamInformations.FirstOrDefault(p => p.Id == _scanTypeParamId);
                            // Without a scan-type parameter, the row's items are left exactly as
                            // they were.
                            if (scanTypeParam != null)
                            {
                                // An Error from an earlier run is cleared before the row is
                                // checked again, so a corrected row loses it.
                                items.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.Error);
                                //数字优选扫描
                                if (!items.ValidationItems.Exists(p => p.Result == DataValidationResultType.Error))
                                {
                                    // Only "zh-CN" and "en-US" are matched; under any other
                                    // language neither check runs, so the row ends with no Error.
                                    if (("zh-CN" == LanguagePackage.CurrentLanguageType && this._priorDigitalCH_ScanAliaseCn == scanTypeParam.Value)
                                        || ("en-US" == LanguagePackage.CurrentLanguageType && this._priorDigitalCH_ScanAliaseEn == scanTypeParam.Value))
                                    {
                                        // May add an Error to this row's ValidationItems.
                                        this.ValidationScanListRowFormDigitalChannel(businessData, items);
                                    }
                                    //投票
                                    else if (("zh-CN" == LanguagePackage.CurrentLanguageType && this._voteAliaseCn == scanTypeParam.Value)
                                        || ("en-US" == LanguagePackage.CurrentLanguageType && this._voteAliaseCn == scanTypeParam.Value))
                                    {
                                        // Vote rows are checked against analog channel aliases.
                                        this.ValidationScanListRowFormAnalogChannel(businessData, items);
                                    }
                                }

                            }
                        }
                    }
                }

                // 缺失扫描列表数据
                if (!item.TableData.Any(r => this.ValidationRow(r)))
                {
                    // Reached when no row's alias equals the current channel, which includes a
                    // table with no rows. The table's earlier items are dropped, so MissingData is
                    // its only item.
                    item.ValidationItems.Clear();
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.MissingData;
                    // Two localized texts are joined with no separator.
                    validationItem.ErrorDescription = LanguagePackage.FindKey("MissingData") + LanguagePackage.FindKey("CurrentChanel");
                    item.ValidationItems.Add(validationItem);
                }
            }
        }

        /// <summary>
        /// 验证当前行
        /// </summary>
        /// <param name="targetRow"></param>
        private bool ValidationRow(ParamGroupInformation targetRow)
        {
            // A row without an alias parameter never counts as a current-channel row.
            var scanListAliaseParam = targetRow.ParamsData.FirstOrDefault(p => p.Id == this._scanListAliaseParamId);
            if (scanListAliaseParam == null)
            {
                return false;
            }
            // Compares with _currentChanel, which ValidationDataSource sets before its loop.
            return this._currentChanel == scanListAliaseParam.Value;
        }

        /// <summary>
        /// 数字优选扫描列表验证
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="rowInfo"></param>
        private void ValidationScanListRowFormDigitalChannel(FileBusinessData businessData, ParamGroupInformation rowInfo)
        {
            var scanListAliaseParam = rowInfo.ParamsData.FirstOrDefault(p => p.Id == this._scanListAliaseParamId);
            if (scanListAliaseParam == null)
            {
                return;
            }

            // Read from TablesData, not from Table2DsData where the scan list is.
            var digitalChannelTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == this._digitalChannelBlockId);

            // 数字通道列表无内容
            if (digitalChannelTable == null)
            {
                // With no digital channel table at all, every digital-scan row gets an Error,
                // whatever its alias.
                var validationItem = new ValidationItem();
                validationItem.Result = DataValidationResultType.Error;
                rowInfo.ValidationItems.Add(validationItem);
            }
            else
            {

                // Takes each channel row's alias Value; Contains below enumerates this sequence
                // when it runs.
                var channelAliases = digitalChannelTable.TableData
                    .Select(p => p.ParamsData.FirstOrDefault(q => q.Id == this._digitalChannelAliasParamId))
                    .Select(p => p.Value);

                // 缺少扫描列表
                if (!channelAliases.Contains(scanListAliaseParam.Value))
                {
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.Error;
                    rowInfo.ValidationItems.Add(validationItem);
                }
            }

        }

        /// <summary>
        /// 投票扫描列表验证
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="rowInfo"></param>
        private void ValidationScanListRowFormAnalogChannel(FileBusinessData businessData, ParamGroupInformation rowInfo)
        {
            var scanListAliaseParam = rowInfo.ParamsData.FirstOrDefault(p => p.Id == this._scanListAliaseParamId);
            if (scanListAliaseParam == null)
            {
                return;
            }

            // The analog table is also looked up in TablesData, by block id 4.
            var analogChannelTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == this._analogChannelBlockId);

            // 模拟通道列表无内容
            if (analogChannelTable == null)
            {
                // No analog channel table means every vote row gets an Error.
                var validationItem = new ValidationItem();
                validationItem.Result = DataValidationResultType.Error;
                rowInfo.ValidationItems.Add(validationItem);
            }
            else
            {

                // Takes each analog channel row's alias Value (parameter id 77).
                var channelAliases = analogChannelTable.TableData
                    .Select(p => p.ParamsData.FirstOrDefault(q => q.Id == this._analogChannelAliasParamId))
                    .Select(p => p.Value);

                // 缺少扫描列表
                if (!channelAliases.Contains(scanListAliaseParam.Value))
                {
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.Error;
                    rowInfo.ValidationItems.Add(validationItem);
                }
            }

        }
    }
}
