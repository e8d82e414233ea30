/*
 * Keeps each row of a group-call table in step with two group tables and an attachment switch, and
 * returns the passivity block collection it was given. A call row whose id is listed in the
 * background table has its attachment locked at "0" and its call type narrowed to two keys. A call
 * row listed in the acknowledge table only has its attachment locked at "0".
 * AppliedPassivityBlockRule picks a path from the args source: a full pass when args is null, one
 * switch update, per-row updates on adds, or a recompute on deletes. All helpers re-read their
 * columns from the relation by Index, so the relation must define initiative indexes 0 to 3 and
 * passivity indexes 0 and 1.
 */
using DotNet.Language;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.DBService;
using WELRITO.Special.NumberSpecialBusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXGroupCallPbRule
{
    /// <summary>
    /// 关联：群组呼叫属性和接收组
    /// </summary>
    public class GroupCall_SafeguardRXAndCallTypeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 关联类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return (int)IXSANIXLinkDefine.GroupCall_SafeguardRXAndCallTypeRule;
        }

        /// <summary>
        /// 属于系统
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary  >
        /// 应用关联规则到参数实体
        /// </summary>
        /// <param name="initiativeParamBases">主动方协议参数实体集合</param>
        /// <param name="passivityBlockDatas">主动方协议参数实体所在的数表(被带入规则计算的数表)集合</param>
        /// <param name="relation"></param>
        /// <param name="args">规则的应用来源则数据</param>
        /// <param name="template">当前模板</param>
        /// <returns>应用规则之后的被动方协议参数实体</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty input ends the rule with null before any configuration is read.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }

            #region 获得数据
            //获取到群组呼叫属性关联的主动方附加属性
            var GroupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //获取到群组呼叫属性关联的主动方属性
            var backgroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            //获取到群组呼叫属性关联的主动方属性
            var ACKGroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //获取到群组呼叫属性关联的被动方属性
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            //获取到群组呼叫属性关联的被动方属性
            var passivityONfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
          
            // Initiative Index 0 is the attachment switch, 1 and 2 are the id columns of the
            // background and acknowledge tables, and 3 is the call id column. Passivity Index 0 is
            // each row's attachment and 1 its call type. passivityBlock is the table holding the
            // call id column, and every row change below targets its rows. None of these lookups
            // is null-checked, so a missing index fails on first use.
            var GroupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            //获取到被动方属性所在数表
            var passivityBlock = BlockDataFactory.Instance.FindBlockData(GroupCallIdConfig.BlockId, template);
            #endregion

            #region 赋初值
            // With no args the rule makes a full pass over every call row. A row is checked
            // against the background table first, so a row listed in both tables gets only the
            // background treatment. This path returns null rather than the passivity collection.
            if (args == null)
            {
                foreach (var item in passivityBlock.Table.RowParams)
                {
                    var GroupCallPb = item.GetParamByParamId(GroupCallIdConfig.ParamId);
                    if (IsInBgGroup(GroupCallPb, relation, template))
                    {
                      SetRow_BgGroupProperty(item,relation,template);
                
                    }
                    else if (IsInACKGroup(GroupCallPb, relation, template))
                    {
                        SetRow_ACKGroupProperty(item, relation, template);
                    }

                }


                // This runs after the row loop, so the switch has the last word. A non-"0" switch
                // locks and zeroes every row's attachment and restores the three-key call type
                // range, which undoes the background narrowing set just above. The initiative
                // collection must contain the switch param.
                AttachmentPb_SetSafeguardRxPb(initiativeParamBases.FirstOrDefault(x => x.Id == GroupAttachmentConfig.ParamId),relation,args,template);
                return null;
            }
            #endregion

            #region 修改数据时
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.Value_Changed)
            {
                // Only a change to the attachment switch matters here. Other value changes fall
                // through and return the passivity collection unchanged. The cast expects
                // Value_Changed sources to carry ValueChangedArgs.
                var ValueChangedArg = args as CommonBase.BaseDefine.ValueChangedArgs;
               
                if (ValueChangedArg.CurrentParamBase.Id.Equals(GroupAttachmentConfig.ParamId))
                {
                    AttachmentPb_SetSafeguardRxPb(ValueChangedArg.CurrentParamBase,relation,args,template);
                }
            }
            //群组数表-添加行
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.Add_Row)
            {
                var AddRowArg = args as CommonBase.BaseDefine.AddRowArgs;
                if (AddRowArg.CurrentRow == null)
                {
                    return null;
                }
                // The block of the added row decides which restriction applies. Rows added to any
                // other table change nothing.
                if (AddRowArg.GetBlockId() == backgroupConfig.BlockId)
                {
                    // Takes the first call row whose id value equals the new group row's id by
                    // exact match. For example, adding "12" to the background table finds the call
                    // row with id "12" and restricts it. If no call row matches, nothing changes.
                    var GroupRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(AddRowArg.CurrentRow.GetParamByParamId(backgroupConfig.ParamId).Value));
                   if (GroupRow != null)
                   SetRow_BgGroupProperty(GroupRow,relation,template);
                }
               else if (AddRowArg.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    var GroupRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(AddRowArg.CurrentRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));
                    if (GroupRow != null)
                    SetRow_ACKGroupProperty(GroupRow,relation,template);
                }
            }
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.BatchAdd_Row)
            {
                var AddRowArg = args as CommonBase.BaseDefine.BatchAddRowArgs;
                // A zero count or a null row list ends the rule with null.
                if (AddRowArg.AddCount < 1 || AddRowArg.AddRows == null)
                {
                    return null;

                }
                if (AddRowArg.GetBlockId() == backgroupConfig.BlockId)
                {
                    // Each added row is matched on its own. Repeated ids in a batch only reapply
                    // the same settings.
                    foreach (var BgAddRow in AddRowArg.AddRows)
                    {
                        var GroupRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(BgAddRow.GetParamByParamId(backgroupConfig.ParamId).Value));
                        if (GroupRow != null)
                        SetRow_BgGroupProperty(GroupRow, relation, template);
                    }
                    
                }
                else if (AddRowArg.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    foreach (var ACkAddRow in AddRowArg.AddRows)
                    {
                        var GroupRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(ACkAddRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));
                        if (GroupRow != null)
                        SetRow_ACKGroupProperty(GroupRow, relation, template);
                    }
                    
                }
            }
            //群组数表-删除行 
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.Delete_Row)
            {
                var deleteRowArg = args as CommonBase.BaseDefine.DeleteRowArgs;
                // Removing a group from either table returns its call row to the general state,
                // unless the same id is still listed in a group table or the attachment setting
                // keeps the option disabled.
                if (deleteRowArg.GetBlockId() == backgroupConfig.BlockId)
                {
                    var BgRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(deleteRowArg.DeletedRow.GetParamByParamId(backgroupConfig.ParamId).Value));
                    // The single deleted row is wrapped in a list so the membership checks ignore
                    // it while it still sits in the table.
                    SetRow_AfterGroupDelete(BgRow, new List<RowItemParam> { deleteRowArg.DeletedRow }, relation, template);
                }
                else if (deleteRowArg.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    var ACKRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(deleteRowArg.DeletedRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));
                    SetRow_AfterGroupDelete(ACKRow, new List<RowItemParam> { deleteRowArg.DeletedRow }, relation, template);
                }
            }
            else if (args.Source == CommonBase.BaseDefine.UpdateSource.BatchDelete_Row)
            {
                var deleteRowArg = args as CommonBase.BaseDefine.BatchDeleteRowArgs;
                if (deleteRowArg.GetBlockId() == backgroupConfig.BlockId)
                {
                    foreach (var BgDeleteRow in deleteRowArg.DeletedRows)
                    {
                        var BgRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(BgDeleteRow.GetParamByParamId(backgroupConfig.ParamId).Value));
                        // The whole batch is passed, not just the current row. So a call row
                        // listed only by rows in this batch is freed even though those rows are
                        // still present. A call row matched by several deleted rows is recomputed
                        // each time with the same result.
                        SetRow_AfterGroupDelete(BgRow, deleteRowArg.DeletedRows, relation, template);
                    }
                    
                }
                else if (deleteRowArg.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    foreach (var ACkDeleteRow in deleteRowArg.DeletedRows)
                    {
                        var ACkRow = passivityBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(ACkDeleteRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));
                        SetRow_AfterGroupDelete(ACkRow, deleteRowArg.DeletedRows, relation, template);
                    }

                    
                }
            }

            #endregion

            return passivityBlockDatas;
        }

        /// <summary>
        /// Returns true if any background row, other than those in deletedRows, has an id value
        /// equal to the call row's id. Exclusion relies on the collection's Contains.
        /// </summary>
        private bool IsInBgGroup(ParamBase GroupCallPb, ComplexLink relation, TemplateBase template, ICollection<RowItemParam> deletedRows = null)
        {
            var backgroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var backGroupBatch = BlockDataFactory.Instance.FindBlockData(backgroupConfig.BlockId, template);
            // Membership is an exact string-value match between the call row's id and any row of
            // the background table. Rows being deleted, still in the table while the rules run,
            // do not count.
            if (backGroupBatch.Table.RowParams.ToList().Exists(x => (deletedRows == null || !deletedRows.Contains(x)) && x.GetParamByParamId(backgroupConfig.ParamId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            return false;
           
        }
        /// <summary>
        /// Same test as IsInBgGroup but against the acknowledge table (Index 2), with the same
        /// deleted-row exclusion.
        /// </summary>
        private bool IsInACKGroup(ParamBase GroupCallPb, ComplexLink relation, TemplateBase template, ICollection<RowItemParam> deletedRows = null)
        {
            var ACKGroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var ACKGroupBatch = BlockDataFactory.Instance.FindBlockData(ACKGroupConfig.BlockId, template);
            if (ACKGroupBatch.Table.RowParams.ToList().Exists(x => (deletedRows == null || !deletedRows.Contains(x)) && x.GetParamByParamId(ACKGroupConfig.ParamId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Restores a call row to the general state. Its attachment becomes editable and its call
        /// type is offered all three keys "0", "1" and "2". Neither value is changed here.
        /// </summary>
        private void SetRow_ParticipationGroupProperty(RowItemParam GroupRow,ComplexLink relation, TemplateBase template)
        {
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).Enable = true;
            var RXGroupStr = LanguagePackage.FindKey("RXGroup");
            var RXOnlyStr = LanguagePackage.FindKey("RXOnly");
            var TXRXStr = LanguagePackage.FindKey("TXRXGroup");
            var passivityONfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var passivityObn = GroupRow.GetParamByParamId(passivityONfig.ParamId);
            var GroupDic = new Dictionary<string, string>() { { "1", RXGroupStr },{ "2", RXOnlyStr },{"0",TXRXStr }};
            passivityObn.SetRange(GroupDic, true);
        }
        /// <summary>
        /// Recomputes one call row after group rows are removed. A null row, meaning no call row
        /// matched, is ignored.
        /// </summary>
        private void SetRow_AfterGroupDelete(RowItemParam GroupRow, ICollection<RowItemParam> deletedRows, ComplexLink relation, TemplateBase template)
        {
            if (GroupRow == null)
            {
                return;
            }
            // Resetting first and then reapplying makes the result depend only on what is still
            // listed. Background membership is tested before acknowledge.
            SetRow_ParticipationGroupProperty(GroupRow, relation, template);
            var GroupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var GroupCallPb = GroupRow.GetParamByParamId(GroupCallIdConfig.ParamId);
            if (IsInBgGroup(GroupCallPb, relation, template, deletedRows))
            {
                SetRow_BgGroupProperty(GroupRow, relation, template);
            }
            else if (IsInACKGroup(GroupCallPb, relation, template, deletedRows))
            {
                SetRow_ACKGroupProperty(GroupRow, relation, template);
            }
            // The header attachment param in DataTemplate mirrors the switch. When the header is
            // disabled, the freed row stays disabled too, though its value is left as it is.
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var PassivityAttachmentPb = BlockDataFactory.Instance.FindBlockData(passivityAttachConfig.BlockId, template).Table.DataTemplate.GetParamByParamId(passivityAttachConfig.ParamId);
            if (!PassivityAttachmentPb.Enable)
            {
                GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).Enable = false;
            }
        }
        /// <summary>
        /// An acknowledge-group row has its attachment locked and forced to "0". Its call type and
        /// call type range are left untouched.
        /// </summary>
        private void SetRow_ACKGroupProperty(RowItemParam GroupRow, ComplexLink relation, TemplateBase template)
        {
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).Enable = false;
            GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).SetRamValue("0");

        }
        /// <summary>
        /// A background-group row has its attachment locked at "0" and its call type limited to
        /// keys "1" and "2".
        /// </summary>
        private void SetRow_BgGroupProperty(RowItemParam GroupRow, ComplexLink relation, TemplateBase template)
        {
            var RXGroupStr = LanguagePackage.FindKey("RXGroup");
            var RXOnlyStr = LanguagePackage.FindKey("RXOnly");
            var TXRXStr = LanguagePackage.FindKey("TXRXGroup");
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var passivityONfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).Enable = false;
            GroupRow.GetParamByParamId(passivityAttachConfig.ParamId).SetRamValue("0");
            var passivityObn = GroupRow.GetParamByParamId(passivityONfig.ParamId);
            var GroupDic = new Dictionary<string, string>() { { "1", RXGroupStr }, { "2", RXOnlyStr } };
            // A current "0" is moved to "1" before the range is narrowed, so the value stays
            // inside the new range. For example, "0" becomes "1", while "2" stays "2".
            if (passivityObn.Value.Equals("0"))
            {
                passivityObn.SetRamValue("1");
            }
            passivityObn.SetRange(GroupDic, true);
        }
        /// <summary>
        /// Applies the switch value to the header and to every call row in the passivity attachment
        /// table. Group membership is read here through IsInGroup against the background and
        /// acknowledge blocks fetched just above.
        /// </summary>
        private void AttachmentPb_SetSafeguardRxPb(ParamBase GroupAttachmentPb, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            //获取到群组呼叫属性关联的被动方附加属性
            var passivityAttachConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // Index 3 is the call id column, used to read each row's group id. It is not the
            // background table column.
            var backgroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var passivityONfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var passivityAttachBatch = BlockDataFactory.Instance.FindBlockData(passivityAttachConfig.BlockId, template);
            var RXGroupStr = LanguagePackage.FindKey("RXGroup");
            var RXOnlyStr = LanguagePackage.FindKey("RXOnly");
            var TXRXStr = LanguagePackage.FindKey("TXRXGroup");
            var GroupDic = new Dictionary<string, string>() { { "1", RXGroupStr }, { "2", RXOnlyStr },{"0",TXRXStr} };
           
            var BgBatch =BlockDataFactory.Instance.FindBlockData( relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId, template);
            var ACKBatch = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template);


            // A switch value of "0" enables the header and unlocks rows except those still listed
            // in a group table. Any other value locks everything at "0".
            if (GroupAttachmentPb.Value.Equals("0"))
            {
                //被动方表头控制属性赋值
                var PassivityAttachmentPb = passivityAttachBatch.Table.DataTemplate.GetParamByParamId(passivityAttachConfig.ParamId);
                PassivityAttachmentPb.Enable = true;
                //被动方的控制行赋值
                foreach (var item in passivityAttachBatch.Table.RowParams)
                {
                    var PassivityAttachPb = item.GetParamByParamId(passivityAttachConfig.ParamId);
                    var GroupCallPb = item.GetParamByParamId(backgroupConfig.ParamId);
                    PassivityAttachPb.Enable = true;
                    // Once args is non-null, rows for groups still listed in the background or
                    // acknowledge table stay disabled and all other rows are enabled.
                    if (args != null)
                    {
                        PassivityAttachPb.Enable = !(IsInGroup(GroupCallPb, relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId, BgBatch) || IsInGroup(GroupCallPb, relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId, ACKBatch));
                    }
                    else
                    {
                        // With no args the same membership test decides the enabled state, so both
                        // branches give the same result. Neither branch changes attachment values
                        // or the call type range.
                        bool IsRxGroup = IsInGroup(GroupCallPb, relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId, BgBatch) || IsInGroup(GroupCallPb, relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId, ACKBatch);
                        if (!IsRxGroup)
                        {
                            PassivityAttachPb.Enable = true;

                            
                        }
                        else
                        {
                            PassivityAttachPb.Enable = false;
                        }
                    }
                   
                }
            }
            else
            {
                //被动方表头控制属性赋值
                var PassivityAttachmentPb = passivityAttachBatch.Table.DataTemplate.GetParamByParamId(passivityAttachConfig.ParamId);
                // The header is locked and zeroed. SetRow_AfterGroupDelete reads this header state
                // to keep freed rows disabled.
                PassivityAttachmentPb.Enable = false;
                PassivityAttachmentPb.SetRamValue("0");
                //修改行属性
                foreach (var item in passivityAttachBatch.Table.RowParams)
                {
                    var PassivityAttachPb = item.GetParamByParamId(passivityAttachConfig.ParamId);
                    var GroupCallPb = item.GetParamByParamId(backgroupConfig.ParamId);
                    var passivityObn = item.GetParamByParamId(passivityONfig.ParamId);
                    PassivityAttachPb.Enable = false;
                    PassivityAttachPb.SetRamValue("0");
                    // The full three-key range is restored on every row, including background rows
                    // narrowed earlier. Only the attachment value is reset.
                    passivityObn.SetRange(GroupDic, true);
                }
            }
        }
       
        /// <summary>
        /// 判断当前群组i是否存于群组j
        /// </summary>
        /// <param name="GroupCallPb"></param>
        /// <param name="group">批次</param>
        /// <returns></returns>
        private bool IsInGroup(ParamBase GroupCallPb, int paramId, BlockData group)
        {
            // A missing block, table or row list counts as not listed.
            if (group == null || group.Table == null || group.Table.RowParams == null)
            {
                return false;
            }
            // Unlike IsInBgGroup and IsInACKGroup, this takes the block and column directly and
            // excludes no rows. The match is an exact value comparison.
            if (group.Table.RowParams.ToList().Exists(x => x.GetParamByParamId(paramId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            return false;
        }
    }
}
