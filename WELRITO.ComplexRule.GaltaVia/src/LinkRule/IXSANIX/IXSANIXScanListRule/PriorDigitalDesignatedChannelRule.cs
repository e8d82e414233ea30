/*
 * Keeps a designated-channel parameter in each row of a 2D table in step with that row's scan-mode
 * parameter, filling its choices from the rows of a separate scan-list block. The relation
 * supplies the parts by index: passive parameter 0 is the designated channel, initiative parameter
 * 1 the scan mode, initiative 2 the scan-list block and its label column, initiative 4 a GPS flag
 * column, and passive block 0 the 2D table block. Parameter changes route by update source, and
 * block events route by argument type (null for initialisation, or row add/delete). Every path
 * first calls SetParamEnable, which disables the channel for modes 0 and 1. Only when the channel
 * stays enabled does it rebuild the choice list through GetBlockAndParamId and GetRangeDic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule 
{
    /// <summary>
    /// ENS优先数字指定信道规则
    /// </summary>
    public class PriorDigitalDesignatedChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// Numeric values matched as strings against the scan-mode parameter's Value through
        /// ToString("D"), so Selected is "0" and LastActive is "1"; any other value, Designed
        /// included, leaves the channel enabled.
        /// </summary>
        private enum ScanTxMode {Selected = 0, LastActive = 1, Designed = 2 }
        private enum ChannelTypeValue { Digital = 0, Analog = 1 }

        private const int DefaultValue = 0;

        #region ComlpexRuleBase override

        /// <summary>
        /// 获取规则ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            // Rule ID by which this rule is identified.
            return 2093;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 被动联动参数规则处理（参数发生联动，并且被联动参数做出相应的改变）
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数，发生改变的</param>
        /// <param name="passivityParamBases">被动联动参数集合</param>
        /// <param name="relation">联动规则关系信息</param>
        /// <param name="args">发生联动的原始事件参数</param>
        /// <returns>被联动参数集合，如果无返回null</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input makes the rule a no-op that reports no changed
            // parameters.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            // A value change returns the adjusted channel parameter; a parameter-type change
            // rewrites every table row in place and still returns null.
            if (args.Source == UpdateSource.ValueChanged)
            {
                // Pattern1 expects ValueChangedArgs and returns null for any other argument type
                // carrying this source.
                return ApplideRulePattern1(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (args.Source == UpdateSource.ParamTypeChanged)
            {
                // The result is discarded because Pattern2 changes the rows directly and has no
                // return value.
                ApplideRulePattern2(initiativeParamBases, passivityParamBases, relation, template);
            }
            return null;
        }

        /// <summary>
        /// 被动联动模版处理
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数，发生改变的</param>
        /// <param name="passivityBlockDatas">被动联动模版集合</param>
        /// <param name="relation">联动规则关系信息</param>
        /// <param name="args">发生联动的原始事件参数</param>
        /// <param name="template">所有联动模版数据</param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the parameter rule, a null args is allowed here, because null marks
            // initialisation.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            if(args == null)
            {
                //args为空认为是初始化
                AppliedPassivityBlockRuleInit(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }
            else if(args is AddRowArgs || args is BatchAddRowArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                // Add and delete share one handler, which tells them apart again per row.
                AppliedPassivityBlockRuleChannelAddOrDel(initiativeParamBases, passivityBlockDatas, relation, args, template);
            }

            // The first passive block is returned for every argument type that passes the guard,
            // including types that changed nothing.
            return new List<BlockData>() { passivityBlockDatas.FirstOrDefault() };
        }

        #endregion

        /// <summary>
        /// 参数pattern1规则应用
        /// <para>连动参数值发生变化</para>
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数</param>
        /// <param name="passivityParamBases">被动联动参数</param>
        /// <param name="relation">联动关系</param>
        /// <param name="template">总模板数据</param>
        /// <returns>被联动参数集合，如果没有返回null</returns>
        private ICollection<ParamBase> ApplideRulePattern1(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Pattern1 needs CurrentParamBase, which only ValueChangedArgs carries.
            ValueChangedArgs vcArg = args as ValueChangedArgs;
            if (vcArg == null)
            {
                return null;
            }

            // The changed parameter is located by UniqueId, so the result is the single table row
            // whose attached data holds it, not every row that shares the parameter ID.
            TableParam tableParam = GetTableParam(template, vcArg.CurrentParamBase);
            if (tableParam == null || tableParam.AttachedData == null || tableParam.AttachedData.Count <= 0)
            { return null; }

            //获取到描述指定信道的PB
            ParamBase designatedCh = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);

            //联动关系中获取扫描模式PB
            ParamBase CTCorCDCScanModePB = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            //任一为null则不处理
            if(CTCorCDCScanModePB == null || designatedCh == null)
            {
                return null;
            }

            // Modes 0 and 1 have already disabled and reset the channel here, so no range is built
            // and the reset parameter is returned as the change.
            if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                return new List<ParamBase>() { designatedCh };
            }

            //扫描CPS选择指定信道情况下，设置指定信道范围
            //找到cps模版中，CTC or CDC Scan List 表格下的扫描列表,布局为0为设定0层，否则为pager
            //通过CDC Scan List表名与0层布局名找到相应的table
            //1.0 找一个指定扫描列表  CTC Scan List 0-ScanList
            BlockData block = null;
            int paramId = 0;
            //2.0 找出 描述信道的ParamBase

            int GpsParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            // Fills block and paramId from initiative entry 2; GpsParamId comes from entry 4.
            GetBlockAndParamId(relation, template, ref block, ref paramId);

            //3.0 找到table、ParamID，设置范围
            Dictionary<string, string> rangeDic = GetRangeDic(block, paramId, GpsParamId);
            // Here the range is applied before the value is checked, the reverse of the order in
            // the SetRange helper.
            designatedCh.SetRange(rangeDic, true);
            if (rangeDic.Count > 0)
            {
                // A value that is no longer a row number in the range falls back to the first
                // entry, e.g. value "5" with keys {"1","3"} becomes "1".
                if (!rangeDic.ContainsKey(designatedCh.Value))
                {
                    designatedCh.Value = rangeDic.FirstOrDefault().Key.ToString();
                }
                return new List<ParamBase>() { designatedCh };
            }

            return new List<ParamBase>() { designatedCh };
        }

        /// <summary>
        /// 参数pattern2规则应用
        /// <para>参数类型变化</para>
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数</param>
        /// <param name="passivityParamBases">被动联动参数</param>
        /// <param name="relation">联动关系</param>
        /// <param name="template">总模板数据</param>
        private void ApplideRulePattern2(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template = null)
        {
            //根据模版布局索引，找到模版
            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(
                x => x.Index == 0).BlockId, template, false);

            //子表下配置规则
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            { return; }

            // Each TableParam is one row of the 2D table and carries its own attached scan-mode
            // and channel parameters.
            foreach (TableParam table in block.Table2D.TableParams)
            {
                // Rows without both parameters are skipped inside the overload.
                SetAttacthData(table, relation, template);
            }
            return;
        }

        #region AppliedPassivityBlockRule Hepler
        /// <summary>
        /// 模版规则数据初始化
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void AppliedPassivityBlockRuleInit(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //根据模版布局索引，找到模版
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(
                y => y.Index == 0).BlockId);

            //子表下配置规则
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            { return; }

            // The attach-data template gets the same enable and range treatment as the existing
            // rows, before the rows are processed.
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);

            foreach (TableParam table in block.Table2D.TableParams)
            {
                // Same per-row update as Pattern2, but the block comes from passivityBlockDatas
                // instead of BlockDataFactory.
                SetAttacthData(table, relation, template);
            }
        }

        /// <summary>
        /// 2D设计attachdata数据
        /// </summary>
        /// <param name="attachDataTemplate"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetAttachDataTemplate(List<ParamBase> attachDataTemplate, ComplexLink relation, TemplateBase template)
        {
            ParamBase designatedCh = attachDataTemplate.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CTCorCDCScanModePB = attachDataTemplate.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            // A template lacking either parameter is left unchanged by the overload's null check.
            SetAttacthData(designatedCh, CTCorCDCScanModePB, relation, template);
        }


        /// <summary>
        /// 设置子表attachDATA数据
        /// </summary>
        /// <param name="table"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetAttacthData(TableParam table, ComplexLink relation, TemplateBase template)
        {
            ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            // Both parameters are taken from this row's attached data, so each row is driven only
            // by its own scan mode.
            SetAttacthData(designatedCh, CTCorCDCScanModePB, relation, template);
        }

        /// <summary>
        /// 设置attachDATA数据
        /// </summary>
        /// <param name="designatedCh"></param>
        /// <param name="CTCorCDCScanModePB"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetAttacthData(ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template)
        {
            // Rows or templates lacking either parameter are ignored.
            if (designatedCh == null || CTCorCDCScanModePB == null)
            {
                return;
            }

            //根据扫描模式设置指定信道是否可用
            if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
            {
                //选中为CTC or CDC Selected的情况下，不再处理
                return;
            }

            // Only reached for enabled channels, i.e. scan modes other than "0" and "1".
            SetDesignatedCh(designatedCh, relation, template);
        }

        /// <summary>
        /// 设置designatedCh的range
        /// </summary>
        /// <param name="designatedCh"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void SetDesignatedCh(ParamBase designatedCh, ComplexLink relation, TemplateBase template)
        {
            //找到cps模版中，CTC or CDC Scan List 表格下的扫描列表,布局为0为设定0层，否则为pager
            //通过CDC Scan List表名与0层布局名找到相应的table
            //1.0 找一个指定扫描列表  CTC Scan List 0-ScanList
            BlockData block = null;
            int paramId = 0;
            //2.0 找出 描述信道的ParamBase
            int GpsParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            // The range uses the scan-list rows as they are now, so it is rebuilt on every call.
            GetBlockAndParamId(relation, template, ref block, ref paramId);

            //3.0 找到table、ParamID，设置范围
            SetRange(designatedCh, GetRangeDic(block, paramId, GpsParamId));
        }

        /// <summary>
        /// Both outputs come from the initiative entry with Index 2: its BlockId finds the
        /// scan-list block in the template through BlockDataFactory, and its ParamId names the
        /// column whose values become the range labels.
        /// </summary>
        private void GetBlockAndParamId(ComplexLink relation, TemplateBase template, ref BlockData block, ref int paramId)
        {
            block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == 2).BlockId, template, false);
            paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
        }

        /// <summary>
        /// 通道表增删触发的规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void AppliedPassivityBlockRuleChannelAddOrDel(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //1.0 找到操作的表格
            //根据模版布局索引，找到模版
            BlockData block = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(
                y => y.Index == 0).BlockId);

            //子表下配置规则
            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || block.Table2D.TableParams.Count <= 0)
            { return; }

            int layerId = args.GetBlockId();
            int paramId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            //设计2D结构中attachdata数据
            SetAttachDataTemplate(block.Table2D.AttachDataTemplate, relation, template);

            //2.0 遍历树形结构 假定只用二层 为SYS Channel Selector 表
            foreach (TableParam table in block.Table2D.TableParams)
            {
                // Channel and scan-mode parameters are matched by ID within this row's attached
                // data.
                ParamBase designatedCh = table.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase CTCorCDCScanModePB = table.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

                if(CTCorCDCScanModePB == null || designatedCh == null)
                {
                    continue;
                }

                // Rows in modes 0 or 1 are reset by this call and need no range work.
                if (!SetParamEnable(CTCorCDCScanModePB, designatedCh))
                {
                    continue;
                }
                //3.0 判断是增加还是删除
                //3.1 增加
                if (args is AddRowArgs || args is BatchAddRowArgs)
                {
                    // An added row only extends the choices, so the current value is kept when it
                    // is still a valid key and otherwise falls back to the first key.
                    SetDesignatedCh(designatedCh, relation, template);
                }
                //3.2 删除 
                else if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
                {
                    // A deletion renumbers the scan-list rows, so the stored row number has to be
                    // matched again by its label.
                    ApplideRuleChannelDeleted(designatedCh, CTCorCDCScanModePB, relation, template);
                }
            }
        }
        #endregion

        #region Common Hepler

        /// <summary>
        /// Get Dictionary合集
        /// </summary>
        /// <param name="block">布局</param>
        /// <param name="paramId">参数ID 例如IndicatorColor</param>
        /// <returns></returns>
        private Dictionary<string, string> GetRangeDic(BlockData block,int paramId, int GpsParamId)
        {
            // Keys are 1-based row positions as strings; values are the row's label-column value.
            // Keys are unique, but labels may repeat.
            Dictionary<string, string> range = new Dictionary<string, string>();

            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                // An empty dictionary is returned rather than null, so callers can still apply an
                // empty range.
                return range;
            }

            for (int rowIndex = 0; rowIndex < block.Table.RowParams.Count; rowIndex++)
            {
                if (block.ID == 1)
                {
                    // Only the block whose ID is 1 drops rows whose GPS flag value is "1"; rows in
                    // other blocks are always included.
                    if (block.Table.RowParams[rowIndex].GetParamByParamId(GpsParamId).Value.Equals("1"))
                        continue;
                }
                // Skipped rows leave gaps in the keys: rows A, B, C with B flagged give
                // {"1":"A","3":"C"}.
                range.Add((rowIndex + 1).ToString(), block.Table.RowParams[rowIndex].GetParamByParamId(paramId).Value);
            }
            return range;
        }

        private void SetRange(ParamBase pb, Dictionary<string, string> dic)
        {
            if (dic == null)
            {
                return;
            }
            // An empty dictionary keeps the current value and just clears the choices; otherwise a
            // value that is not a key becomes the first key enumerated.
            if (dic.Count > 0 && !dic.ContainsKey(pb.Value))
            {
                pb.Value = dic.FirstOrDefault().Key.ToString();
            }
            // The value is adjusted before the range is applied, so the parameter never holds an
            // out-of-range value when the range is set.
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="CTCorCDCScanModePB">CTC or CDC Scan Mode PB</param>
        /// <param name="designatedCh">designatedCh范围</param>
        /// <returns></returns>
        private bool SetParamEnable(ParamBase CTCorCDCScanModePB, ParamBase designatedCh)
        {
            // Modes 0 and 1 disable the channel and restore its DefaultValue and default UI type;
            // the return value tells callers whether to build a range.
            if (CTCorCDCScanModePB.Value == ScanTxMode.Selected.ToString("D") || CTCorCDCScanModePB.Value == ScanTxMode.LastActive.ToString("D"))
            {
                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                designatedCh.SetUiType(ParamUiType.Default);
                return false;
            }
            // Any other mode re-enables the channel but leaves its value and UI type for the range
            // step to set.
            designatedCh.Enable = true;
            return true;
        }

        private TableParam GetTableParam(TemplateBase template, ParamBase pb)
        {
            TableParam tableParam = null;
            Table2dParam _2dParam = null;
            // Every store of the parameter's ID is searched.
            List<ParamStore> paramStoreList = template.FindParamStoresByParamId(pb.Id);
            foreach (ParamStore param in paramStoreList)
            {
                // Only stores with exactly two product files are considered, and among them the
                // last file with a non-null Table2D wins.
                if (param.ProductFiles.Count == 2)
                {
                    foreach (var item in param.ProductFiles)
                    {
                        if (item.Table2D != null)
                        {
                            _2dParam = item.Table2D;
                        }
                    }
                }
            }

            if (_2dParam != null)
            {
                // The break only ends the inner loop, so later rows are still scanned and a later
                // UniqueId match would replace an earlier one.
                foreach (TableParam item in _2dParam.TableParams)
                {
                    foreach (ParamBase paramBase in item.AttachedData)
                    {
                        if (paramBase.UniqueId == pb.UniqueId)
                        {
                            tableParam = item;
                            break;
                        }
                    }
                }
            }
            // Null when no two-file store has a 2D table or no row holds the parameter.
            return tableParam;
        }

        /// <summary>
        /// 通道表删除触发规则
        /// </summary>
        /// <param name="designatedCh"></param>
        /// <param name="relation"></param>
        private void ApplideRuleChannelDeleted(ParamBase designatedCh, ParamBase CTCorCDCScanModePB, ComplexLink relation, TemplateBase template = null)
        {
            //1.0 找cps模版中Prior A Dig Designated Channel PB所在表CTC or CDC Scan List，1D
            BlockData block = null;
            int paramId = 0;
            // Uses the same scan-list block and label column as the add path.
            GetBlockAndParamId(relation, template, ref block, ref paramId);

            //2.0 获取CTC or CDC Scan List所有的范围
            int GpsParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            // Built after the deletion, so keys reflect the new row positions.
            Dictionary<string, string> rangeDic = GetRangeDic(block, paramId, GpsParamId);

            //3.1 如果在集合里找不到当前Prior A Dig Designated Channel的值，则CTC or CDC Scan List Mode PB值设为0，
            //并且Prior A Dig Designated Channel PB设置为不可用状态 
            if (!rangeDic.ContainsValue(designatedCh.UiValue))
            {
                // "0" is ScanTxMode.Selected, so later SetParamEnable calls also keep the channel
                // disabled.
                CTCorCDCScanModePB.Value = 0.ToString();

                designatedCh.Enable = false;
                designatedCh.Value = designatedCh.DefaultValue;
                designatedCh.SetUiType(ParamUiType.Default);
                return;
            }

            //3.2 如果Prior A Dig Designated Channel的值在集合里，则给Prior A Dig Designated Channel PB设置范围
            //设置范围 + 设置值（通过键值找到Value）
            designatedCh.Value = rangeDic.FirstOrDefault(x => x.Value == designatedCh.UiValue).Key.ToString();
            // The value is already a key at this point, so SetRange only applies the new choices.
            SetRange(designatedCh, rangeDic);
        }
        #endregion
    }
}
