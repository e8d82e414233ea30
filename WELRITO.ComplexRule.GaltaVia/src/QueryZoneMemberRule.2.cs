/*
 * Filters and decorates the channel candidates offered when adding members to a zone table for
 * VertexRadio products (link type 7008). FilterSource takes several rules in turn. It drops
 * channels carrying the GroupCallHang-index param when the DirectModeControl value exceeds 65023.
 * It then drops digital or analog channels according to the model and the tone-set settings in
 * block 902, and finally drops channels already held by another row of the current table.
 * ChangeRowData makes the index cell of each row typed "255" show a localized "None".
 * GetNoneChannelSourceItems builds a single "None" candidate using the lowest index not yet taken
 * by a None row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 
    /// </summary>
    public class QueryZoneMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// None信道的类型值
        /// </summary>
        private string _noneChannelTypeValue = "255";

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 7008;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.VertexRadio;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        protected override List<CanUseItem> FilterSource(
            TemplateBase template, ComplexLink relation,
            QueryTableDataArgs args, List<CanUseItem> source)
        {
            TableParam table = args.CurrentTable;
            // 去掉当前已经使用的项目
            RowItemParam row = args.CurrentRow;
            List<RowItemParam> pList = table.RowParams.ToList();
            if (row != null)
            {
                // The edited row is left out of the used set, so the channel it already holds
                // remains selectable.
                pList = table.RowParams.Except(new List<RowItemParam>{ row } ).ToList();
            }
            // The first virtual param of each row records the type and index of the channel that
            // row holds. The query is deferred, so it is re-run for every candidate in the final
            // filter.
            IEnumerable<VirtualParam> usedRelatedRows
                = pList.Select(x => x.GetVirtualParamList().FirstOrDefault());


            //首先判断数字信道逻辑是否存在，且数值大于65023
            InitiativeParam ConditionParam = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)QuerChannelMemberRuleIndex.DirectModeControl);
            // The DirectModeControl value is found in the template by its param id; its UiValue
            // feeds the numeric test below.
            List<int> ConditionParamIdList = new List<int> { ConditionParam.ParamId };
            var ConditionParamList = template.FindParamBase(ConditionParamIdList);
            InitiativeParam DigitalChannelType = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)QuerChannelMemberRuleIndex.DigitalChannelType);
            InitiativeParam AnalogChannelType = relation.InitiativeParamCollection.FirstOrDefault(
                x => x.Index == (int)QuerChannelMemberRuleIndex.AnalogChannelType);
            InitiativeParam XPTChannelType = relation.InitiativeParamCollection.FirstOrDefault(
                  x => x.Index == (int)QuerChannelMemberRuleIndex.GroupCallHang);
            InitiativeParam QuickGPS = relation.InitiativeParamCollection.FirstOrDefault(
                  x => x.Index == (int)QuerChannelMemberRuleIndex.QuickGPS);

            /// <summary>
            /// 要求：不使用XPT信道按钮功能的信道时，DMR Channel Zone中不能出现带有G/T标记的数字信道
            /// 加了一个新条件，就是数值大于65023
            /// </summary>
            int intVal = 0;
            //校验是否非法数字
            if (int.TryParse(ConditionParamList.FirstOrDefault().UiValue, out intVal))
            {
                // A non-numeric value leaves every candidate. For example, 65024 removes every
                // candidate carrying the GroupCallHang-index param, while 65023 removes none.
                if (intVal > 65023) 
                {
                 source.RemoveAll(x => x.SourceItem.GetParamByParamId(XPTChannelType.ParamId) != null);
                }
            }

            ///Hp2Plus5.4.3版本增加了按键选择的“Tone Set Selection Mode”的参数需求
            ///在添加Zone Member地方的过滤条件发生变化要求是
            ///Tone Set Selectin Mode=Auto Selection 且  Tone Set Selection= HP3 Auto Channel Group 时
            ///只能选择Digital Channel不能选择Analog Channel
            BlockData blockData902=DataManager.BlockDataFactory.Instance
                .FindBlockData(902, template, false);
            // Tone set selection mode and tone set selection are read from block 902 as params
            // 6645 and 6646.
            ParamBase ToneSetSelectionMode902 = blockData902.Params
                .FirstOrDefault(m => m.Id == 6645);
            ParamBase ToneSetSelection902 = blockData902.Params
                .FirstOrDefault(m => m.Id == 6646);
            bool isPureDigital = false;
            bool isPureAnalog = false;
            // Mode "0" with selection "1" sets isPureAnalog, which the filter uses to drop digital
            // channels. Mode "1" sets isPureDigital, which drops analog channels. Any other
            // combination leaves both kinds.
            if (ToneSetSelectionMode902.Value == "0")
            {
                if (ToneSetSelection902.Value == "1")
                {
                    isPureAnalog = true;
                }
            }
            else if (ToneSetSelectionMode902.Value == "1")
            {
                isPureDigital = true;
            }

            /// <summary>
            /// 要求：DMR Channel Zone工具条中添加数字信道时，使用无选项大于1的XPT信道的信道不显示
            /// 要求：使用QUICK GPS按键功能的信道不在Channel Zone工具条中的添加数字信道项目中显示
            /// </summary>
            if (source != null && source.Any())
            {
                source = source.Where(x => {

                    // A missing type config maps to id -1 rather than dereferencing null.
                    int digitalId = DigitalChannelType == null ? -1 : DigitalChannelType.ParamId;
                    int analogId = AnalogChannelType == null ? -1 : AnalogChannelType.ParamId;

                    // The channel kind is decided by which param the item carries. Digital is
                    // tested first, so an item carrying both is handled as digital.
                    if (x.SourceItem.GetParamByParamId(digitalId) != null)
                    {
                        // On models IsHP2 accepts, every digital candidate is dropped.
                        if (IsHP2(template.ModelNumber))
                        {
                            return false;
                        }

                        // A digital channel whose QuickGPS param value is "1" is not offered.
                        if (x.SourceItem.GetParamByParamId(QuickGPS.ParamId).Value == "1")
                        {
                            return false;
                        }

                        /*仅存在模拟对讲时 */
                        if (isPureAnalog)
                        {
                            return false;   // 不支持模拟的信道
                        }
                    }
                    else if (x.SourceItem.GetParamByParamId(analogId) != null)
                    {
                        if (isPureDigital)
                        {
                            return false;   // 不支持数字的信道
                        }
                    }

                    // A candidate is dropped when another row holds its index and that row has
                    // either no type param or the same type. For example, a row typed "1" at index
                    // "3" excludes only type "1", index "3", whereas an untyped row at index "3"
                    // excludes index "3" of every type.
                    return !usedRelatedRows.Any(
                        p => (p.TypePb == null || (p.TypePb != null && p.TypePb.Value == x.Type))
                        && (p.IndexPb != null && p.IndexPb.Value == x.Index));
                }).ToList();
            }
            return source;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sourceRows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args,
            List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> rows = base.ChangeRowData(args, sourceRows, template, relation);
            // The localized "None" label is looked up once and reused for every matching row.
            string noneName = LanguagePackage.FindKey("None");
            InitiativeParam zoneChannelIndexConfig = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == (int)QuerChannelMemberRuleIndex.ZoneChannelIndex);
            InitiativeParam zoneChannelTypeConfig = relation.InitiativeParamCollection
                 .FirstOrDefault(x => x.Index == (int)QuerChannelMemberRuleIndex.ZoneChannelType);

            foreach (RowItemParam item in rows)
            {
                ParamBase zoneChannelType = item.GetParamByParamId(zoneChannelTypeConfig.ParamId);
                // Type "255" marks a None slot. Its index cell gets a one-entry range mapping the
                // stored index to "None", such as {"2": "None"}, and is shown as a language item,
                // so the cell displays "None" instead of a number.
                if (zoneChannelType.Value == _noneChannelTypeValue)
                {
                    ParamBase zoneChannelIndex = item.GetParamByParamId(
                        zoneChannelIndexConfig.ParamId);
                    Dictionary<string, string> other = new Dictionary<string, string>();
                    other[zoneChannelIndex.Value] = noneName;
                    zoneChannelIndex.SetRange(other, true);
                    zoneChannelIndex.SetUiType(ParamUiType.LanguageItems);
                }
            }
            return rows;
        }

        /// <summary>
        /// 获取None信道的可用项
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private List<CanUseItem> GetNoneChannelSourceItems(TemplateBase template, ComplexLink relation,
            QueryTableDataArgs args)
        {
            List<CanUseItem> source = new List<CanUseItem>();
            if (template == null || relation == null || args == null || args.CurrentTable == null)
            {
                // Any missing input yields an empty list instead of an exception.
                return source;
            }

            InitiativeParam zoneChannelIndexConfig = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == (int)QuerChannelMemberRuleIndex.ZoneChannelIndex);
            InitiativeParam zoneChannelTypeConfig = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == (int)QuerChannelMemberRuleIndex.ZoneChannelType);

            if (zoneChannelIndexConfig == null || zoneChannelTypeConfig == null)
            {
                return source;
            }

            // A candidate is produced only when the table being edited is the block that holds the
            // zone channel index.
            if (args.CurrentTable.BlockID != zoneChannelIndexConfig.BlockId)
            {
                return source;
            }

            // Only rows already typed "255" count toward the taken None indexes.
            IEnumerable<RowItemParam> rows = args.CurrentTable.RowParams.Where(
                r => r.GetParamByParamId(zoneChannelTypeConfig.ParamId).Value == _noneChannelTypeValue);
            IEnumerable<int> usedIndexes = rows.Select(
                p => Int32.Parse(p.GetParamByParamId(zoneChannelIndexConfig.ParamId).Value));
            int index = 0;
            // The search takes the smallest non-negative index not yet used. For example, taken
            // indexes 0, 1 and 3 give 2.
            while (usedIndexes.Contains(index))
            {
                index++;
            }

            CanUseItem item = new CanUseItem();
            item.Index = index.ToString();
            item.Type = _noneChannelTypeValue;
            // A None candidate has no source item behind it; only its Index, Type and display
            // Value are set.
            item.SourceItem = null;
            item.Value = LanguagePackage.FindKey("None");
            source.Add(item);

            return source;
        }

        /// <summary>
        /// 判是否是hp2的机型
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        private bool IsHP2(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                // A null or empty model number is never treated as HP2.
                return false;
            }
            // A model is treated as HP2 only when its sixth character is 'A'.
            if (modelNumber[5] == 'A')
            {
                return true;
            }

            return false;
        }
    }
}
