/*
 * Applies IXSANIX link rule 20121 to a passive block. It acts only when no event args are given
 * and the relation's Index 0 block exists with parameters. It then restricts the two initiative
 * password parameters at Index 0 and 1 to one to eight digits and shows them as DTMF text boxes.
 * It returns the whole passivity block collection on success and null otherwise.
 */
using System.Collections.Generic;
using WELRITO.Config;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Special;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.BasicSettingRule
{
    class WriteAndReadFrequencyPasswordRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20121;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // The rule runs only when args is null, so a call with any event args leaves both
            // password settings untouched.
            if (args != null)
            {
                return null;
            }

            var passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityBlock == null)
            {
                return null;
            }

            // The block data must match the Id of the relation's Index 0 block and have a Params
            // collection, even though only the initiative parameters are modified below.
            var updateParamBlockData = passivityBlockDatas.FirstOrDefault(x =>x.ID== passivityBlock.BlockId);
            if (updateParamBlockData == null || updateParamBlockData.Params==null)
            {
                return null;
            }

            // Both Index 0 and Index 1 relation entries must exist, because reading ParamId from a
            // missing entry throws.
            var writeEnablePassword = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m=>m.Index==0).ParamId);
            var writeFrequencyPassword = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId);
            // The pattern accepts one to eight decimal digits: "1234" passes, while "123456789"
            // and "12a4" fail.
            writeEnablePassword.EndInputRegexString= "^[0-9]{1,8}$";
            writeFrequencyPassword.EndInputRegexString = "^[0-9]{1,8}$";
            writeEnablePassword.SetUiType(ParamUiType.DtmfTextBox);
            writeFrequencyPassword.SetUiType(ParamUiType.DtmfTextBox);
            return passivityBlockDatas;
        }
    }
}
