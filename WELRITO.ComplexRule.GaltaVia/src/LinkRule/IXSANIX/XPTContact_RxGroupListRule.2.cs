/*
 * Keeps the receive-group lists in step when a contact row changes, by comparing the row before
 * and after the change from RowChangedArgs. It acts only when the row's index-1 initiative
 * parameter held "1" or "8" before the change. It then looks in every table of the index-1 passive
 * block's 2D table for rows whose passive parameter equals the old row's index-2 value. If the
 * index-1 value is now something else, those rows are removed. If it is still "1" or "8", they are
 * set to the current row's index-2 value. Every path returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// XPT规则：【联系人】接收组列表：XPTContact.RxGroupList
    /// </summary>
    public class XPTContact_RxGroupListRule : ComlpexRuleBase
    {
        public override int GetLinkType() => 2057;

        public override LinkProductType GetProdcutType() => LinkProductType.XPT遥控终端;

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,BaseSourceArgs args,TemplateBase template=null)
        {
            if (args == null || initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Only row-level change events carry both a source row and a current row; any other
            // args type is ignored.
            var rowArgs = args as RowChangedArgs;
            if (rowArgs == null)
            {
                return null;
            }

            // Index 2 and index 1 of the initiative config are read as ParamIds here, so both
            // entries must exist in the relation.
            var pb_InitiativeConfig_ContactType = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId; //【联系人】类型
            var pb_InitiativeConfig_ContactId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;//【联系人】ID号
            var pb_PassivityConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);//被动配置1：XPT配置：【接收组】列表1~ 接收组列表16

            var xptContactIDPb = rowArgs.CurrentRow.GetParamByParamId(pb_InitiativeConfig_ContactId);//【联系人】
            // SourceRow holds the values before the change and CurrentRow the values after; the
            // comparison below depends on that pairing.
            var sourcePb_ContactID = rowArgs.SourceRow.GetParamByParamId(pb_InitiativeConfig_ContactId);
            var CurrentSourcePb_Id = rowArgs.CurrentRow.GetParamByParamId(pb_InitiativeConfig_ContactType);
            var OldsourcePb_Id = rowArgs.SourceRow.GetParamByParamId(pb_InitiativeConfig_ContactType);//【联系人】类型


            int blockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);//groupList的Block
         

            if (sourcePb_ContactID == null || xptContactIDPb == null || OldsourcePb_Id == null)
            {
                return null;
            }


            // Rows whose earlier index-1 value was neither "1" nor "8" never had entries in the
            // group lists, so nothing is done for them.
            if (sourcePb_ContactID.Value.Equals("1") || sourcePb_ContactID.Value.Equals("8"))//原先值为1或8
            {
                if (!(xptContactIDPb.Value.Equals("1")) && !(xptContactIDPb.Value.Equals("8")))//修改后不是1和8
                {

                    foreach (var AimTable in (blockData).Table2D.TableParams)
                    {
                        // The loop walks a copy of the rows, so removing from AimTable.RowParams
                        // does not disturb it.
                        var rows = AimTable.RowParams.ToList();
                        rows.ForEach(x =>
                        {
                            var AimPb_Id = x.GetParamByParamId(pb_PassivityConfig.ParamId);
                            if (AimPb_Id != null && AimPb_Id.Value.Equals(OldsourcePb_Id.Value))
                            {
                                // Removes every matching row in this table, not only the first
                                // one.
                                AimTable.RowParams.Remove(x);
                            }
                        });
                    }
                }

                else if(xptContactIDPb.Value.Equals("1") || xptContactIDPb.Value.Equals("8"))//修改后是1或8
                {
                    // Rows from all tables are flattened into one list, so the retargeting reaches
                    // every receive-group list at once.
                    var rows = blockData.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
                    var DstRows = rows.Where(x => x.GetParamByParamId(pb_PassivityConfig.ParamId).Value.Equals(OldsourcePb_Id.Value)).ToList();
                    DstRows.ForEach(x => 
                    {
                     var AimPb = x.GetParamByParamId( pb_PassivityConfig.ParamId);
                        if (AimPb != null)
                        {
                            // Each matching entry is moved from the old index-2 value to the new
                            // one, which keeps the group lists pointing at the edited contact.
                            AimPb.SetRamValue(CurrentSourcePb_Id.Value, false);
                        }
                    });
                    return null;
                    
                }
            }
            return null;
        }
    }
}
