/*
 * Keeps a designated-channel parameter in the attached data of 2D table rows in step with a
 * scan-mode parameter and a channel-type parameter, and fills its choices from one of two lookup
 * blocks. The relation's indexed entries locate everything: initiative index 0 is the channel
 * type, index 1 the scan mode, indexes 2/3 and 4/5 the id and value columns of the digital and
 * analog lookup blocks, and passivity index 0 the designated channel and its owning block.
 * Parameter-rule calls refresh one edited row (UI source) or every row (Handwork source).
 * Block-rule calls handle initialization and row additions or deletions in a lookup block. Every
 * path decides enablement with SetParamEnable, picks the lookup block with GetBlockAndParamId and
 * builds the id-to-name range with GetRangeDic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataManager;
 
namespace WELRITO.ComplexRule.LinkRule
{
    public class DesignatedTxChSourceRule : ComlpexRuleBase
    {
        /// <summary>
        /// Reports the fixed link-type code under which this rule is registered with the base
        /// class.
        /// </summary>
        public override int GetLinkType()
        {
            return 9008;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Link;
        }

        /// <summary>
        /// Dispatches on where the change came from. Only the UI path returns the touched
        /// parameter; the Handwork path edits rows in place and, like every unknown source or any
        /// null or empty input, yields null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases==null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            if (args.Source == UpdateSource.UI)
            {
                return ApplideRulePattern1(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (args.Source == UpdateSource.Handwork)
            {
                ApplideRulePattern2(initiativeParamBases, passivityParamBases, relation, template);
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Refreshes only the table row that owns the changed parameter. If the scan mode disables
        /// the designated channel, the row is still returned so the caller sees the Enable change;
        /// otherwise the range is rebuilt from the chosen lookup block.
        /// </summary>
        private ICollection<ParamBase> ApplideRulePattern1(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Only value-change arguments carry the changed parameter needed to locate its row, so
            // other argument types end here with null.
            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
            if (valueChangedArgs == null)
            {
                return null;
            }
            TableParam tableParam = GetTableParam(template, valueChangedArgs.CurrentParamBase);
            if (tableParam == null || tableParam.AttachedData == null || tableParam.AttachedData.Count <= 0)
            {
                return null;
            }
            // The relation is expected to hold initiative entries with Index 0 and 1 and a
            // passivity entry with Index 0; these ids pick the three parameters out of the row's
            // attached data.
            ParamBase designatedChType = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            
            ParamBase CTCorCDCScanModePB = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
            {
                return null;
            }

            if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                return new List<ParamBase>() { designatedCh };
            }
            else
            {
                BlockData block = null;
                int idparamId = 0;
                int valueparamId = 0;
                GetBlockAndParamId(designatedChType, relation, template, ref block, ref idparamId, ref valueparamId);
                var dic = GetRangeDic(block, idparamId, valueparamId);
                // Unlike the SetRange helper, the range is applied first and the current value is
                // kept when it is still a key. Otherwise it moves to the first key the dictionary
                // yields rather than to the default; an empty range leaves the value untouched.
                designatedCh.SetRange(dic, true);
                if (dic.Count > 0 && !dic.ContainsKey(designatedCh.Value))
                {
                    designatedCh.Value = dic.FirstOrDefault().Key.ToString();
                }
                return new List<ParamBase>() { designatedCh };
            }
        }

        /// <summary>
        /// Walks every row of the passivity block, found through the factory by its id rather than
        /// taken from the arguments, and re-applies enablement and range to each row. The
        /// attach-data template is not touched here.
        /// </summary>
        private void ApplideRulePattern2(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,TemplateBase template=null)
        {
            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            foreach (TableParam tableParam in block.Table2D.TableParams)
            {
                SetAttacthData(tableParam, relation, template);
            }
        }

        /// <summary>
        /// A null args means initialization; add or delete row arguments mean a lookup block
        /// changed. Any other argument type does nothing, yet the first passivity block is still
        /// returned whenever the guards pass.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template=null)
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
                AppliedPassivityBlockRuleChannelAddOrDel(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            return new List<BlockData>() { passivityBlockDatas.FirstOrDefault() };
        }

        /// <summary>
        /// Updates only the attach-data template of the passivity block and leaves its existing
        /// rows as they are.
        /// </summary>
        private void AppliedPassivityBlockRuleAddTable(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);
        }

        /// <summary>
        /// Numeric values of the scan-mode parameter, compared as strings "0", "1" and "2". Only
        /// Designed leaves the designated channel editable.
        /// </summary>
        enum ScanTxMode
        {
            Selected,
            LastActive,
            Designed
        }

        /// <summary>
        /// Applies the rule to the attach-data template first and then to each existing row. The
        /// TableParams null check comes before the count check, so an empty list still gets its
        /// template updated.
        /// </summary>
        private void AppliedPassivityBlockRuleInit(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null)
            {
                return;
            }
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);
            if (block.Table2D.TableParams.Count() > 0)
            {
                foreach (TableParam table2d in block.Table2D.TableParams)
                {
                    SetAttacthData(table2d, relation, template);
                }
            }
        }

        /// <summary>
        /// Numeric values of the channel-type parameter: "0" selects the digital lookup entries,
        /// and any other value falls to the analog ones.
        /// </summary>
        enum ChannelTypeValue
        {
            Digital,
            Analog
        }

        /// <summary>
        /// Looks up the same three parameters as the row version, but inside the attach-data
        /// template list.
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
        /// All three parameters must be found, or nothing happens. When the scan mode disables the
        /// designated channel, its range is left as it was.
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
        /// Rebuilds the designated channel's range from whichever lookup block its channel type
        /// selects.
        /// </summary>
        private void SetDesignatedCh(ParamBase designatedChType, ParamBase designatedCh,ComplexLink relation, TemplateBase template)
        {
            BlockData block = null;
            int idparamId = 0;
            int valueparamId = 0;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref idparamId, ref valueparamId);
            // SetRange resets the value to its default before the range is applied whenever the
            // current value is not an id in the new range.
            SetRange(designatedCh, GetRangeDic(block, idparamId, valueparamId));
        }

        /// <summary>
        /// Fills the ref outputs from the relation: a channel type of "0" uses the block of
        /// initiative entry Index 2, with id column Index 2 and value column Index 3. Every other
        /// value uses Index 4 for the block and id column and Index 5 for the value column. The
        /// block is resolved through the factory with the given template.
        /// </summary>
        private void GetBlockAndParamId(ParamBase designatedChType, ComplexLink relation, TemplateBase template, ref BlockData block, ref int idparamId, ref int valueparamId)
        {
            if (designatedChType.Value == ((int)ChannelTypeValue.Digital).ToString())
            {
                block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template, false);
                idparamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                valueparamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            }
            else
            {
                block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).BlockId, template, false);
                idparamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                valueparamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            }
        }

        /// <summary>
        /// Infers the channel type from the block whose rows changed. If it is the digital lookup
        /// block (initiative Index 2), only rows whose channel type is "0" are refreshed; otherwise
        /// only rows of the other type are.
        /// </summary>
        private void AppliedPassivityBlockRuleChannelAddOrDel(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            int id = args.GetBlockId();
            int preId= relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;
            ChannelTypeValue channelType = id == preId ? ChannelTypeValue.Digital : ChannelTypeValue.Analog;
            // The template is refreshed for either channel type before the rows are visited.
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);
            foreach (TableParam table in block.Table2D.TableParams)
            {
                ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                // The conditions are evaluated left to right, so SetParamEnable updates Enable on
                // every row with all three parameters, even on rows then skipped for having the
                // other channel type.
                if (designatedChType != null && designatedCh != null && CTCorCDCScanModePB != null && SetParamEnable(CTCorCDCScanModePB, designatedCh) && designatedChType.Value == ((int)channelType).ToString())
                {
                    if (args is AddRowArgs || args is BatchAddRowArgs)
                    {
                        SetDesignatedCh(designatedChType, designatedCh, relation, template);
                    }
                    else if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
                    {
                        ApplideRuleChannelDeleted(designatedChType, designatedCh, CTCorCDCScanModePB, relation, template);
                    }

                }
            }
        }

        /// <summary>
        /// Maps each lookup row's id column value to its value column value. For example, rows (0,
        /// "CH-A") and (1, "CH-B") give {"0":"CH-A","1":"CH-B"}. A missing block, table or row list
        /// gives an empty map.
        /// </summary>
        private Dictionary<string,string> GetRangeDic(BlockData block,int idparamId, int valueparamId)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return dic;
            }
            for (int i = 0; i < block.Table.RowParams.Count; i++)
            {
                RowItemParam row = block.Table.RowParams[i];
                // Dictionary.Add throws on a repeated key, so the id column must hold distinct
                // values across rows.
                dic.Add(row.GetParamByParamId(idparamId).Value, row.GetParamByParamId(valueparamId).Value);
            }
            return dic;
        }

         

        /// <summary>
        /// A null map leaves the parameter unchanged. An empty map is not null, so it still resets
        /// the value to the default, since no key can match.
        /// </summary>
        private void SetRange(ParamBase pb, Dictionary<string,string> dic)
        {
            if (dic == null)
            {
                return;
            }
            if (!dic.ContainsKey(pb.Value))
            {
                pb.Value = pb.DefaultValue;
            }
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// Sets Enable on the designated channel as a side effect and returns the same flag. "0"
        /// (Selected) and "1" (LastActive) disable it; any other value, including "2" (Designed),
        /// enables it.
        /// </summary>
        private bool SetParamEnable(ParamBase CTCorCDCScanModePB, ParamBase designatedCh)
        {

            if (CTCorCDCScanModePB.Value == ((int)ScanTxMode.Selected).ToString() || CTCorCDCScanModePB.Value == ((int)ScanTxMode.LastActive).ToString())
            {
                designatedCh.Enable = false;
                return false;
            }
            else
            {
                designatedCh.Enable = true;
                return true;
            }
        }

        /// <summary>
        /// Finds the 2D table that holds pb. Only parameter stores with exactly two product files
        /// are searched, and a later product file with a Table2D replaces an earlier one. The row
        /// is then matched by UniqueId, not by Id, because every row carries parameters with the
        /// same Id.
        /// </summary>
        private TableParam GetTableParam(TemplateBase template, ParamBase pb)
        {
            TableParam tableParam = null;
            Table2dParam table2D = null;
            List<ParamStore> paramStores = template.FindParamStoresByParamId(pb.Id);
            foreach (ParamStore paramStore in paramStores)
            {
                if (paramStore.ProductFiles.Count == 2)
                {
                    foreach (ProductFile productFile in paramStore.ProductFiles)
                    {
                        if (productFile.Table2D != null)
                        {
                            table2D = productFile.Table2D;
                        }
                    }
                }
            }
            if (table2D != null)
            {
                foreach (TableParam paramTable in table2D.TableParams)
                {
                    foreach (ParamBase paramBase1 in paramTable.AttachedData)
                    {
                        if (paramBase1.UniqueId == pb.UniqueId)
                        {
                            tableParam = paramTable;
                            // The break leaves only the inner loop, so later tables are still
                            // scanned, and a later match would replace this one.
                            break;
                        }
                    }
                }
            }
            return tableParam;
        }

        /// <summary>
        /// After a lookup row is deleted, the designated channel is matched again by its display
        /// text, since the stored id may no longer point to the same entry. If the text is gone,
        /// the scan mode falls back to Selected and the channel is disabled, reset to its default
        /// and hidden from the UI.
        /// </summary>
        private void ApplideRuleChannelDeleted(ParamBase designatedChType, ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template =null)
        {
            BlockData block = null;
            int idparamId = 0;
            int valueparamId = 0;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref idparamId, ref valueparamId);
            var dic = GetRangeDic(block, idparamId, valueparamId);
            if (!dic.ContainsValue(designatedCh.UiValue))
            {
                CTCorCDCScanModePB.Value = ((int)ScanTxMode.Selected).ToString();
                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                designatedCh.SetUiType(ParamUiType.None);
                return;
            }
            // If the remaining rows are {"0":"CH-A","1":"CH-C"} and the shown text is "CH-C", the
            // value becomes "1". When several ids share the text, the first one the dictionary
            // yields wins.
            designatedCh.Value = dic.FirstOrDefault(x =>x.Value==designatedCh.UiValue).Key.ToString();
            SetRange(designatedCh, dic);
        }
    }
}
