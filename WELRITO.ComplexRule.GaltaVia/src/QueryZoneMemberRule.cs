/*
 * Link rule of type 7008 for the DMRZone product type that decides which channels may be offered
 * as zone members and how they display. FilterSource drops XPT channels when the digital key value
 * exceeds 65023 and reads the pure digital and pure analog switches from block 902. It then
 * rejects digital or analog candidates by model, Quick GPS flag, table Tag text and zone type, and
 * removes channels already referenced by other rows. ChangeRowData shows rows of channel type
 * "255" as the localised None text, and GetNoneChannelSourceItems builds one None candidate at the
 * lowest free index.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Special;
using System;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    public class QueryZoneMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7008;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMRZone;
        }

        /// <summary>
        /// 在root的Zone Member中，删掉已经在use的channel
        /// </summary>
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation,
            QueryTableDataArgs args, List<CanUseItem> source)
        {
            // 在公众网/远距离类型的Zone中，不允许添加数字通道和模拟通道
            var currentTable = args.CurrentTable;
            var currentRow = args.CurrentRow;
            // The rows used for the duplicate check are all zone rows except the one being edited,
            // so the channel already in that row stays selectable.
            var currentRows = currentTable.RowParams.ToList();
            if (currentRow != null)
            {
                currentRows = currentTable.RowParams.Except(new List<RowItemParam>() { currentRow }).ToList();
            }
            // currentRows 除了当前row的所有其他行。
            var curRelatedRows = currentRows.Select(x => x.GetVirtualParamList().FirstOrDefault());
            //PB:Digital, Analog, XPT based IP Site Connect, Quick GPS
            var digitalKeyParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            // The relation entry with Index 6 supplies the digital key parameter id, which is
            // resolved to its parameter in the template.
            List<int> paramIds = new List<int>() { digitalKeyParam.ParamId };
            // 由于Digital Key，和自动添加的Analog Key集成在一起了，所以对应的只保留PB:Digital。
            ICollection<ParamBase> digParam = template.FindParamBase(paramIds);
            //PB:Digital Channel Type, PB:Analog Channel Type
            var digitalChannelTypeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var analogChannelTypeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            var xptChannelTypeParaam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            var quickGPSParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //如果digital key值大于65023，无法使用XPT信道类型
            int digValue;
            // Only the first found parameter is parsed; a non-numeric value keeps XPT channels,
            // while a value such as 65024 removes every candidate carrying the XPT channel type
            // parameter.
            if (Int32.TryParse(digParam.FirstOrDefault().UiValue, out digValue) && digValue > 65023)
            {
                source.RemoveAll(x => x.SourceItem.GetParamByParamId(xptChannelTypeParaam.ParamId) != null);
            }

            // 检查Pure Digital和Pure Analog功能来决定Zone里数字通道和模拟通道是否可以存在
            // 功能完整版，检查了Menu Layout的勾选配置，但是不能这样做。因为如果Memu Layout不可见的话，
            // 可能对应功能的勾选会是Uncheck。但是这也组织不了我们添加信道
            var block = DataManager.BlockDataFactory.Instance.FindBlockData(902, template, false);
            ParamBase DigitalOff = block.Params.FirstOrDefault(m => m.Id == 6645);
            ParamBase AnalogOff = block.Params.FirstOrDefault(m => m.Id == 6646);
            bool isPureDigital = false, isPureAnalog = false;
            // DigitalOff "1" sets pure digital, DigitalOff "0" with AnalogOff "1" sets pure
            // analog, both "0" leaves both kinds allowed, and any other values set neither flag.
            if (DigitalOff.Value == "0") //数字功能可用
            {
                if (AnalogOff.Value == "1") //模拟功能禁用
                {
                    isPureAnalog = true;//纯模拟功能
                }
                else if (AnalogOff.Value == "0")//模拟功能可用
                {
                    //单时隙双时隙通道
                }
            }
            else if (DigitalOff.Value == "1") //数字功能禁用
            {
                isPureDigital = true; //纯数字功能
            }
            string zoneTypeValue = string.Empty;
            // The zone type is read from attached parameter 6908 only for block 7; otherwise it
            // stays empty and the S35 zone-type checks below never match.
            if (args.CurrentTable.BlockID == 7)
            {
                ParamBase zonType = args.CurrentTable.AttachedData.FirstOrDefault(m => m.Id == 6908);
                if (zonType != null)
                {
                    zoneTypeValue = zonType.Value;
                }
            }

            if (source != null && source.Any())
            {
                // Each candidate is classed by which channel type parameter its source item
                // carries, digital first, so an item with both counts as digital. Candidates of
                // neither type skip the type rules. Every survivor is then dropped if another zone
                // row's first virtual parameter has the same Index and either no type or the same
                // Type.
                source = source.Where(x =>
                {
                    //如果是数字
                    int digitalKey = digitalChannelTypeParam == null ? -1 : digitalChannelTypeParam.ParamId;
                    int analogKey = analogChannelTypeParam == null ? -1 : analogChannelTypeParam.ParamId;
                    // Digital candidates are rejected on HP2 models, when their Quick GPS flag is
                    // "1", in pure analog mode, when the Tag is 自定义信道 A, or 自定义信道 D with an index
                    // below 41 (40 dropped, 41 kept). They are also rejected when the Tag contains
                    // 公众 or 远距离, and in an S35 block 7 zone of type "1".
                    if (x.SourceItem.GetParamByParamId(digitalKey) != null)
                    {
                        // HP2机型的Zone中无法选择数字通道
                        if (IsHP2(template.ModelNumber)) return false;
                        // Quick GPS信道不能选择
                        if (x.SourceItem.GetParamByParamId(quickGPSParam.ParamId).Value == "1") return false;
                        // 如果选择纯模拟功能，则无法选择数字通道
                        // 如果自定义界面中是模拟，则无法选择数字通道
                        // 如果类型是公众网，则无法选择数字通道
                        // 如果类型是Long Range，则无法选择数字通道
                        if (isPureAnalog || currentTable.Tag != null && (currentTable.Tag.ToString() == "自定义信道 A" ||
                            currentTable.Tag.ToString() == "自定义信道 D" && Convert.ToInt32(x.Index) < 41)) return false;
                        var tag = currentTable.Tag?.ToString();
                        if (tag != null)
                        {
                            if (tag.Contains("公众") || tag.Contains("远距离")) return false;
                        }
                        if (ModelNumberHelper.IsS35(template.ModelNumber) && args.CurrentTable.BlockID == 7 && zoneTypeValue == "1") // 模拟Zone 不需要选择数字通道
                        {
                            return false;
                        }
                    }
                    // 如果可以选择，则需要加入某些控制
                    // 如果是模拟
                    else if (x.SourceItem.GetParamByParamId(analogKey) != null)
                    {

                        // 如果选择纯数字功能，则无法选择模拟通道
                        // 如果自定义界面中是数字，则无法选择模拟通道
                        // 如果类型是公众网，则无法选择模拟通道
                        // 如果类型是Long Range，则无法选择模拟通道
                        if (isPureDigital || currentTable.Tag != null && (currentTable.Tag.ToString() == "自定义信道 D" ||
                            currentTable.Tag.ToString() == "自定义信道 A" && Convert.ToInt32(x.Index) < 41)) return false;
                        // The analog branch mirrors the digital one with the two custom tags
                        // swapped, pure digital mode instead of pure analog, and zone type "0"
                        // instead of "1"; it has no model or Quick GPS check.
                        var tag = currentTable.Tag?.ToString();
                        if (tag != null)
                        {
                            if (tag.Contains("公众") || tag.Contains("远距离")) return false;
                        }
                        if (ModelNumberHelper.IsS35(template.ModelNumber) && args.CurrentTable.BlockID == 7 && zoneTypeValue == "0") // 数字Zone 不需要选择模拟通道
                        {
                            return false;
                        }
                    }
                    //如果不符合这些条件，只要当前已有通道和这些通道不一致即可
                    return !curRelatedRows.Any(p => (
                        //过滤IDA,为了i+的过滤需求
                        (p.TypePb == null) || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index));
                }).ToList();
            }
            // A null or empty source is returned as it came.
            return source;
        }

        /// <summary>
        /// After the base conversion, each row whose channel type parameter (relation Index 1)
        /// equals "255" gets changes to its alias parameter (relation Index 0). The alias receives
        /// a one-entry range mapping its current value to the localised None text and is switched
        /// to NumberEdit, so the row displays as None.
        /// </summary>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args, List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> sourceRowItems = base.ChangeRowData(args, sourceRows, template, relation);
            //如果通道类型是None,则将该通道的Alias变成None
            var noneDescription = LanguagePackage.FindKey("None");
            var channelAliasInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var channelTypeInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            foreach (RowItemParam rowitemparam in sourceRowItems)
            {
                if (rowitemparam.GetParamByParamId(channelTypeInitiativeParam.ParamId).Value != _noneChannelTypeValue)
                {
                    continue;
                }
                ParamBase channeAlias = rowitemparam.GetParamByParamId(channelAliasInitiativeParam.ParamId);
                channeAlias.SetRange(new Dictionary<string, string> { { channeAlias.Value, noneDescription } }, true);
                channeAlias.SetUiType(ParamUiType.NumberEdit);
            }
            return sourceRowItems;
        }

        /// <summary>
        /// none通道要全部加到末尾
        /// </summary>
        private List<CanUseItem> GetNoneChannelSourceItems(TemplateBase template, ComplexLink relation,
            QueryTableDataArgs args)
        {
            List<CanUseItem> noneChannelSourceItems = new List<CanUseItem>();
            // Any null input, a missing Index 0 or Index 1 relation entry, or a current table from
            // another block yields an empty list.
            if (template == null || relation == null || args == null || args.CurrentTable == null)
            {
                return noneChannelSourceItems;
            }
            var zoneChannelIndexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var zoneChannelTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (zoneChannelIndexConfig == null || zoneChannelTypeConfig == null)
            {
                return noneChannelSourceItems;
            }
            if (args.CurrentTable.BlockID != zoneChannelIndexConfig.BlockId)
            {
                return noneChannelSourceItems;
            }
            var allNoneChannelRows = args.CurrentTable.RowParams
                .Where(r => r.GetParamByParamId(zoneChannelTypeConfig.ParamId).Value == _noneChannelTypeValue);
            var noneChannelIndexes =
                allNoneChannelRows.Select(p => int.Parse(p.GetParamByParamId(zoneChannelIndexConfig.ParamId).Value));
            // Picks the smallest non-negative index not held by an existing None row; for example,
            // None rows at 0, 1 and 3 give index 2.
            int tempNoneChannelIndex = 0;
            while (noneChannelIndexes.Contains(tempNoneChannelIndex))
            {
                tempNoneChannelIndex++;
            }

            //创建“None”通道
            CanUseItem noneChannel = new CanUseItem();
            noneChannel.Index = tempNoneChannelIndex.ToString();
            noneChannel.Type = _noneChannelTypeValue;
            // The None candidate has no source item, only its Index, Type "255" and the localised
            // None text as Value.
            noneChannel.SourceItem = null;
            noneChannel.Value = LanguagePackage.FindKey("None");
            noneChannelSourceItems.Add(noneChannel);
            return noneChannelSourceItems;
        }


        /// <summary>
        /// Channel type value marking a None channel, compared as a string against parameter
        /// values.
        /// </summary>
        private string _noneChannelTypeValue = "255";


        /// <summary>
        /// Treats a model number as HP2 when its sixth character is 'A'; null or empty gives false.
        /// </summary>
        private bool IsHP2(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }
            if (modelNumber[5] == 'A')
            {
                return true;
            }
            return false;
        }
    }
}
