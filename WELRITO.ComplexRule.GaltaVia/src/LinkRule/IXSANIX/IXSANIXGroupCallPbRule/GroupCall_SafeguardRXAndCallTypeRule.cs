/*
 * Keeps the group-call table's safeguard flag and call-type choices consistent with three other
 * tables: an attachment setting, a background group table and an acknowledge group table, each
 * matched to group-call rows by equal ID values. AppliedPassivityBlockRule is the entry point;
 * with no args it resyncs every group-call row, otherwise it reacts to one value change, row add
 * or row delete and touches only the matching group-call rows. Parameter roles come from the
 * relation by index: initiative 0 attachment, 1 background ID, 2 acknowledge ID, 3 group-call ID;
 * passivity 0 safeguard, 1 call type. Background membership locks the safeguard at "0" and drops
 * call type "0", acknowledge membership only locks the safeguard, and an attachment in use locks
 * every row's safeguard, with that state kept on the table's data template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

using WELRITO.DataManager;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXGroupCallPbRule
{
    /// <summary>
    /// 组呼是否保护与呼叫类型关系，GroupCall、BgGroup、ACKGroup、GroupCallId 拉通ENS的GroupCall是否保护与呼叫类型
    /// </summary>
    public class GroupCall_SafeguardRXAndCallTypeRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase Members
        public override int GetLinkType()
        {
            return 2063;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Returns null when inputs are missing or empty, on a full sync, or when an add or
        /// batch-add event carries no rows; every other path returns passivityBlockDatas as passed
        /// in, because the changes are written directly to rows of the group-call table fetched
        /// from the block factory.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            CommonBase.BaseDefine.BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Only the argument collections are checked; the index lookups below assume the
            // relation defines all six parameters, since their results are dereferenced without a
            // null check.
            if ((null == initiativeParamBases) || (null == passivityBlockDatas)
                || (null == relation) || (!initiativeParamBases.Any())
                || (!passivityBlockDatas.Any()))
            {
                return null;
            }
            //主动块中的 AttachmentPb、GroupCall、BackGroup、ACKGroup 参数
            InitiativeParam GroupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam backgroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ACKGroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            //被动块中的 SafeguardPb、CallType 参数
            // ReSharper disable once PossibleNullReferenceException
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // ReSharper disable once PossibleNullReferenceException
            PassivityParam CallType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            //全部出现在主动块中的参数
            InitiativeParam GroupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);

            //被动块内的参数
            // ReSharper disable once PossibleNullReferenceException
            BlockData SafeguardRxPb_Block = BlockDataFactory.Instance.FindBlockData(GroupCallIdConfig.BlockId, template);

            #region 网管客户端操作，同步组呼表BG表ACK表的情况
            // With no event arguments every group-call row is re-evaluated against the current
            // background and acknowledge tables.
            if (args == null)
            {
                foreach (RowItemParam GroupCallPb_Row in SafeguardRxPb_Block.Table.RowParams)
                {
                    ParamBase GroupCallPb = GroupCallPb_Row.GetParamByParamId(GroupCallIdConfig.ParamId);

                    // Background is tested first, so an ID present in both tables gets background
                    // treatment, including the narrowed call-type range.
                    if (IsInBgGroup(GroupCallPb, relation, template))
                    {
                        SetRow_BgGroupProperty(GroupCallPb_Row, relation, template);
                    }
                    else if (IsInACKGroup(GroupCallPb, relation, template))
                    {
                        SetRow_ACKGroupProperty(GroupCallPb_Row, relation, template);
                    }
                }

                // The attachment step must run after the row pass: it decides the final Enable of
                // every safeguard cell and, when the attachment is in use, also resets values and
                // call-type ranges. The attachment parameter is picked from initiativeParamBases
                // by the configured ParamId.
                AttachmentPb_SetSafeguardRxPb(initiativeParamBases.FirstOrDefault(x => x.Id == GroupAttachmentConfig.ParamId), relation, args, template);
                return null;
            }

            #endregion

            #region 界面操作
            // Only an edit of the attachment parameter itself triggers work; any other value
            // change falls through and returns passivityBlockDatas untouched.
            if (args.Source == UpdateSource.ValueChanged)
            {
                var valueChangedArgs = args as ValueChangedArgs;

                if (valueChangedArgs.CurrentParamBase.Id.Equals(GroupAttachmentConfig.ParamId))
                {
                    AttachmentPb_SetSafeguardRxPb(valueChangedArgs.CurrentParamBase, relation, args, template);
                }
            }
            else if (args.Source == UpdateSource.AddRow)
            {
                AddRowArgs AddRowArg = args as AddRowArgs;

                // A row-add event without a row ends the rule with null.
                if (AddRowArg.CurrentRow == null)
                {
                    return null;
                }
                else if (args.GetBlockId() == backgroupConfig.BlockId)
                {
                    RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                        x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                            AddRowArg.CurrentRow.GetParamByParamId(backgroupConfig.ParamId).Value));

                    if (GroupCallPb_Row != null)
                        SetRow_BgGroupProperty(GroupCallPb_Row, relation, template);
                }
                else if (args.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                        x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                            AddRowArg.CurrentRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));

                    if (GroupCallPb_Row != null)
                        SetRow_ACKGroupProperty(GroupCallPb_Row, relation, template);
                }
            }
            else if (args.Source == UpdateSource.BatchAddRow)
            {
                BatchAddRowArgs AddRowArgs = args as BatchAddRowArgs;
                // An empty batch returns null before any lookup; otherwise each added row is
                // matched on its own, so a group-call row may be set more than once when several
                // added rows share its ID, which gives the same result each time.
                if (AddRowArgs.AddCount < 1 || AddRowArgs.AddRows == null)
                {
                    return null;
                }
                else if (args.GetBlockId() == backgroupConfig.BlockId)
                {
                    foreach (RowItemParam BgAddRow in AddRowArgs.AddRows)
                    {
                        RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                            x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                                BgAddRow.GetParamByParamId(backgroupConfig.ParamId).Value));

                        if (GroupCallPb_Row != null)
                            SetRow_BgGroupProperty(GroupCallPb_Row, relation, template);
                    }
                }
                else if (args.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    foreach (RowItemParam ACkAddRow in AddRowArgs.AddRows)
                    {
                        RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                            x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                            ACkAddRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));

                        if (GroupCallPb_Row != null)
                            SetRow_ACKGroupProperty(GroupCallPb_Row, relation, template);
                    }
                }
            }
            else if (args.Source == UpdateSource.DeleteRow)
            {
                DeleteRowArgs DeleteRowArg = args as DeleteRowArgs;

                // A missing match is not checked here as in the add paths; SetRow_AfterGroupDelete
                // returns early for a null row.
                if (args.GetBlockId() == backgroupConfig.BlockId)
                {
                    RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                        x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                            DeleteRowArg.DeletedRow.GetParamByParamId(backgroupConfig.ParamId).Value));

                    // Removing an ID from the background or acknowledge table restores the
                    // group-call row, unless the ID is still listed in a group table or the
                    // attachment setting keeps the safeguard locked.
                    SetRow_AfterGroupDelete(GroupCallPb_Row, new List<RowItemParam> { DeleteRowArg.DeletedRow }, relation, template);
                }
                else if (args.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                        x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                            DeleteRowArg.DeletedRow.GetParamByParamId(ACKGroupConfig.ParamId).Value));

                    SetRow_AfterGroupDelete(GroupCallPb_Row, new List<RowItemParam> { DeleteRowArg.DeletedRow }, relation, template);
                }
            }
            else if (args.Source == UpdateSource.BatchDeleteRow)
            {
                BatchDeleteRowArgs BatchDeleteRowArg = args as BatchDeleteRowArgs;

                if (args.GetBlockId() == backgroupConfig.BlockId)
                {
                    // The whole batch is passed as deletedRows, not just the current row. Example:
                    // background rows A and B both hold ID 5 and are deleted together; with both
                    // excluded, ID 5 is no longer found and its group-call row is restored instead
                    // of being kept locked by the other deleted row.
                    foreach (RowItemParam BgDeleteRow in BatchDeleteRowArg.DeletedRows)
                    {
                        RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                            x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                                BgDeleteRow.GetParamByParamId(backgroupConfig.ParamId).Value));

                        SetRow_AfterGroupDelete(GroupCallPb_Row, BatchDeleteRowArg.DeletedRows, relation, template);
                    }
                }
                else if (args.GetBlockId() == ACKGroupConfig.BlockId)
                {
                    foreach (RowItemParam ACkDeleteRowArg in BatchDeleteRowArg.DeletedRows)
                    {
                        RowItemParam GroupCallPb_Row = SafeguardRxPb_Block.Table.RowParams.FirstOrDefault(
                            x => x.GetParamByParamId(GroupCallIdConfig.ParamId).Value.Equals(
                                ACkDeleteRowArg.GetParamByParamId(ACKGroupConfig.ParamId).Value));

                        SetRow_AfterGroupDelete(GroupCallPb_Row, BatchDeleteRowArg.DeletedRows, relation, template);
                    }
                }
            }
            #endregion

            // Reached by every interactive path that did not return early.
            return passivityBlockDatas;    
        }
        #endregion

        #region Private Method

        /// <summary>
        /// 构造函数
        /// </summary>
        public GroupCall_SafeguardRXAndCallTypeRule()
            : base()
        {
        }

        /// <summary>
        /// Finds the background table through the relation and template on each call, so both the
        /// event handler and SetRow_AfterGroupDelete share one lookup; with deletedRows null every
        /// background row counts.
        /// </summary>
        private bool IsInBgGroup(ParamBase GroupCallPb, ComplexLink relation, TemplateBase template = null, ICollection<RowItemParam> deletedRows = null)
        {
            InitiativeParam backgroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            BlockData backgroup = BlockDataFactory.Instance.FindBlockData(backgroupConfig.BlockId, template);
            List<RowItemParam> bgRows = backgroup.Table.RowParams.ToList();

            // Any background row whose ID value equals the group-call ID counts, compared with
            // Equals on the values. Rows being deleted, still in the table while the rules run,
            // do not count.
            if (bgRows.Exists(x => (deletedRows == null || !deletedRows.Contains(x)) && x.GetParamByParamId(backgroupConfig.ParamId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsInBgGroup against the acknowledge table (initiative index 2), with the
        /// same exclusion of deletedRows.
        /// </summary>
        private bool IsInACKGroup(ParamBase GroupCallPb, ComplexLink relation, TemplateBase template = null, ICollection<RowItemParam> deletedRows = null)
        {
            InitiativeParam ACKGroupConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData ACKgroup = BlockDataFactory.Instance.FindBlockData(ACKGroupConfig.BlockId, template);
            List<RowItemParam> ACKRows = ACKgroup.Table.RowParams.ToList();

            if (ACKRows.Exists(x => (deletedRows == null || !deletedRows.Contains(x)) && x.GetParamByParamId(ACKGroupConfig.ParamId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a row to the plain group-call state: safeguard editable and call type offered
        /// all three codes, "0" for TXRXGroup, "1" for RXGroup and "2" for RXOnly. Values are left
        /// as they are, so a safeguard locked at "0" stays "0" until edited.
        /// </summary>
        private void SetRow_ParticipationGroupProperty(RowItemParam GroupRow, ComplexLink relation, TemplateBase template = null)
        {
            //被动块内的参数
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            GroupRow.GetParamByParamId(SafeguardPb.ParamId).Enable = true;

            //构造 呼叫类型 的枚举范围值
            string RXGroup = LanguagePackage.FindKey("RXGroup");
            string RXOnly = LanguagePackage.FindKey("RXOnly");
            string TXRXPGroup = LanguagePackage.FindKey("TXRXGroup");

            PassivityParam CallType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase GroupCallPb = GroupRow.GetParamByParamId(CallType.ParamId);
            // ReSharper disable once PossibleNullReferenceException
            var dicCallTypes = new Dictionary<string, string> 
            { 
                { "1", RXGroup }, 
                { "2", RXOnly }, 
                { "0", TXRXPGroup }
            };

            GroupCallPb.SetRange(dicCallTypes, true);
        }

        /// <summary>
        /// Recomputes a group-call row after background or acknowledge rows were removed, in three
        /// steps that must keep this order: reset to the plain state, reapply background or
        /// acknowledge locking if the ID is still listed outside deletedRows, then apply the
        /// attachment lock. Any other order would let the reset re-enable a safeguard that a
        /// remaining group or the attachment still locks.
        /// </summary>
        private void SetRow_AfterGroupDelete(RowItemParam GroupRow, ICollection<RowItemParam> deletedRows, ComplexLink relation, TemplateBase template = null)
        {
            if (GroupRow == null)
            {
                return;
            }
            SetRow_ParticipationGroupProperty(GroupRow, relation, template);
            InitiativeParam GroupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase GroupCallPb = GroupRow.GetParamByParamId(GroupCallIdConfig.ParamId);
            if (IsInBgGroup(GroupCallPb, relation, template, deletedRows))
            {
                SetRow_BgGroupProperty(GroupRow, relation, template);
            }
            else if (IsInACKGroup(GroupCallPb, relation, template, deletedRows))
            {
                SetRow_ACKGroupProperty(GroupRow, relation, template);
            }
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The data template's safeguard Enable serves as the stored attachment state:
            // AttachmentPb_SetSafeguardRxPb sets it false when the attachment is in use and true
            // when its value is "0". Only the row's Enable is cleared here, not its value.
            if (!BlockDataFactory.Instance.FindBlockData(SafeguardPb.BlockId, template).Table.DataTemplate.GetParamByParamId(SafeguardPb.ParamId).Enable)
            {
                GroupRow.GetParamByParamId(SafeguardPb.ParamId).Enable = false;
            }
        }

        /// <summary>
        /// Acknowledge membership locks the safeguard at "0" but, unlike background membership,
        /// leaves the call-type value and range alone.
        /// </summary>
        private void SetRow_ACKGroupProperty(RowItemParam GroupRow, ComplexLink relation, TemplateBase template = null)
        {
            //被动块内的参数
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            GroupRow.GetParamByParamId(SafeguardPb.ParamId).Enable = false;
            GroupRow.GetParamByParamId(SafeguardPb.ParamId).SetRamValue("0");//不保护
        }

        /// <summary>
        /// Background membership locks the safeguard at "0" and narrows call type to codes "1" and
        /// "2".
        /// </summary>
        private void SetRow_BgGroupProperty(RowItemParam GroupRow, ComplexLink relation, TemplateBase template = null)
        {
            //构造 呼叫类型 的枚举范围值
            string RXGroup = LanguagePackage.FindKey("RXGroup");
            string RXOnly = LanguagePackage.FindKey("RXOnly");
            string TXRXPGroup = LanguagePackage.FindKey("TXRXGroup");

            //被动块内的参数
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam CallType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            GroupRow.GetParamByParamId(SafeguardPb.ParamId).Enable = false;
            GroupRow.GetParamByParamId(SafeguardPb.ParamId).SetRamValue("0");//不保护

            ParamBase GroupCallPb = GroupRow.GetParamByParamId(CallType.ParamId);
            var dicCallTypes = new Dictionary<string, string>
            {
                { "1", RXGroup },
                { "2", RXOnly }
            };

            // The value is moved before the range shrinks: a row with call type "0" (TXRXGroup)
            // becomes "1" (RXGroup) before SetRange drops "0"; a row at "2" keeps "2".
            if (GroupCallPb.Value.Equals("0"))
            {
                GroupCallPb.SetRamValue("1");
            }

            GroupCallPb.SetRange(dicCallTypes, true);
        }

        //随着组呼附加操作改变是否保护的结果
        private void AttachmentPb_SetSafeguardRxPb(ParamBase GroupAttachmentPb , ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            PassivityParam SafeguardPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam GroupCallIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam CallType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // The group-call table is found here through the safeguard's block, while
            // AppliedPassivityBlockRule uses the ID's block; both must name the same table for the
            // two to agree.
            BlockData SafeguardRxPb_Block = BlockDataFactory.Instance.FindBlockData(SafeguardPb.BlockId, template);
            //构造 呼叫类型 的枚举范围值
            string RXGroup = LanguagePackage.FindKey("RXGroup");
            string RXOnly = LanguagePackage.FindKey("RXOnly");
            string TXRXPGroup = LanguagePackage.FindKey("TXRXGroup");

            var dicCallTypes = new Dictionary<string, string>
            { 
                { "1", RXGroup }, 
                { "2", RXOnly }, 
                { "0", TXRXPGroup }
            };

            // Background and acknowledge tables are loaded once before the loops and checked with
            // IsInGroup, which excludes no deleted rows and returns false when a table or its rows
            // are missing.
            InitiativeParam bgIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            BlockData bgGroupBlockData = BlockDataFactory.Instance.FindBlockData(bgIp.BlockId, template);

            InitiativeParam ackIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData ackGroupBlockData = BlockDataFactory.Instance.FindBlockData(ackIp.BlockId, template);

            if (GroupAttachmentPb.Value.Equals("0"))    // 不使用
            {
                SafeguardRxPb_Block.Table.DataTemplate.GetParamByParamId(SafeguardPb.ParamId).Enable = true;               

                foreach (RowItemParam GroupCallPb_Row in SafeguardRxPb_Block.Table.RowParams)
                {
                    ParamBase IsSafeguardRxPb = GroupCallPb_Row.GetParamByParamId(SafeguardPb.ParamId);          //组呼表中的SafeguardPb参数
                    ParamBase GroupCallPb = GroupCallPb_Row.GetParamByParamId(GroupCallIdConfig.ParamId);   //组呼表中的组呼ID参数

                    IsSafeguardRxPb.Enable = true;

                    // Rows whose ID is in the background or acknowledge table stay disabled, on an
                    // interactive attachment edit as during a full sync (args null).
                    if (args != null)
                    {
                        IsSafeguardRxPb.Enable = !(IsInGroup(GroupCallPb, bgIp.ParamId, bgGroupBlockData) || IsInGroup(GroupCallPb, ackIp.ParamId, ackGroupBlockData));
                    }
                    else if( !(IsInGroup(GroupCallPb, bgIp.ParamId, bgGroupBlockData) || IsInGroup(GroupCallPb, ackIp.ParamId, ackGroupBlockData)) )
                    {
                        IsSafeguardRxPb.Enable = true;
                    }
                    else
                    {
                        IsSafeguardRxPb.Enable = false;
                    } 
                }
            }
            else   // 使用
            {
                // The template is locked along with the rows; SetRow_AfterGroupDelete later reads
                // this flag to keep a restored row's safeguard disabled.
                ParamBase DataTemplateSafeguardPb = SafeguardRxPb_Block.Table.DataTemplate.GetParamByParamId(SafeguardPb.ParamId);
                DataTemplateSafeguardPb.Enable = false;
                DataTemplateSafeguardPb.SetRamValue("0");//不保护

                foreach (RowItemParam GroupCallPb_Row in SafeguardRxPb_Block.Table.RowParams)
                {
                    ParamBase IsSafeguardRxPb = GroupCallPb_Row.GetParamByParamId(SafeguardPb.ParamId);          //组呼表中的SafeguardPb参数
                    ParamBase GroupCallPb = GroupCallPb_Row.GetParamByParamId(GroupCallIdConfig.ParamId);   //组呼表中的组呼ID参数
                    ParamBase isCallType = GroupCallPb_Row.GetParamByParamId(CallType.ParamId); //组呼表中的CallType参数

                    IsSafeguardRxPb.Enable = false;
                    IsSafeguardRxPb.SetRamValue("0");//不保护
                    // Every row gets all three call-type codes back, background-table rows
                    // included; the current call-type value is not changed.
                    isCallType.SetRange(dicCallTypes, true);
                }
            }
        }

        //判断参数是否是某表中的指定参数
        private bool IsInGroup(ParamBase GroupCallPb, int paramId, BlockData group)
        {
            // A missing table, or a table without rows, counts as no membership instead of
            // throwing.
            if (null == group || null == group.Table || null == group.Table.RowParams)
            {
                return false;
            }

            List<RowItemParam> groupRows = group.Table.RowParams.ToList();

            if (groupRows.Exists(x => x.GetParamByParamId(paramId).Value.Equals(GroupCallPb.Value)))
            {
                return true;
            }
            
            return false;
        }
        #endregion
    }
}
