/*
 * Enables the without-E2EE-indicator and Roip parameters only while the dynamic group encrypt type
 * and every row's encrypt type in its block are "0". Otherwise it disables both and sets them, and
 * the Roip non-binding parameter, to "0". A value change that sets the non-binding parameter to
 * "1" instead resets the dynamic group type and every row's encrypt type to "0", then returns
 * before the enable check.
 */
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 加密类型功能
    /// </summary>
    public class EncryptTypeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.EncryptKeyList;
        }

        public override int GetLinkType()
        {
            return 2059;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //实际有效依据加密类型EncryptType是否为“按组显示”来决定；
            //若加密类型为“按组显示”，则“不带E2E指示”、“RoIP绑定”按参数有效性可下发的原则分析，不可下发则不显示
            //若加密类型为不是“按组显示”，则“加密组选用数”、“RoIP非绑定”按参数有效性可下发的原则分析，不可下发则不显示

            if (initiativeParamBases == null || initiativeParamBases.Any() == false
                || passivityParamBases == null || passivityParamBases.Any() == false
                || relation == null || template == null)
            {
                return null;
            }

            // The encrypt type entry (initiative Index 0) also gives the BlockId of the table
            // whose rows each hold that parameter. The non-binding parameter is initiative Index
            // 2, while passive Index 0 and 1 are the E2EE indicator and Roip.
            var encryptType = relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index);
            var encryptTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == encryptType.ParamId);
            var blockEncryptType = BlockDataFactory.Instance.FindBlockData(encryptType.BlockId, template, false);
            var DynamicGroupEncryptType = relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index);
            var DynamicGroupEncryptTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == DynamicGroupEncryptType.ParamId);

            var WithoutE2EEIndicator = relation.PassivityParamCollection.FirstOrDefault(e => 0 == e.Index);
            var WithoutE2EEIndicatorPB = passivityParamBases.FirstOrDefault(x => x.Id == WithoutE2EEIndicator.ParamId);
            var Roip = relation.PassivityParamCollection.FirstOrDefault(e => 1 == e.Index);
            var RoipPB = passivityParamBases.FirstOrDefault(x => x.Id == Roip.ParamId);
            var RoipNb = relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index);
            var RoipNbPB = initiativeParamBases.FirstOrDefault(x => x.Id == RoipNb.ParamId);

            if (args is ValueChangedArgs)
            {
                var vArgs = args as ValueChangedArgs;
                //如果有绑定PROIP，则加密组类型不能选择"按组显示"
                if (vArgs.CurrentParamBase.Id == RoipNb.ParamId && vArgs.CurrentParamBase.Value == "1")
                {
                    DynamicGroupEncryptTypePB.SetRamValue("0");
                    //加密方式=“按组显示”时不带E2E指示和绑定PROIP无效，所以重置加密类型
                    foreach (var row in blockEncryptType.Table.RowParams)
                    {
                        var rowEncryptTypePB = row.GetParamByParamId(encryptTypePB.Id);
                        rowEncryptTypePB.SetRamValue("0");
                    }
                    // Returning here skips the enable check for this event, so Enable states stay
                    // as they were.
                    return passivityParamBases;
                }
            }

            //动态分组加密类型及各行加密类型都不能是按组显示
            bool cond = true;
            // cond stays true only if the dynamic type is "0" and no row has a non-"0" encrypt
            // type. For example, a dynamic type of "0" with rows "0" and "2" makes Any true and
            // disables the parameters.
            if (DynamicGroupEncryptTypePB.Value != "0")
            {
                cond = false;
            }
            else if (blockEncryptType.Table.RowParams.Count > 0)
            {
                //全都不能是"按组显示"
                if (blockEncryptType.Table.RowParams.Any(r => ((r.GetParamByParamId(encryptTypePB.Id).Value) != "0")))
                {
                    cond = false;
                }
            }

            if (cond)
            {
                WithoutE2EEIndicatorPB.Enable = true;
                RoipPB.Enable = true;
            }
            else
            {
                WithoutE2EEIndicatorPB.Enable = false;
                // Disabling assigns Value directly and also sets the initiative non-binding
                // parameter to "0".
                WithoutE2EEIndicatorPB.Value = "0";
                RoipPB.Enable = false;
                RoipPB.Value = "0";
                RoipNbPB.Value = "0";
            }
            return passivityParamBases;
        }
    }
}
