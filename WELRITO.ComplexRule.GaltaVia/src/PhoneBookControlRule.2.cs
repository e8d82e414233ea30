/*
 * Adapts a phone book number parameter to the number type chosen beside it. Relation index 1 names
 * the type parameter and index 0 the number parameter, and the table rows come from the block
 * named by index 0's BlockId. With no args the type rules are applied to the initiative params and
 * then to every row. On a row value change that alters the type, the number is first reset to a
 * default and the rules are reapplied to that row. ChangeParamBaseStatus maps each NumberType to a
 * text UI type and a validation regex, and sets a length for all but SNA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 电话簿编组联动规则
    /// </summary>
    public class PhoneBookControlRule : ComlpexRuleBase
    {
        /// <summary>
        /// Nine digits, so the value passes the FullRUN pattern ^[0-9]{9}$. The three-character
        /// default below also matches the pattern of every other NumberType.
        /// </summary>
        private const string _defaultValueOfFullRun = "000000100";
        private const string _defaultValueOfOther = "100";

        /// <summary>
        /// 获取链接规则产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.RoIP;
        }

        /// <summary>
        /// 获取链接类型
        /// </summary>
        /// <returns>链接类型</returns>
        public override int GetLinkType()
        {
            return 4009;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            var tableInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var blockPassivity = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);

            // A null args is the initial pass: shared params first, then each row, so every row's
            // number field starts with the rule for its own type.
            if (args == null)
            {
                ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation);
                if (blockPassivity.Table.RowParams == null)
                {
                    return null;
                }
                foreach (var rowItemParam in blockPassivity.Table.RowParams)
                {
                    ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation, rowItemParam);
                }
                return passivityParamBases;
            }

            // Only row cell edits are handled; any other update source returns null.
            if (UpdateSource.RowValueChanged != args.Source)
            {
                return null;
            }
            var rowValueChanged = args as RowValueChangedArgs;
            // The number is reset only when the edited cell is the type parameter. Editing the
            // number itself just reapplies the type rules.
            if (rowValueChanged.ParamId == tableInitiativeParam.ParamId)
            {
                var active1 = rowValueChanged.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var active2 = rowValueChanged.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                // 6 is the value of NumberType.FullRUN.
                if (6 == Convert.ToInt32(active2.Value))
                {
                    active1.SetRamValue(PhoneBookControlRule._defaultValueOfFullRun, false);
                }
                else
                {
                    active1.SetRamValue(PhoneBookControlRule._defaultValueOfOther, false);
                }
            }
            // ChangeParamBaseStatus ends with return true, so passivityParamBases is returned
            // unless the conversion throws.
            return ChangeParamBaseStatus(initiativeParamBases, passivityParamBases, relation, rowValueChanged.CurrentRow) ? passivityParamBases : null;
        }

        protected bool ChangeParamBaseStatus(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, RowItemParam currow = null)
        {
            ParamBase activepb1 = null;
            ParamBase activepb2 = null;
            //从参数链接关系表获取顺序为0的参数，也即主动方的表格参数
            if (currow == null)
            {
                activepb1 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
                activepb2 = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            }
            else
            {
                activepb1 = currow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                activepb2 = currow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            }
            // A type value outside 1 to 7 reaches default and leaves the number parameter's UI,
            // regex and length as they were.
            switch (Convert.ToInt32(activepb1.Value))
            {
                case (int)NumberType.PrivateNo:
                    activepb2.SetUiType(ParamUiType.Text);//传参前设置成文本框类型
                    // Accepts a whole number from 0 to 16777214 with at most eight characters,
                    // with leading zeros allowed, in line with Len 8.
                    activepb2.RegexString = @"^(1677721[0-4]|1677720[0-9]|16777[0-1][0-9][0-9]|1677[0-6][0-9][0-9][0-9]|167[0-6][0-9][0-9][0-9][0-9]|16[0-6][0-9][0-9][0-9][0-9][0-9]|1[0-5][0-9][0-9][0-9][0-9][0-9][0-9]|0[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]|[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9]?[0-9])$";
                    activepb2.Len = 8;
                    break;
                case (int)NumberType.PABX:
                case (int)NumberType.PSTN:
                    activepb2.SetUiType(ParamUiType.Text);
                    activepb2.RegexString = @"^[0-9*#+]{1,24}$";
                    activepb2.Len = 24;
                    break;
                case (int)NumberType.SNA:
                    activepb2.SetUiType(ParamUiType.Text);
                    // Accepts 0 to 255 with optional leading digits. Len is not set here, so the
                    // previous type's length stays.
                    activepb2.RegexString = @"^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]?[0-9])$";
                    break;
                case (int)NumberType.FullRUN:
                    activepb2.SetUiType(ParamUiType.Text);
                    activepb2.RegexString = @"^[0-9]{9}$";
                    activepb2.Len = 9;
                    break;
                // FSSN and ShortRUN share the rule of one to six digits.
                case (int)NumberType.FSSN:
                case (int)NumberType.ShortRUN:
                    activepb2.SetUiType(ParamUiType.Text);
                    activepb2.RegexString = @"^[0-9]{1,6}$";
                    activepb2.Len = 6;
                    break;
                default:
                    break;
            }
            return true;
        }

        #region Enum

        /// <summary>
        /// 号码类型枚举
        /// </summary>
        public enum NumberType
        {
            /// <summary>
            /// 单独号码
            /// </summary>
            PrivateNo = 1,

            /// <summary>
            /// PABX号码
            /// </summary>
            PABX = 2,

            /// <summary>
            /// PSTN电话号码
            /// </summary>
            PSTN = 3,

            /// <summary>
            /// SNA号码
            /// </summary>
            SNA = 4,

            /// <summary>
            /// FSSN
            /// </summary>
            FSSN = 5,

            /// <summary>
            /// FullRUN
            /// </summary>
            FullRUN = 6,

            /// <summary> 
            /// ShortRUN
            /// </summary>
            ShortRUN = 7
        }

        #endregion Enum
    }
}
