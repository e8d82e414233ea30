/*
 * The first initiative parameter of rule type 3007 decides which of two frame blocks the user may
 * edit and whether linked parameters are enabled. The block hook treats the passive blocks by
 * position: index 0 is the hunt plan list table and index 1 the auto patrol table. When the
 * controlling value is "0", the first is made editable and the second locked; any other value does
 * the reverse. The parameter hook follows the same switch: it enables every passive parameter on
 * "0" and disables all of them otherwise. Both hooks change items in place and return the passive
 * collection they received.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class TSCCHuntPlanRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3007;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            var initiativeParam = initiativeParamBases.FirstOrDefault();
            // The blocks are copied to a list so they can be indexed. At least two blocks are
            // expected, since passivitys[1] on a shorter list throws ArgumentOutOfRangeException.
            var passivitys = passivityBlockDatas.ToList();
            if (initiativeParam.Value == "0")
            {
                BlockData blockAutoPatrol = passivitys[1];
                if (blockAutoPatrol != null && blockAutoPatrol.Table != null && blockAutoPatrol.Table.RowParams != null)
                {
                    // Locking is applied to each row through CanEdit as well as to the table
                    // flags. This blocks both editing existing rows and adding or deleting rows.
                    blockAutoPatrol.Table.RowParams.ToList().ForEach(x => { x.CanEdit = false; });
                    blockAutoPatrol.Table.CanAdd = false;
                    blockAutoPatrol.Table.CanBatchAdd = false;
                    blockAutoPatrol.Table.CanCustomAdd = false;
                    blockAutoPatrol.Table.CanDelete = false;
                }

                BlockData blockHuntPlanList = passivitys[0];
                if (blockHuntPlanList != null && blockHuntPlanList.Table != null && blockHuntPlanList.Table.RowParams != null)
                {
                    blockHuntPlanList.Table.RowParams.ToList().ForEach(x => { x.CanEdit = true; });
                    blockHuntPlanList.Table.CanAdd = true;
                    blockHuntPlanList.Table.CanBatchAdd = true;
                    // CanCustomAdd stays false in both branches; only row editing, add, batch add
                    // and delete are toggled.
                    blockHuntPlanList.Table.CanCustomAdd = false;
                    blockHuntPlanList.Table.CanDelete = true;
                }
            }
            else
            {
                BlockData blockAutoPatrol = passivitys[1];
                if (blockAutoPatrol != null && blockAutoPatrol.Table != null && blockAutoPatrol.Table.RowParams != null)
                {
                    blockAutoPatrol.Table.RowParams.ToList().ForEach(x => { x.CanEdit = true; });
                    blockAutoPatrol.Table.CanAdd = true;
                    blockAutoPatrol.Table.CanBatchAdd = true;
                    blockAutoPatrol.Table.CanCustomAdd = false;
                    blockAutoPatrol.Table.CanDelete = true;
                }


                BlockData blockHuntPlanList = passivitys[0];
                if (blockHuntPlanList != null && blockHuntPlanList.Table != null && blockHuntPlanList.Table.RowParams != null)
                {
                    blockHuntPlanList.Table.RowParams.ToList().ForEach(x => { x.CanEdit = false; });
                    blockHuntPlanList.Table.CanAdd = false;
                    blockHuntPlanList.Table.CanBatchAdd = false;
                    blockHuntPlanList.Table.CanCustomAdd = false;
                    blockHuntPlanList.Table.CanDelete = false;
                }
            }
            return passivityBlockDatas;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Null args pass through, as do value changes, so the enable state is also set on an
            // initial call; any other event kind leaves the parameters untouched.
            if (!(args is ValueChangedArgs) && args != null)
            {
                return null;
            }
            var initiativeParam = initiativeParamBases.FirstOrDefault();
            var passivitys = passivityParamBases.ToList();
            // The value is compared as text, so only exactly "0" enables; any other string, such
            // as "1" or "00", disables every passive parameter.
            if (initiativeParam.Value == "0")
            {
                passivitys.ForEach(p => { p.Enable = true; });
            }
            else
            {
                passivitys.ForEach(p => { p.Enable = false; });
            }
            return passivityParamBases;
        }
    }

}
