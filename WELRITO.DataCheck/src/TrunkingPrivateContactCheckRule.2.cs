/*
 * Converts each row of an imported trunking private contact table into a RowItemParam for one
 * block, and gathers the rows into a single TableInfo on the check result. ApplyCheckRule reads
 * the contact, phone number, dial-type and trunking parameter ids from the rule. It takes the rule
 * type from result.ImportRuleType when result.RuleTypeIsChanged is set, and otherwise from the
 * template's trunking parameter. DataRowToRowItem writes the dial-type column first, gives the
 * contact and phone number parameters their dial types through SetPbDialIdType, and then writes
 * every column through SetPbUiValue. The duplicate and validity checks set
 * ParamBase.ValidationResult, and only private, phone and AisA ids pass the duplicate check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;
using System.Data;
using WELRITO.InterActionData;
using WELRITO.Data.DialService;
using WELRITO.Data.Language;
using WELRITO.Data.Helpers;


namespace WELRITO.DataCheck
{
    /// <summary>
    /// 集群专用私有电话本
    /// 1.需要在导入数据的行数中取出用户类型参数的值；
    /// 2.根据分析出来的拨号用户类型，对联系人和电话号码参数进行赋值操作；
    /// 3.其它参数的值也需要正常赋值.
    /// </summary>
    public class TrunkingPrivateContactCheckRule : CheckRuleBase
    {
        #region CheckRuleBase abstract members

        /// <summary>
        /// Identifier this check rule reports; the conventional contact rule reports 1002.
        /// </summary>
        public override int Rule
        {
            get
            {
                return 2002;
            }
        }

        /// <summary>
        /// Every early return leaves result.TableResult unchanged, and a full run appends exactly
        /// one TableInfo even if no row converts.
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, WELRITO.InterActionData.TableInformation table, DataCheckRule rule, CheckResult result)
        {
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            //如果规则校验失败，直接退出
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockId = rule.BlockId;

            // A null block is not checked here; it ends the method at the guard below, after all
            // parameter ids have been read.
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            //联系人参数
            int contactId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            //呼叫方式参数
            int dialTypeId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            //电话号码参数
            int phoneNumId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            //集群参数
            int trunkingParamId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The trunking parameter comes from the template, so its value gives one rule type for
            // all rows unless the import supplied its own.
            List<int> paramIds = new List<int> { trunkingParamId };
            ParamBase trunkingParam = template.FindParamBase(paramIds).FirstOrDefault();

            // A missing block, table, row parameter list or trunking parameter ends the run with
            // nothing added.
            if (block == null || block.Table == null || block.Table.RowParams == null || trunkingParam == null)
            {
                return;
            }

            RowItemParam row = block.Table.DataTemplate;
            // Parsed before the DataTemplate null check, and used only as the fallback when
            // result.RuleTypeIsChanged is false.
            DialRuleType ruleType = TrunkingDialExtend.AnalyzingDialRuleType(trunkingParam.Value);

            if (row == null)
            {
                return;
            }

            // Tagged with the rule's block id and named after the imported table.
            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (DataRow tableRow in table.TableData.Rows)
            {
                if (tableRow == null)
                {
                    continue;
                }

                RowItemParam rowItem = null;

                // 规则类型正确，直接进行转化
                if (result.RuleTypeIsChanged)
                {
                    // The imported rule type wins when the import changed it; otherwise the
                    // template's trunking value parsed above is used.
                    rowItem = DataRowToRowItem(tableRow, block, row, dialTypeId, result.ImportRuleType, contactId, phoneNumId);
                }
                else
                {
                    // 规则类型错误，使用规则配置的规则类型进行转化
                    rowItem = DataRowToRowItem(tableRow, block, row, dialTypeId, ruleType, contactId, phoneNumId);
                }

                // Rows whose new item lacks the dial-type parameter come back null and are
                // dropped.
                if (rowItem != null)
                {
                    tableInfo.Rows.Add(rowItem);
                }
            }

            result.TableResult.Add(tableInfo);
        }

        // 重新编写对应的联系人名称的列的检查
        /// <summary>
        /// 找到表格对应的参数名称的列的索引，并进行名字的判断
        /// </summary>
        /// <param name="table">表格数据</param>
        /// <param name="pb">参数</param>
        /// <returns>检查结果</returns>
        private int GetColoumIndex(DataTable table, ParamBase pb)
        {
            int index = -1;
            // Unlike the inherited overload keyed by parameter id, this one matches each trimmed
            // header against the Chinese alias when LanguageSetting.CurrentLanguage is Chinese and
            // the English alias otherwise, and returns the first match or -1. E.g. in English with
            // headers "Name" and " Phone ", the alias "Phone" gives 1.
            string paramName = LanguageSetting.CurrentLanguage == LanguageEnum.Chinese ? pb.AliasCn : pb.AliasEn;

            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ToString().Trim() == paramName)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// 对参数进行UI值的赋值，需要进行相关的拨号用户类型转化的操作
        /// </summary>
        /// <param name="pb">参数</param>
        /// <param name="uiValue">UI值</param>
        private void SetPbUiValue(ParamBase pb, string uiValue)
        {
            // DialBaseHelper picks a dial handler for the parameter's rule type; with none, the
            // raw UI value is written unchanged.
            DialBase dialBase = DialBaseHelper.GetDialBase(pb.DialRuleType);
            if (dialBase == null)
            {
                pb.SetUIValueWithoutLink(uiValue);
                return;
            }

            // CalcAirId turns the UI value into an air id from the dial id type, whether the
            // parameter id is a trunk parameter, and the customized phone dial flag. The result is
            // stored as the RAM value, so both dial types must be set before this call, as
            // DataRowToRowItem does.
            string airValue = string.Empty;
            dialBase.CalcAirId(uiValue, pb.DialIdType, ParamBaseHelper.ParamIsTrunkParam(pb.Id), ref airValue, pb.IsCustomizedPhoneDial);
            pb.SetRamValue(airValue, false);
        }

        /// <summary>
        /// 当获取的联系人的类型的ParamBase值增加了该参数之后进行判断操作
        /// </summary>
        /// <param name="row">行数据</param>
        /// <param name="pb">检查的参数</param>
        private bool IsCorrectData(DataRow row, ParamBase dialIdTypePb, ParamBase contactIdPb, List<string> existPrivteCallRows)
        {
            bool result = true;

            // Null inputs give false without touching any ValidationResult.
            if (row == null || dialIdTypePb == null || contactIdPb == null)
            {
                return false;
            }

            // Both columns are found through the alias overload above, so the headers here must be
            // parameter aliases in the current language.
            int contactIdPbIndex = GetColoumIndex(row.Table, contactIdPb);
            int dialTypeIdIndex = GetColoumIndex(row.Table, dialIdTypePb);

            if (contactIdPbIndex == -1 || dialTypeIdIndex == -1)
            {
                return false;
            }

            string value = row[contactIdPbIndex].ToString().Trim();
            // The dial id type is read from the parameter's Value, not from this row's cell.
            string dialIdTypeValue = dialIdTypePb.Value;

            DialIdType dialIdType = TrunkingDialExtend.AnalyzingDialIdType(dialIdTypeValue);
            switch (dialIdType)
            {
                // Private, phone and AisA ids share one list, so the same value under two of these
                // types counts as a repeat.
                case DialIdType.Private:
                case DialIdType.Phone:
                case DialIdType.AisA:
                    DealRowData(value, existPrivteCallRows, contactIdPb, row, contactIdPbIndex, ref result);
                    break;
                // Group, all-call and any other id types are marked out of range, so only the
                // three private-style types can pass.
                case DialIdType.Group:
                case DialIdType.AllCall:
                default:
                    result = false;
                    contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataOutOfRange };
                    break;
            }

            return result;
        }

        /// <summary>
        /// 处理行数据的合法性
        /// </summary>
        /// <param name="value">数据值</param>
        /// <param name="datas">记录数据</param>
        /// <param name="pb">参数</param>
        /// <param name="row">行数据</param>
        /// <param name="pbIndex">参数下标</param>
        /// <param name="result">检查结果</param>
        private void DealRowData(string value, List<string> datas, ParamBase pb, DataRow row, int pbIndex, ref bool result)
        {
            // A value already in datas marks the contact repeated; a new value is marked correct
            // and added, so a later row with it is caught.
            bool resultExist = IsExist(value, datas);
            if (resultExist)
            {
                result = false;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataExistRepeated };
            }
            else
            {
                // result is overwritten with true on a new value, whatever the caller passed in.
                result = true;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };

                if (datas == null)
                {
                    datas = new List<string>();
                }

                datas.Add(value);
            }
        }

        /// <summary>
        /// 判断数据列的合法性，同时
        /// 首先判断列对应的用户类型的名称是否正确，因为有三个集群参数对应于三个用户类型。
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="templateRow">模板行</param>
        /// <param name="typeParam">当前表参数</param>
        /// <returns></returns>
        private bool IsValidData(DataRow row, RowItemParam templateRow, ParamBase typeParam)
        {
            // A null type parameter gives false without marking anything.
            if (typeParam == null)
            {
                return false;
            }

            string importValue = string.Empty;

            // 判断是否是正确的类型
            bool result = IsValidType(row, typeParam, out importValue);
            // An invalid type value stops the method here, so the other columns keep their earlier
            // ValidationResult.
            if (!result)
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataTypeIncorrect };
                return false;
            }
            else
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };
            }

            // 判断列数据的正确性
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                // Here headers are parsed as parameter ids, while IsCorrectData matches them
                // against aliases; int.Parse throws FormatException on a non-numeric header.
                int id = int.Parse(row.Table.Columns[i].ToString());
                if (id != typeParam.Id)
                {
                    ParamBase pb = templateRow.GetParamByParamId(id);
                    // 判断参数的值
                    bool isCorrect = pb.CheckUiValue(row[i].ToString().Trim());
                    // A failed column clears result but the loop continues, so every column is
                    // marked in one pass.
                    if (!isCorrect)
                    {
                        result = false;
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataTypeIncorrect };
                    }
                    else
                    {
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pass one writes only the dial-type column, and the contact and phone number parameters
        /// then take their rule type and the id types derived from it. Pass two then writes every
        /// matching column through SetPbUiValue, so those values are converted under the new types.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, int dialTypeId, DialRuleType ruleType, int contactId, int phoneNumId)
        {
            //构造一个新值，用于记录导入之后的参数值
            RowItemParam newRowItem = new RowItemParam(block.ID, templateRow);
            // 正确的设置数据类型和联系人的类型以及电话号码
            // 1.首先获取行数据中对应的数据选项的值；
            // 2.然后设置对应的用户类型值；
            // 3.再设置其它参数的值，其中联系人和电话号码需要特殊处理.

            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int id = int.Parse(row.Table.Columns[i].ToString());
                ParamBase currParam = newRowItem.GetParamByParamId(id);

                if (currParam != null && currParam.Id == dialTypeId)
                {
                    currParam.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            // Looked up after pass one; without it the method returns null and ApplyCheckRule
            // drops the row.
            ParamBase dialTypeIdPb = newRowItem.GetParamByParamId(dialTypeId);
            if (dialTypeIdPb == null)
            {
                return null;
            }

            ParamBase contactIdPb = newRowItem.GetParamByParamId(contactId);
            ParamBase phoneNumPb = newRowItem.GetParamByParamId(phoneNumId);

            // E.g. a dial-type value that parses as AisA gives the contact Private and the phone
            // number AisA, as SetPbDialIdType maps it.
            DialIdType analyzeIdType = TrunkingDialExtend.AnalyzingDialIdType(dialTypeIdPb.Value);
            // Both parameters get the same rule type, so SetPbUiValue picks the same dial handler
            // for each.
            contactIdPb.DialRuleType = ruleType;
            phoneNumPb.DialRuleType = ruleType;

            SetPbDialIdType(contactIdPb, phoneNumPb, analyzeIdType);

            // Pass two also rewrites the dial-type column, this time through SetPbUiValue.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int id = int.Parse(row.Table.Columns[i].ToString());
                ParamBase currParam = newRowItem.GetParamByParamId(id);

                if (currParam != null)
                {
                    SetPbUiValue(currParam, row[i].ToString().Trim());
                }
            }

            return newRowItem;
        }

        /// <summary>
        /// 设置对应的拨号用户类型
        /// </summary>
        /// <param name="idPb"></param>
        /// <param name="phoneNumPb"></param>
        /// <param name="dialIdType"></param>
        private void SetPbDialIdType(ParamBase idPb, ParamBase phoneNumPb, DialIdType dialIdType)
        {
            // The contact becomes Private for AisA, Phone and Private, keeps Number and Group, and
            // becomes Undef for all call and any other value; the phone number is Phone in every
            // case except AisA, which it keeps.
            switch (dialIdType)
            {
                case DialIdType.AisA:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.AisA;
                    break;
                case DialIdType.Phone:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
                case DialIdType.Private:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
                case DialIdType.Number:
                    idPb.DialIdType = DialIdType.Number;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
                case DialIdType.Group:
                    idPb.DialIdType = DialIdType.Group;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
                case DialIdType.AllCall:
                    idPb.DialIdType = DialIdType.Undef;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
                default:
                    idPb.DialIdType = DialIdType.Undef;
                    phoneNumPb.DialIdType = DialIdType.Phone;
                    break;
            }
        }

        /// <summary>
        /// 判断对应的集群用户类型是否合法
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="typeParam">集群用户类型参数</param>
        /// <param name="importValue">导入的数值</param>
        /// <returns>检查结果</returns>
        private bool IsValidType(DataRow row, ParamBase typeParam, out string importValue)
        {
            bool result = true;

            if (typeParam == null)
            {
                importValue = string.Empty;
                return false;
            }

            // Uses the base class's overload keyed by parameter id, not the alias overload above,
            // so here the type column's header must be its id.
            int typeParamIndex = base.GetColoumIndex(row.Table, typeParam.Id);
            if (typeParamIndex == -1)
            {
                importValue = string.Empty;
                return false;
            }

            // The trimmed cell is returned through importValue whether or not CheckUiValue accepts
            // it.
            importValue = row[typeParamIndex].ToString().Trim();
            result = typeParam.CheckUiValue(importValue);

            return result;
        }
        #endregion
    }
}
