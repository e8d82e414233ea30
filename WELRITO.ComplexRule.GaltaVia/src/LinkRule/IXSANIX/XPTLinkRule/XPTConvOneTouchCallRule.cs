/*
 * Locks the rows of a one-touch-call table when the configured call ID is above 65023. On load (no
 * args), and when that ID param itself changes, each row's four passive params (Index 0 to 3) are
 * reset to their defaults and disabled, and the fourth is also switched to a text UI type. An ID
 * of 65023 or lower leaves rows as they are. Past the input checks, the passive params passed in
 * are returned.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    public class XPTConvOneTouchCallRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2091;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            { return null; }

            // initiativePb is the passed-in param whose Id matches initiative Index 0; the table
            // is the block of the passive Index 0 param.
            var initiativePb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);    //conv.one touch call ID
            var passivityTableData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template); //conv.one touch call列表

            if (args == null)
            {
                // On load the value goes through int.Parse, so it must be an integer string; for
                // example, 65024 locks every row and 65023 does nothing.
                var convOneTouchCallId = int.Parse(initiativePb.Value);
                if (convOneTouchCallId > 65023)
                {
                    // The same four-step reset also runs in the change branch below, so a change
                    // to one needs the same change to the other.
                    foreach (var xptRow in passivityTableData.Table.RowParams)
                    {
                        var xptLtrId = xptRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                        xptLtrId.Value = xptLtrId.DefaultValue;
                        xptLtrId.Enable = false;

                        var xptLtrAni = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                        xptLtrAni.Value = xptLtrAni.DefaultValue;
                        xptLtrAni.Enable = false;

                        var xptLtrLevel = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId));
                        xptLtrLevel.Value = xptLtrLevel.DefaultValue;
                        xptLtrLevel.Enable = false;

                        var xptLtrWDmrPid = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId));
                        xptLtrWDmrPid.Value = xptLtrWDmrPid.DefaultValue;
                        xptLtrWDmrPid.UiType = ParamUiType.Text;
                        xptLtrWDmrPid.Enable = false;
                    }
                }

            }
            else if (args is ValueChangedArgs)
            {
                // Any other args type, such as a row change, skips both branches.
                var valueChangeArgs = args as ValueChangedArgs;
                var paramId = valueChangeArgs.CurrentParamBase.Id;
                int ltrid;
                // TryParse leaves ltrid at 0 for a non-integer value, so such a value never locks
                // rows here.
                int.TryParse(initiativePb.Value, out ltrid);
                // Rows are reset only when the change came from the call ID param itself; changes
                // to other params leave rows alone even when the ID is above 65023.
                if (paramId == initiativePb.Id && ltrid > 65023)
                {
                    foreach (var xptRow in passivityTableData.Table.RowParams)
                    {
                        var xptLtrId = xptRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                        xptLtrId.Value = xptLtrId.DefaultValue;
                        xptLtrId.Enable = false;

                        var xptLtrAni = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                        xptLtrAni.Value = xptLtrAni.DefaultValue;
                        xptLtrAni.Enable = false;

                        var xptLtrLevel = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId));
                        xptLtrLevel.Value = xptLtrLevel.DefaultValue;
                        xptLtrLevel.Enable = false;

                        var xptLtrWDmrPid = xptRow.GetParamByParamId((relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId));
                        xptLtrWDmrPid.Value = xptLtrWDmrPid.DefaultValue;
                        xptLtrWDmrPid.UiType = ParamUiType.Text;
                        xptLtrWDmrPid.Enable = false;
                    }
                }
            }

            // Returned whether or not any row was reset.
            return passivityParamBases;
        }
    }
}
