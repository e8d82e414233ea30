/*
 * Keeps a channel parameter in each row of a 2D table consistent with two controlling parameters
 * in the same row's attached data. On every path, the relation's initiative index 0 parameter
 * picks the source block: value "0" selects the block at initiative index 2, and anything else
 * selects index 3. Initiative index 1 decides through SetParamEnable whether the passivity index 0
 * parameter is enabled. The source block's rows become that parameter's range, keyed by 1-based
 * row number. Parameter edits arrive through AppliedPassivityParamRule, while initialization and
 * row additions or deletions in a source block arrive through AppliedPassivityBlockRule. Several
 * helpers receive these parameters positionally under different local names, so trace them by
 * relation index rather than by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;

namespace WELRITO.ComplexRule
{
    public class DesignatedChannelType : ComlpexRuleBase
    {
        /// <summary>
        /// Compared as integer strings against parameter values: only Digital ("0") selects
        /// initiative index 2, and every other value falls to index 3.
        /// </summary>
        private enum ChannelTypeValue
        {
          Digital = 0,
          Analog = 1,
        }

        /// <summary>
        /// Compared as strings against the initiative index 1 parameter. Selected and LastActive
        /// disable the channel parameter, and ApplideRuleChannelDeleted writes Selected back when
        /// the designated row disappears.
        /// </summary>
        private enum ScanTxMode
        {
          Selected = 0,
          LastActive = 1,
          Designed = 2,
        }


        public override int GetLinkType()
        {
            return (int)LinkType.DesignatedChannelType;
        }


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2SystemConfig;
        }

        /// <summary>
        /// 复杂联动中被动参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集</param>
        /// <param name="passivityParamBases">被动参数集</param>
        /// <param name="args">参数变化信息(可为空)</param>
        /// <param name="relation">联动配置文件</param>
        /// <param name="template">产品编程</param>
        /// <returns>返回受影响的被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
              ICollection<ParamBase> passivityParamBases, ComplexLink relation,
                BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input, including missing change args, yields null, so no parameter
            // is reported as affected.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // Only a direct control edit reports affected parameters. A grid edit updates every
            // table row in place but still returns null, and any other source is ignored.
            if (args.Source == UpdateSource.ControlChanged)
            {
                return this.ApplideRulePattern1(initiativeParamBases, passivityParamBases, relation, args, template: template);
            }
            else if (args.Source == UpdateSource.GridViewChanged)
            {
                this.ApplideRulePattern2(initiativeParamBases, passivityParamBases, relation, template: template);
            }
            return null;
        }

        private ICollection<ParamBase> ApplideRulePattern1(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
                BaseSourceArgs args, TemplateBase template = null)
        {
            // The edited parameter is needed to locate its table row, so args of any other type
            // end the rule.
            ValueChangedArgs temp = args as ValueChangedArgs;
            if (temp==null)
            {
                return null;
            }
                // The row is the table whose attached data holds the edited parameter instance,
                // matched by UniqueId, so only that row is updated.
                TableParam table = this.GetTableParam(template, temp.CurrentParamBase); 
                if (table == null || table.AttachedData == null || table.AttachedData.Count <= 0 )
                {
                    return null;
                }

                // These lookups need the relation to list initiative entries at indexes 0 and 1
                // and a passivity entry at index 0. The .ParamId access is made on whatever
                // FirstOrDefault returns for each index.
                ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                if (CTCorCDCScanModePB == null || designatedChType == null || designatedCh == null)
                {
                    return null;
                }
                // Here the initiative index 1 parameter, held in designatedCh, is the mode being
                // read, and the passivity parameter, designatedChType, is the one enabled or
                // disabled. When it is disabled, it is reported as affected without a new range.
                if (!this.SetParamEnable(designatedCh, designatedChType))
                {
                    return (new List<ParamBase>() { designatedChType });
                }
                BlockData block=null;
                int paramId=0;
                // Initiative index 0 chooses the source block and column. Index 4 names the column
                // whose value "1" excludes a row when the block ID is 1.
                GetBlockAndParamId(CTCorCDCScanModePB,relation,template, ref block,  ref paramId );
                int GpsChParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                Dictionary<string, string> dic = this.GetRangeDic(block,paramId, GpsChParamId);
                // Unlike the SetRange helper, the range is applied before the value is corrected.
                // A value that is not a row key falls back to the first enumerated key; for
                // example, keys "1","3" with value "2" give "1". An empty range leaves the value
                // unchanged.
                designatedChType.SetRange(dic, true);
                if (dic.Count>0 && !dic.ContainsKey(designatedChType.Value))
                {
                    designatedChType.Value = dic.FirstOrDefault().Key.ToString();
                }
                return (new List<ParamBase>() { designatedChType });
        }


        private void ApplideRulePattern2(ICollection<ParamBase> initiativeParamBases,
                ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template = null)
        {
            // Updates every row of the passivity index 0 block, which is found through the factory
            // by template rather than taken from the arguments.
            BlockData charControlBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            if (charControlBlock == null || charControlBlock.Table2D == null || charControlBlock.Table2D.TableParams == null || charControlBlock.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            foreach (var table in charControlBlock.Table2D.TableParams)
            {
                this.SetAttacthData(table, relation, template);
            }
        }


        /// <summary>
        /// 复杂联动中block的被动参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集</param>
        /// <param name="args">参数变化信息(可为空)</param>
        /// <param name="passivityBlockDatas">被动参数块数据集</param>
        /// <param name="relation">联动配置文件</param>
        /// <param name="template">产品编程</param>
        /// <returns>返回受影响的被动参数块集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
             ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
                BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Null args mean initialization: the attach-data template and every existing row are
            // recomputed.
            if (args == null)
            {
                this.AppliedPassivityBlockRuleInit(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if (args is AddRowArgs || args is BatchAddRowArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                this.AppliedPassivityBlockRuleChannelAddOrDel(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            // Returns the first passivity block, which is not necessarily the one the helpers
            // found by ID.
            return (new List<BlockData>() { passivityBlockDatas.FirstOrDefault() });
        }

        private void AppliedPassivityBlockRuleInit(ICollection<ParamBase> initiativeParamBases,
             ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
                BaseSourceArgs args, TemplateBase template = null)
        {
            // Only the block whose ID matches passivity block index 0 is processed; if none
            // matches, nothing changes.
            BlockData passivityBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (passivityBlock == null || passivityBlock.Table2D == null || passivityBlock.Table2D.TableParams == null || passivityBlock.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            // The attach-data template is run through the same rule as the rows, so its enable
            // state and range follow the current controlling values.
            this.SetAttachDataTemplate(passivityBlock.Table2D.AttachDataTemplate, relation, template);
            foreach (var table in passivityBlock.Table2D.TableParams)
            {
                this.SetAttacthData(table, relation, template);
            }

        }

        /// <summary>
        /// Applies to the AttachDataTemplate list the same lookups that SetAttacthData applies to
        /// one row's attached data.
        /// </summary>
        private void SetAttachDataTemplate(List<ParamBase> attachDataTemplate, ComplexLink relation, TemplateBase template)
        {
            ParamBase CTCorCDCScanModePB = attachDataTemplate.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedChType = attachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = attachDataTemplate.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            // The arguments land positionally: initiative index 0 becomes the overload's
            // designatedChType, passivity index 0 becomes designatedCh, and initiative index 1
            // becomes CTCorCDCScanModePB.
            this.SetAttacthData(CTCorCDCScanModePB, designatedChType, designatedCh, relation, template);
        }

        /// <summary>
        /// Reads table.AttachedData directly, finds the three parameters by relation index and
        /// passes them on in the same order as SetAttachDataTemplate.
        /// </summary>
        private void SetAttacthData(TableParam table, ComplexLink relation, TemplateBase template)
        {
            ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            this.SetAttacthData(CTCorCDCScanModePB, designatedChType, designatedCh, relation, template);
        }
        /// <summary>
        /// Receives initiative index 0, passivity index 0 and initiative index 1, in that order. If
        /// any of them is missing, the row is left untouched.
        /// </summary>
        private void SetAttacthData(ParamBase designatedChType, ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template)
        {
            if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
            {
                return;
            }
            // With mode Selected or LastActive, the channel parameter is disabled and reset, and
            // its range stays as it was.
            if (!this.SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                return;
            }
            SetDesignatedCh(designatedChType, designatedCh, relation,  template);
      
        }
        /// <summary>
        /// Rebuilds the channel parameter's range from the block chosen by the type parameter. If
        /// the current value is no longer a row key, it moves to the first key.
        /// </summary>
        private void SetDesignatedCh(ParamBase designatedChType, ParamBase designatedCh, ComplexLink relation, TemplateBase template)
        {
            BlockData block = null;
            int paramId = 0;
            int GpsChParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            GetBlockAndParamId(designatedChType,relation, template, ref block,ref paramId );

            this.SetRange(designatedCh, this.GetRangeDic(block,paramId,GpsChParamId));
        }

        /// <summary>
        /// Only the exact string "0" selects initiative index 2; any other value, including empty,
        /// selects index 3. A null block later yields an empty range in GetRangeDic.
        /// </summary>
        private void GetBlockAndParamId(ParamBase designatedChType,ComplexLink relation,TemplateBase template,ref BlockData block,ref int paramId)
        {

            if (designatedChType.Value == (((int)ChannelTypeValue.Digital)).ToString())
            {
                block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template, false);
                 paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            }
            else
            {
                block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).BlockId, template, false);
                paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            }
        }

        /// <summary>
        /// 通道增减--> 处理被动参数块
        /// </summary>
        private void AppliedPassivityBlockRuleChannelAddOrDel(ICollection<ParamBase> initiativeParamBases,
                ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
                BaseSourceArgs args, TemplateBase template = null)
        {
            BlockData passivityBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (passivityBlock == null || passivityBlock.Table2D == null || passivityBlock.Table2D.TableParams == null || passivityBlock.Table2D.TableParams.Count <= 0)
            {
                return;
            }
            // A change in the block configured at initiative index 2 counts as digital, and a
            // change in any other block counts as analog.
            int initBlockId = args.GetBlockId();
            int digiCHBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;
            ChannelTypeValue chType = initBlockId == digiCHBlockId ? ChannelTypeValue.Digital : ChannelTypeValue.Analog;
            this.SetAttachDataTemplate(passivityBlock.Table2D.AttachDataTemplate, relation, template);
            foreach (var table in passivityBlock.Table2D.TableParams)
            {
                ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedChType = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                if (designatedChType == null || designatedCh == null || CTCorCDCScanModePB == null)
                {
                    continue;
                }
                // Rows whose mode is Selected or LastActive are disabled and reset here, and need
                // no range update.
                if (!this.SetParamEnable(designatedCh, designatedChType))
                {
                    continue;
                }
                // Only rows whose type parameter matches the changed block's type are touched; for
                // example, an add in the analog block skips rows with type "0".
                if (CTCorCDCScanModePB.Value != ((int)chType).ToString())
                {
                    continue;
                }
                // An addition keeps the current value while it is still a valid key. A deletion
                // shifts row numbers, so it is handled by matching displayed values instead.
                if (args is AddRowArgs || args is BatchAddRowArgs)
                {
                    this.SetDesignatedCh(CTCorCDCScanModePB, designatedChType, relation, template);
                }
                else if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
                {

                    // Positional arguments map to the callee's designatedChType, designatedCh and
                    // CTCorCDCScanModePB, which here are the type, channel and mode parameters by
                    // relation index.
                    this.ApplideRuleChannelDeleted(CTCorCDCScanModePB, designatedChType, designatedCh, relation, template);
                }

            }
        }

        /// <summary>
        /// Maps each row to an entry whose key is its 1-based position and whose value is the row's
        /// paramId value. When block.ID is 1, rows whose GpsParamId value is "1" are skipped, so
        /// keys can have gaps: three rows with row 2 skipped give keys "1" and "3". A null block,
        /// table or row list yields an empty dictionary.
        /// </summary>
        private Dictionary<string, string> GetRangeDic(BlockData block,int paramId,int GpsParamId)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return dic;
            }
            for (int i = 0; i < block.Table.RowParams.Count; i++)
            {
                if (block.ID == 1 && block.Table.RowParams[i].GetParamByParamId(GpsParamId).Value.Equals("1"))
                {
                    continue;
                }
                dic.Add((i + 1).ToString(), block.Table.RowParams[i].GetParamByParamId(paramId).Value);                
            }
            return dic;
        }
        /// <summary>
        /// 设置range并保证value值正确
        /// </summary>
        /// <param name="pb"></param>
        /// <param name="dic"></param>
        private void SetRange(ParamBase pb, Dictionary<string, string> dic)
        {
            // A null dictionary leaves both value and range unchanged, while an empty one sets an
            // empty range and keeps the value.
            if (dic == null)
            {
                return;
            }
            // The value is corrected first, falling back to the first enumerated key, and the new
            // range is applied after.
            if (dic.Count > 0 && !dic.ContainsKey(pb.Value))
            {
                pb.Value = dic.FirstOrDefault().Key.ToString();
            }
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// Reads only the first argument and writes only the second. Callers pass the initiative
        /// index 1 parameter first and the channel parameter second.
        /// </summary>
        private bool SetParamEnable(ParamBase CTCorCDCScanModePB, ParamBase designatedCh)
        {
            // Selected and LastActive disable the designated channel and reset it to its default,
            // and the caller leaves it so. Designed, and any other value, enables it.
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
        /// Finds the table row holding pb by searching the product files of param stores that share
        /// pb's Id.
        /// </summary>
        private TableParam GetTableParam(TemplateBase template, ParamBase pb)
        {
            TableParam table = null;
            Table2dParam table2D = null;
            List<ParamStore> pss = template.FindParamStoresByParamId(pb.Id);
            foreach (ParamStore paramstore in pss)
            {
                // Only stores with exactly two product files are considered, and the last non-null
                // Table2D seen across all of them is used.
                if (paramstore.ProductFiles.Count == 2)
                {
                    foreach (var product in paramstore.ProductFiles)
                    {
                        if (product.Table2D != null)
                        {
                            table2D = product.Table2D;
                        }
                    }
                }
            }
            if (table2D != null)
            {
                // Rows are matched by UniqueId, so the exact instance decides the row. The break
                // leaves only the inner loop, so if several rows match, the last one is returned;
                // if none match, the result is null.
                foreach (TableParam t in table2D.TableParams)
                {
                    foreach (var tt in t.AttachedData)
                    {
                        if (tt.UniqueId == pb.UniqueId)
                        {
                            table = t; break;
                        }
                    }
                }
            }
            return table;
        }
		
 		  /// <summary>
        /// 删除参数
        /// </summary>
        private void ApplideRuleChannelDeleted(ParamBase designatedChType,ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template = null)
        {
            // Rebuilds the range from the source block and maps the channel to its entry by
            // displayed value, because keys are row positions.
            BlockData block = null;
            int paramId = 0;
            GetBlockAndParamId(designatedChType, relation, template, ref block, ref paramId);
            int GpsChParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            Dictionary<string, string> dic = this.GetRangeDic(block, paramId, GpsChParamId);
            // If no remaining entry shows the channel's UiValue, the mode parameter reverts to
            // Selected ("0"). The channel is then disabled, reset to its default and given the new
            // range.
            if (!dic.ContainsValue(designatedCh.UiValue))
            {
                CTCorCDCScanModePB.Value = ((int)ScanTxMode.Selected).ToString();
                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                this.SetRange(designatedCh, dic);
                return;
            }
            // For example, if the entry matching UiValue now sits at key "2", Value becomes "2".
            // The range is applied next, and the value, already a key, is kept.
            designatedCh.Value = dic.Where(x => x.Value == designatedCh.UiValue).FirstOrDefault().Key.ToString();
            this.SetRange(designatedCh, dic);
        }
    }
}
