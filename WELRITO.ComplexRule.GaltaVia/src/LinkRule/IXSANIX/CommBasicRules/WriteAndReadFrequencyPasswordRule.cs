/*
 * On first load only (null args), restricts two initiative password parameters, at Index 0 (write)
 * and Index 1 (read). The passive block entry at Index 0 must match a passed block by ID, and that
 * block must have Params. Both parameters are then given a digits-only input pattern and the
 * GeneralNumber UI type. The passive block itself is checked but not changed. Success returns the
 * passed blocks, and every early exit returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
namespace WELRITO.ComplexRule.LinkRule.IXSANIX.CommBasicRules
{
    class WriteAndReadFrequencyPasswordRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            //设置读取短频口令
            int LinkType = 20121;       
            return LinkType;
        }

        public override LinkProductType GetProdcutType()
        {
            //for IXSANIX.
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityBlockDatas == null) ||
                (relation == null) || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            //不是配置文件项的修改
            if (args != null)
            {
                return null;
            }

            PassivityBlock passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityBlock == null)
            {
                return null;
            }
            // If the block is missing or its Params is null, the two password parameters are left
            // unchanged.
            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault(x => x.ID == passivityBlock.BlockId);
            if ((passivityBlockData == null) || (passivityBlockData.Params == null))
            {
                return null;
            }
            ParamBase writeFrequencypasswordParam = initiativeParamBases.FirstOrDefault(x => x.Id == (relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId));
            ParamBase readFrequencypasswordParam = initiativeParamBases.FirstOrDefault(x => x.Id == (relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId));

            // The anchored pattern accepts one to eight digits. For example, "12345678" matches,
            // while "123456789", "12a" and the empty string do not.
            writeFrequencypasswordParam.EndInputRegexString = "^[0-9]{1,8}$";
            readFrequencypasswordParam.EndInputRegexString = "^[0-9]{1,8}$";

            // Both parameters get the same UI type after their pattern is set, so the read and
            // write passwords behave alike.
            writeFrequencypasswordParam.SetUiType(ParamUiType.GeneralNumber);
            readFrequencypasswordParam.SetUiType(ParamUiType.GeneralNumber);
            return passivityBlockDatas;
        }
    }
}
