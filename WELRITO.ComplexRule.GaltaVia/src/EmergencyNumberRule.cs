/*
 * Checks whether the initiating side's group id collides with ids already stored in a block table,
 * and replaces it if so. The rule returns null when any input is null or empty, when the passive
 * flag parameter is not "1", when the block table cannot be found, when no ids are read, or when
 * the initiating parameter is missing. On a collision it raises an error message. It then sets a
 * new value according to the passive method parameter: either the lowest unused number counting up
 * from 1048577, or a fixed string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class EmergencyNumberRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3010;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2FAL1000Product;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)

        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // 上报方为前转方时
            ParamBase grpFrdParam = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            if (grpFrdParam == null || grpFrdParam.Value != "1")
            {
                return null;
            }
            // 重新计算用中心组号值
            var block = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return null;
            }
            var gids = block.Table.RowParams.ToList().Select(x => x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).ParamId).Value);
            if (gids == null || gids.Count() <= 0)
            {
                return null;
            }
            ParamBase initParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            if (initParam == null)
            {
                return null;
            }
            // This is cleared before the collision test, so it changes even when the value itself
            // stays the same.
            initParam.HadDefaultValue = false;
            if (gids.Contains(initParam.Value))
            {//若存在相同中心组编号值则重新生成一个组号
                MessageEventArgs msgArgs = new MessageEventArgs(LanguagePackage.FindKey("GroupIdCannotEdit"), MessageTypeEnum.Error);
                this.OnMessageHandler(msgArgs);
                // The passive entry with Index 2 selects how a replacement value is produced.
                ParamBase method = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2).ParamId);
                if (method != null)
                {
                    if (method.Value == "0")
                    {
                        // This is a linear probe. For example, if gids holds "1048577" and
                        // "1048578", the loop stops at i = 1048579. Matching is by string, so a
                        // stored "01048577" would not block 1048577.
                        int i = 1048577;
                        bool flg = true;
                        while (flg)
                        {
                            if (gids.Contains(i.ToString()))
                            {
                                i++;
                            }
                            else
                            {
                                flg = false;
                            }
                        }
                        initParam.Value = i.ToString();
                    }
                    else if (method.Value == "1")
                    {
                        // Any method value other than "0" or "1" leaves the colliding value in
                        // place, although the error was already raised.
                        initParam.Value = "0000001";
                    }
                }
            }
            // The same collection is returned, with initParam changed in place.
            return initiativeParamBases;
        }
    }
}
