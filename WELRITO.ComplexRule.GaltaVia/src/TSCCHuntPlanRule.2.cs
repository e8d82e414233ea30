/*
 * Switches a trunk-link hunt plan (link type 3007) between two passive tables and their related
 * parameters, based on the first initiative value. When that value is "0", the block rule locks
 * the second passive block's table and opens the first for editing, adding and deleting, and the
 * parameter rule enables every passive parameter. Any other value reverses the tables and disables
 * the parameters. Both methods change the passed objects in place and return the passive
 * collection, or return null when any input is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public class TSCCHuntPlanRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkLink;
        }

        public override int GetLinkType()
        {
            return 3007;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            var initiativeParamBase = initiativeParamBases.FirstOrDefault();
            // Blocks are addressed by position in the collection's enumeration order. Index 0 and
            // index 1 are the two tables this rule swaps, so the collection is expected to hold at
            // least these two.
            var passivityBlockData = passivityBlockDatas.ToList();
            if (initiativeParamBase.Value == "0")
            {
                // With the switch at "0", block 1 becomes read-only. Every row's cells are locked,
                // and adding, batch adding, custom adding and deleting are turned off.
                BlockData passivityBlockData1 = passivityBlockData[1];
                if (passivityBlockData1 != null && passivityBlockData1.Table != null && passivityBlockData1.Table.RowParams != null)
                {
                    passivityBlockData1.Table.RowParams.ToList().ForEach(x => x.CanEdit = false);
                    passivityBlockData1.Table.CanAdd = false;
                    passivityBlockData1.Table.CanBatchAdd = false;
                    passivityBlockData1.Table.CanCustomAdd = false;
                    passivityBlockData1.Table.CanDelete = false;
                }
                BlockData passivityBlockData2 = passivityBlockData[0];
                if (passivityBlockData2 != null && passivityBlockData2.Table != null && passivityBlockData2.Table.RowParams != null)
                {
                    passivityBlockData2.Table.RowParams.ToList().ForEach(x => x.CanEdit = true);
                    passivityBlockData2.Table.CanAdd = true;
                    passivityBlockData2.Table.CanBatchAdd = true;
                    // Custom adding stays off in both states. Only editing, adding, batch adding
                    // and deleting follow the switch.
                    passivityBlockData2.Table.CanCustomAdd = false;
                    passivityBlockData2.Table.CanDelete = true;
                }
            }
            else
            {
                // Any value other than "0", not just "1", takes this branch and mirrors the
                // settings above: block 1 opens and block 0 is locked.
                BlockData passivityBlockData1 = passivityBlockData[1];
                if (passivityBlockData1 != null && passivityBlockData1.Table != null && passivityBlockData1.Table.RowParams != null)
                {
                    passivityBlockData1.Table.RowParams.ToList().ForEach(x => x.CanEdit = true);
                    passivityBlockData1.Table.CanAdd = true;
                    passivityBlockData1.Table.CanBatchAdd = true;
                    passivityBlockData1.Table.CanCustomAdd = false;
                    passivityBlockData1.Table.CanDelete = true;
                }
                BlockData passivityBlockData2 = passivityBlockData[0];
                if (passivityBlockData2 != null && passivityBlockData2.Table != null && passivityBlockData2.Table.RowParams != null)
                {
                    passivityBlockData2.Table.RowParams.ToList().ForEach(x => x.CanEdit = false);
                    passivityBlockData2.Table.CanAdd = false;
                    passivityBlockData2.Table.CanBatchAdd = false;
                    passivityBlockData2.Table.CanCustomAdd = false;
                    passivityBlockData2.Table.CanDelete = false;
                }
            }
            return passivityBlockDatas;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Unlike the block rule, this check lets a null args through, so the rule also runs
            // when there is no change event. Only a non-null args of another type stops it here.
            if (!(args is CommonBase.BaseDefine.ValueChangedArgs) && args != null)
            {
                return null;
            }
           
            var initiativeParamBase = initiativeParamBases.FirstOrDefault();
            var passivityParamBase = passivityParamBases.ToList();
            // All passive parameters follow the switch together: every one is enabled for "0" and
            // every one is disabled for any other value.
            if (initiativeParamBase.Value == "0")
            {
                passivityParamBase.ForEach(p => p.Enable = true);
            }
            else
            {
                passivityParamBase.ForEach(p => p.Enable = false);
            }

            return passivityParamBases;
        }
    }
}
