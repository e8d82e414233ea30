/*
 * Marks a changed alias as an error when it equals an alias in the other of two blocks. The first
 * initiative setting names one block and its alias column, and the second names the other. A row
 * change in the first block is checked against every row of the second block; any other change is
 * checked against every row of the first. Only RowValueChangedArgs starts the check, and the
 * passive parameters are returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    internal class ADAliasNotSameRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9001;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AD;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            InitiativeParam chAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam dChAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (chAliasConfig == null || dChAliasConfig == null)
            {
                return null;
            }

            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;

            // Passing the opposite setting means an alias is compared with the other block's rows,
            // never with rows of its own block.
            if (rowArgs.GetBlockId() == chAliasConfig.BlockId)
            {
                UptateData(rowArgs, dChAliasConfig, template);
            }
            else
            {
                UptateData(rowArgs, chAliasConfig, template);
            }

            return passivityParamBases;
        }

        private void UptateData(RowValueChangedArgs Args, InitiativeParam ChAliasConfig, TemplateBase template = null)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(ChAliasConfig.BlockId, template, false);

            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null || blockData.Table.RowParams.Count() == 0)
            {
                return;
            }

            foreach (RowItemParam rowItemParam in blockData.Table.RowParams)
            {
                ParamBase aliasParam = rowItemParam.GetParamByParamId(ChAliasConfig.ParamId);
                // A single match is enough to set ErrorType to Error on the changed parameter;
                // when nothing matches, its validation result is left as it was.
                if (Args.CurrentParamBase.Value == aliasParam.Value)
                {
                    Args.CurrentParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Error;
                }
            }
        }
    }
}
