/*
 * Enables or disables the NDD subset parameter according to the system type and whether a template
 * block holds any rows. The system type comes from the initiative parameter at index 0, the two
 * template blocks from the configs at indexes 1 and 2, and the target from the passivity config at
 * index 0. The same toggle runs on the initial pass (args null) and on the listed form and table
 * events, differing only in the return value.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPTNDDSubsetRule : ComlpexRuleBase
    {
        /// <summary>
        /// System-type values compared against SystemType.Value; any other value leaves the subset
        /// parameter enabled.
        /// </summary>
        const string CPSX = "0";
        const string MPT1343 = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.MPT34.LinkType.MPT_NDDSubset;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null ||  relation == null || template == null)
                return null;

            // Non-null args from any other source return null before any block is looked up or any
            // Enable flag is touched.
            if (args != null && 
                args.Source != UpdateSource.FormSetEvetChanged &&
                args.Source != UpdateSource.FormSetTextChanged &&
                args.Source != UpdateSource.TableEditingComlete &&
                args.Source != UpdateSource.TableNewRowAdded &&
                args.Source != UpdateSource.TableRowDeleted)
            {
                return null;
            }


            InitiativeParam SystemTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            InitiativeParam CPSXTemplateConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam MPT1343TemplateConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            PassivityParam NDDSubaConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            BlockData CPSXTemplateBlock = BlockDataFactory.Instance.FindBlockData(CPSXTemplateConfig.BlockId, template);
            BlockData MPT1343TemplateBlock = BlockDataFactory.Instance.FindBlockData(MPT1343TemplateConfig.BlockId, template);
            List<RowItemParam> CPSXRow = CPSXTemplateBlock.Table.RowParams.ToList();
            List<RowItemParam> MPT1343Row = MPT1343TemplateBlock.Table.RowParams.ToList();

            ParamBase SystemType = initiativeParamBases.FirstOrDefault(u => u.Id == SystemTypeConfig.ParamId);

            ParamBase NDDSubPb = passivityParamBases.FirstOrDefault(u => u.Id == NDDSubaConfig.ParamId);

            // With null args the Enable flag is still set, but null is returned instead of the
            // parameter collection.
            if (args == null)
            {
                // Type "1" with an empty index-1 block, or type "0" with an empty index-2 block,
                // disables it. For example, type "0" with two rows in the index-2 block enables
                // it.
                if ((SystemType.Value.Equals(MPT1343) && CPSXRow.Count==0) ||
                    (SystemType.Value.Equals(CPSX) && MPT1343Row.Count == 0))
                {
                    NDDSubPb.Enable = false;
                }
                else
                {
                    NDDSubPb.Enable = true;
                }
                return null;
            }

            if ((SystemType.Value.Equals(MPT1343) && CPSXRow.Count == 0) ||
                    (SystemType.Value.Equals(CPSX) && MPT1343Row.Count == 0))
            {
                NDDSubPb.Enable = false;
            }
            else
            {
                NDDSubPb.Enable = true;
            }

            return passivityParamBases;
        }
    }
}
