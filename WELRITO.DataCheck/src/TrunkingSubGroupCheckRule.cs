/*
 * Maps every row of every table in an imported two-dimensional table onto the block's Table2D row
 * template for rule 2004. Each row's dial-id and phone-number params get dial types derived from
 * that row's own dial-type cell. Like the other table rules, it only proceeds after a valid rule
 * type was recorded on the result. The dial rule type is the imported one when RuleTypeIsChanged
 * is set, otherwise the one parsed from the template's control-mode param. Each source table
 * becomes a TableInfo passed through SetAttachParams, and all of them are gathered into one
 * Table2DInfo.
 */
namespace WELRITO.DataCheck
{
    using System;
    using System.Linq;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;
    using System.Collections.Generic;

    public class TrunkingSubGroupCheckRule : CheckRuleBase
    {
        #region FIELDS

        /// <summary>
        /// 检验规则,重写基类的抽象属性
        /// </summary>
        public override int Rule
        {
            get { return 2004; }
        }


        #endregion FIELDS


        /// <summary>
        /// 应用数据校验规则
        /// </summary>
        /// <param name="template">模版对象</param>
        /// <param name="table2D">主体数据</param>
        /// <param name="rule">校验规则</param>
        /// <param name="result">校验结果</param>
        protected override void ApplyCheckRule(TemplateBase template, Table2DInformation table2D,
            DataCheckRule rule, CheckResult result)
        {
            // IsSuccess is set to true before any guard, so every early return below still leaves
            // the result marked successful.
            result.IsSuccess = true;
            if (template == null || table2D == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            if (!result.IsValidRuleType)
            {
                return;
            }

            // block id
            int blockId = rule.BlockId;

            //反射用到的BlockData
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            //获取控制模式或适用场景Id
            int ruleTypeId =
                rule.AppendParamCollection.FirstOrDefault(p => p.Index == 6).ParamId;

            //控制模式或适用场景
            ParamBase controlMode =
                template.FindParamBase(new[] { ruleTypeId }).FirstOrDefault();

            // The control-mode param is the template param at AppendParamCollection index 6.
            // Without it, or without a Table2D with TableParams on the block, nothing is added.
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null || controlMode == null)
            {
                return;
            }

            //号叫方式
            int dialIdType = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            //拨号方式
            int dialType = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            //群呼人数
            int phoneNum = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            //拨号规则
            DialRuleType importType = TrunkingDialExtend.AnalyzingDialRuleType(controlMode.Value);

            RowItemParam rowItem = blockData.Table2D.DataTemplate;
            if (rowItem == null)
            {
                return;
            }

            List<ParamBase> attachParams = blockData.Table2D.AttachDataTemplate;

            Table2DInfo table2DInfo = new Table2DInfo(blockData.ID, table2D.Name);
            foreach (TableInformation tableInformation in table2D.TablesData)
            {
                if (tableInformation == null)
                    continue;

                //添加附属参数
                TableInfo tableInfo = new TableInfo(blockData.ID, tableInformation.Name);

                SetAttachParams(attachParams, tableInformation, tableInfo, true);

                // A source table with no TableData is dropped from the Table2DInfo, although
                // SetAttachParams has already run for its TableInfo.
                if (tableInformation.TableData != null)
                {
                    foreach (System.Data.DataRow tableRows in tableInformation.TableData.Rows)
                    {
                        if (tableRows == null)
                            continue;

                        RowItemParam subGroupRow = null;

                        if (result.RuleTypeIsChanged)
                        {
                            subGroupRow = DataRowToRowItem(tableRows, blockData, rowItem, dialIdType, dialType,
                                phoneNum, result.ImportRuleType, template);
                        }
                        else
                        {
                            subGroupRow = DataRowToRowItem(tableRows, blockData, rowItem, dialIdType, dialType,
                                phoneNum, importType, template);
                        }

                        // Rows whose dial-type param is missing from the row template come back
                        // null and are skipped.
                        if (subGroupRow != null)
                        {
                            tableInfo.Rows.Add(subGroupRow);
                        }
                    }

                    table2DInfo.Tables.Add(tableInfo);
                }
            }

            // Added even if every table was dropped.
            result.Table2DResult.Add(table2DInfo);
        }

        /// <summary>
        /// Works in two passes because the dial-type cell must be known first. Pass one writes only
        /// that column, and its Value is parsed into idType. SetPbDialIdType then fixes the dial id
        /// types of the id and phone-number params. Pass two writes every matched column, the type
        /// column included again. Example: a dial-type cell that parses to GroupAll makes the id
        /// param Private and the phone-number param GroupAll before their cells are written.
        /// </summary>
        private RowItemParam DataRowToRowItem(System.Data.DataRow row, BlockData block, RowItemParam templateRow,
            int id, int type, int phoneNum, DialRuleType ruleType, TemplateBase template)
        {
            RowItemParam result = new RowItemParam(block.ID, templateRow);

            ParamBase typePb = result.GetParamByParamId(type);
            if (typePb == null)
            {
                return null;
            }
            ParamBase idPb = result.GetParamByParamId(id);
            ParamBase phoneNumPb = result.GetParamByParamId(phoneNum);

            idPb.DialRuleType = ruleType;
            phoneNumPb.DialRuleType = ruleType;

            for (int j = 0; j < row.Table.Columns.Count; j++)
            {
                // Column names must parse as integer param ids; columns matching no param are
                // ignored in both passes.
                int paramKey = int.Parse(row.Table.Columns[j].ToString());

                ParamBase target = result.GetParamByParamId(paramKey);

                if (target != null && target.Id == type)
                {
                    target.SetUIValueWithoutLink(row[j].ToString().Trim());
                }
            }
            var idType = TrunkingDialExtend.AnalyzingDialIdType(typePb.Value);

            //设置Pb的号叫类型
            SetPbDialIdType(idPb, phoneNumPb, idType);

            for (int j = 0; j < row.Table.Columns.Count; j++)
            {
                int paramKey = int.Parse(row.Table.Columns[j].ToString());

                ParamBase target = result.GetParamByParamId(paramKey);
                if (target != null)
                {
                    // For NormalAll, the id cell goes through SetNormalAllData, which swaps in the
                    // call list as the range before writing the value. Other cells are written
                    // directly, trimmed.
                    if ((idType == DialIdType.NormalAll) && (target.Id == id))
                    {
                        SetNormalAllData(target, ruleType, template, row[j].ToString().Trim());
                    }
                    else
                    {
                        target.SetUIValueWithoutLink(row[j].ToString().Trim());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Private, OneBlockAll and Group keep their own type on the id param, while All, GroupAll,
        /// NormalAll and any other value make it Private. The phone-number param gets All only for
        /// All and GroupAll otherwise.
        /// </summary>
        private void SetPbDialIdType(ParamBase idPb, ParamBase phoneNumPb, DialIdType dialIdType)
        {
            switch (dialIdType)
            {
                case DialIdType.All:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.All;
                    break;
                case DialIdType.GroupAll:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.Private:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.OneBlockAll:
                    idPb.DialIdType = DialIdType.OneBlockAll;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.Group:
                    idPb.DialIdType = DialIdType.Group;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.NormalAll:
                    idPb.DialIdType = DialIdType.Private;
                    // NormalAll also forces the id param's dial rule type to ACK, yet
                    // SetNormalAllData still looks up its range with the ruleType passed to
                    // DataRowToRowItem.
                    idPb.DialRuleType = DialRuleType.DialRuleTypeACK;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
                default:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.GroupAll;
                    break;
            }
        }

        /// <summary>
        /// Loads the call list for the rule type's integer value as the id param's range, then
        /// writes the cell value.
        /// </summary>
        private void SetNormalAllData(ParamBase idPb, DialRuleType ruleType, TemplateBase template, string uiValue)
        {
            var idDic = TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template);
            idPb.SetRange(idDic, true);
            idPb.SetUIValueWithoutLink(uiValue);
        }
    }
}
