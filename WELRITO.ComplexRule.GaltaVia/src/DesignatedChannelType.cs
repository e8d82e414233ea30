/*
 * Keeps a radio channel row's designated-channel parameter in step with the row's channel type and
 * scan/transmit mode. When the mode is Selected or LastActive, the parameter is disabled and reset
 * to its default. Otherwise it is enabled, and its allowed values become the row numbers of the
 * digital or analog channel list chosen by the type. Parameter-level calls handle one edited table
 * row (Table source) or every row (Whole source). Block-level calls handle initial setup (null
 * args) and channel additions or deletions; after a deletion, a designated channel whose row
 * number no longer exists forces the mode back to Selected.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;

    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;

    /// <summary>
    /// The relation slots used throughout are: initiative Index 0 is the channel type, Index 1 the
    /// scan mode, Index 2 the digital list's block and parameter, Index 3 the analog list's, and
    /// Index 4 a per-row flag parameter read by GetRangeDic. Passivity parameter Index 0 is the
    /// designated channel, and passivity block Index 0 is the table block holding the rows.
    /// </summary>
    public class DesignatedChannelType : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2014;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radio;
        }

        /// <summary>
        /// Only the Table path returns the changed parameter. The Whole path updates every row in
        /// place and, like any other source or a failed guard, returns null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            if (args.Source == UpdateSource.Table)
            {
                return ApplideRulePattern1(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            if (args.Source == UpdateSource.Whole)
            {
                ApplideRulePattern2(initiativeParamBases, passivityParamBases, relation, template);
            }

            return null;
        }
        /// <summary>
        /// Handles one edited cell. It locates the table row holding the edited parameter, reads
        /// the three linked parameters from that same row, and recomputes only that row's
        /// designated channel.
        /// </summary>
        private ICollection<ParamBase> ApplideRulePattern1(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Only value-change arguments carry the edited parameter, so other Table-source
            // arguments yield null.
            ValueChangedArgs a = args as ValueChangedArgs;
            if (a == null)
            {
                return null;
            }
            // GetTableParam dereferences template, so this path needs a non-null template.
            TableParam table = GetTableParam(template, a.CurrentParamBase);
            if (table == null || table.AttachedData == null || table.AttachedData.Count <= 0)
            {
                return null;
            }
            // Each lookup reads ParamId from the relation entry with the given Index, so the
            // relation must define entries at Index 0 on both sides and at Index 1 on the
            // initiative side.
            ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
            {
                return null;
            }
            // When the mode disables the designated channel, the reset parameter is still returned
            // so the caller receives the changed value.
            if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                return new List<ParamBase>() { designatedCh };
            }

            BlockData block = null;
            int paramId = 0;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref paramId);
            int pId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            Dictionary<string, string> dic = GetRangeDic(block, paramId, pId);
            // The order here differs from SetRange: the range is applied first and the value
            // corrected afterwards. With an empty range, the value is left unchanged.
            designatedCh.SetRange(dic, true);
            if (dic.Count > 0 && !dic.ContainsKey(designatedCh.Value))
            {
                designatedCh.Value = dic.FirstOrDefault().Key.ToString();
            }
            return new List<ParamBase>() { designatedCh };
        }
        /// <summary>
        /// Refreshes every row of the passivity table block, which is found through
        /// BlockDataFactory rather than taken from the arguments.
        /// </summary>
        private void ApplideRulePattern2(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template = null)
        {
            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            foreach (TableParam item in block.Table2D.TableParams)
            {
                SetAttacthData(item, relation, template);
            }
        }
        /// <summary>
        /// Null args means initial load, and row add or delete args recompute ranges after a
        /// channel list changed. Any other args change nothing but still return the first passivity
        /// block.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (args == null)
            {
                AppliedPassivityBlockRuleInit(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if (args is AddRowArgs || args is BatchAddRowArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                this.AppliedPassivityBlockRuleChannelAddOrDel(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            return new List<BlockData>() { passivityBlockDatas.FirstOrDefault() };
        }

        /// <summary>
        /// Applies the rule to the attach-data template first and then to each existing row, so the
        /// template and every row start consistent.
        /// </summary>
        private void AppliedPassivityBlockRuleInit(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);
            foreach (TableParam item in block.Table2D.TableParams)
            {
                SetAttacthData(item, relation, template);
            }
        }

        /// <summary>
        /// Uses the same three-parameter lookup as for a row, but on the template list. If any
        /// parameter is missing, the call does nothing.
        /// </summary>
        private void SetAttachDataTemplate(List<ParamBase> attachDataTemplate, ComplexLink relation, TemplateBase template)
        {
            ParamBase designatedChType = attachDataTemplate.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = attachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CTCorCDCScanModePB = attachDataTemplate.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            SetAttacthData(designatedChType, designatedCh, CTCorCDCScanModePB, relation, template);
        }

        private void SetAttacthData(TableParam table, ComplexLink relation, TemplateBase template)
        {
            ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            SetAttacthData(designatedChType, designatedCh, CTCorCDCScanModePB, relation, template);
        }

        /// <summary>
        /// Stops if any parameter is missing, then applies mode-based enabling. Only an enabled
        /// channel gets its range recomputed.
        /// </summary>
        private void SetAttacthData(ParamBase designatedChType, ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template)
        {
            if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
            {
                return;
            }
            if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                return;
            }
            SetDesignatedCh(designatedChType, designatedCh, relation, template);
        }
        /// <summary>
        /// 设置DesignatedCh范围
        /// </summary>
        private void SetDesignatedCh(ParamBase designatedChType, ParamBase designatedCh, ComplexLink relation, TemplateBase template)
        {
            BlockData block = null;
            int paramId = 0;
            int pId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref paramId);
            SetRange(designatedCh, GetRangeDic(block, paramId, pId));
        }

        /// <summary>
        /// The value "0" (Digital) selects the relation entry at Index 2, and any other value,
        /// including "1", selects Index 3. Results come back through the ref arguments. block stays
        /// null when the factory finds nothing, which GetRangeDic turns into an empty range.
        /// </summary>
        private void GetBlockAndParamId(ParamBase designatedChType, ComplexLink relation, TemplateBase template, ref BlockData block, ref int paramId)
        {
            if (designatedChType.Value == ((int)ChannelTypeValue.Digital).ToString())
            {
                block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template, false);
                paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                return;
            }
            block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).BlockId, template, false);
            paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
        }

        /// <summary>
        /// Recomputes only the rows whose channel type matches the list that gained or lost a row.
        /// </summary>
        private void AppliedPassivityBlockRuleChannelAddOrDel(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            int currentBlockId = args.GetBlockId();
            int digitalBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;
            // The changed block is compared with the digital list's block id, and any other block
            // counts as analog. For example, if Index 2 has BlockId 5 and a row is added to block
            // 5, only rows typed "0" are refreshed.
            ChannelTypeValue channelTyp = currentBlockId == digitalBlockId ? ChannelTypeValue.Digital : ChannelTypeValue.Analog;
            // The template is refreshed on every row change, whatever the channel type.
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);
            foreach (TableParam item in block.Table2D.TableParams)
            {
                ParamBase designatedChType = item.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedCh = item.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase CTCorCDCScanModePB = item.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
                {
                    continue;
                }
                // Rows whose mode disables the channel have already been reset by this call and
                // are not recalculated.
                if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
                {
                    continue;
                }
 
                if (designatedChType.Value != ((int)channelTyp).ToString())
                {
                    continue;
                }
                //增加通道或者批量增加通道时
                if (args is AddRowArgs || args is BatchAddRowArgs)
                {
                    SetDesignatedCh(designatedChType, designatedCh, relation, template);
                }
                else if (args is DeleteRowArgs || args is BatchDeleteRowArgs)//删除通道或者批量删除通道
                {
                    ApplideRuleChannelDeleted(designatedChType, designatedCh, CTCorCDCScanModePB, relation, template);
                }
                

            }
        }
        /// <summary>
        /// Each key is the 1-based row number, and its text is the row's paramId value, or the row
        /// number when that value is blank. For rows with values "A", "", "C", the result is {1:A,
        /// 2:2, 3:C}.
        /// </summary>
        private Dictionary<string, string> GetRangeDic(BlockData block, int paramId,int GpsParamId)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A missing block or table yields an empty range, and SetRange then keeps the current
            // value.
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return dic;
            }
            for (int i = 0; i < block.Table.RowParams.Count; i++)
            {
                // In the block whose ID is 1, rows whose GpsParamId value is "1" are left out, and
                // later rows keep their original numbers: skipping row 2 above gives {1:A, 3:C}.
                // Every row must hold both parameters, since the lookups are dereferenced.
                if (block.ID == 1 && block.Table.RowParams[i].GetParamByParamId(GpsParamId).Value.Equals("1"))
                {
                    continue;
                }
                string value = block.Table.RowParams[i].GetParamByParamId(paramId).Value;
                dic.Add((i + 1).ToString(), string.IsNullOrWhiteSpace(value) ? (i+1).ToString() : value);
            }

            return dic;
        }

        /// <summary>
        /// A null range leaves the parameter untouched. A non-empty range that lacks the current
        /// value first moves the value to the first enumerated key, and the range is applied
        /// afterwards. An empty range is applied without changing the value.
        /// </summary>
        private void SetRange(ParamBase pb, Dictionary<string, string> dic)
        {
            if (dic == null)
            {
                return;
            }
            if (dic.Count > 0 && !dic.ContainsKey(pb.Value))
            {
                pb.Value = dic.FirstOrDefault().Key.ToString();
            }
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// Besides setting Enable, the result tells callers whether to recalculate. Mode "0"
        /// (Selected) or "1" (LastActive) disables the channel, restores its default and returns
        /// false. Any other value, such as "2" (Designed), enables it and returns true.
        /// </summary>
        private bool SetParamEnable(ParamBase CTCorCDCScanModePB, ParamBase designatedCh)
        {
            if (CTCorCDCScanModePB.Value == ((int)ScanTxMode.Selected).ToString() || CTCorCDCScanModePB.Value == ((int)ScanTxMode.LastActive).ToString())
            {
                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                return false;
            }
            designatedCh.Enable = true;
            return true;
        }

        /// <summary>
        /// Only parameter stores with exactly two product files are considered, and the last
        /// non-null Table2D among them is searched. Rows are matched by UniqueId rather than Id,
        /// because every row carries a parameter with the same Id.
        /// </summary>
        private TableParam GetTableParam(TemplateBase template, ParamBase pb)
        {
            TableParam findTable = null;
            Table2dParam table2d = null;
            foreach (ParamStore paramStore in template.FindParamStoresByParamId(pb.Id))
            {
                if (paramStore.ProductFiles.Count != 2)
                {
                    continue;
                }
                foreach (var productFilePar in paramStore.ProductFiles)
                {
                    if (productFilePar.Table2D != null)
                    {
                        table2d = productFilePar.Table2D;
                    }
                }
            }
            if (table2d != null)
            {
                foreach (var tablePar in table2d.TableParams)
                {
                    foreach (var paramBase in tablePar.AttachedData)
                    {
                        if (paramBase.UniqueId == pb.UniqueId)
                        {
                            findTable = tablePar;
                            break;
                        }
                    }                    
                }
            }

            // Stays null when no row matches, which makes ApplideRulePattern1 return null.
            return findTable;
        }

        /// <summary>
        /// Only whether the current value is still a key is checked. For example, if the keys were
        /// 1..3 and row 3 is deleted, the value "3" is gone, so the mode becomes "0" and the
        /// channel is disabled and reset.
        /// </summary>
        private void ApplideRuleChannelDeleted(ParamBase designatedChType, ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template = null)
        {
            BlockData block = null;
            int paramId = 0;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref paramId);
            int pId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            Dictionary<string, string> dic = GetRangeDic(block, paramId,pId);
            if (!dic.ContainsKey(designatedCh.Value))
            {
                CTCorCDCScanModePB.Value = ((int)ScanTxMode.Selected).ToString();
                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                // If the default value is not in the new range, SetRange then moves the value to
                // the first key.
                SetRange(designatedCh, dic);
            }
            else
            {
                SetRange(designatedCh, dic);
            }
        }

        /// <summary>
        /// 通道依赖方式
        /// </summary>
        private enum ChannelTypeValue
        {
            /// <summary>
            /// Compared as the string form of these numbers against the channel-type parameter's
            /// Value.
            /// </summary>
            Digital = 0,
            Analog = 1
        }
        /// <summary>
        /// 扫描发射模式
        /// </summary>
        private enum ScanTxMode
        {
            /// <summary>
            /// Selected and LastActive disable the designated channel, and Designed leaves it
            /// enabled.
            /// </summary>
            Selected = 0,
            LastActive = 1,
            Designed = 2
        }
    }
}
