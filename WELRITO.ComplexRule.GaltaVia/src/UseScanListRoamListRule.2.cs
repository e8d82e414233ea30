/*
 * Links a per-row "use scan list / roam list" selector to a list-number parameter and a cruise
 * channel parameter. The option lists come from the scan-list and roam-list blocks (initiative
 * parameters 1 and 2), and GetDictionary builds each one as a 1-based index-to-name map headed by
 * a "0" None entry. Depending on the arguments, either the one changed row or every row of the
 * initiative block, data template included, has its list number re-bound to the chosen list. When
 * the number ends up "0", the cruise channel is zeroed and disabled. RulePattern decides whether
 * list numbers are first re-matched by display name.
 */
namespace WELRITO.ComplexRule
{
    using DataManager;
    using DotNet.Language;
    using Linkages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 使用扫描列表/巡游列表规则.
    /// </summary>
    public class UseScanListRoamListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key "0" means None in every option list and is the reset value for both the list number
        /// and the cruise channel.
        /// </summary>
        private const int DefaultValue = 0;
        /// <summary>
        /// Parameter ids compared with the id of the changed parameter in SetRange. GetDictionary
        /// declares locals with the same names, which hide these fields there.
        /// </summary>
        private const int scanTypeId = 1186;
        private const int designatedCHChTypeId = 1191;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.UNA;
        }

        public override int GetLinkType()
        {
            return 2006;
        }

        /// <summary>
        /// Value edits use pattern 0, so SetRange does not re-match the list number by name.
        /// </summary>
        public override void CalculateRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            this.RulePattern = DefaultValue;
        }

        public override void CalculateTableRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs e)
        {
            this.RulePattern = DefaultValue;
            // Pattern 1 is set unless both relation and e are null, and it turns on name-based
            // re-matching in SetRange for table updates.
            if ((relation != null) || (e != null))
            {
                this.RulePattern = 1;
            }
        }

        /// <summary>
        /// 指定数据关系的被动数据关系规则.
        /// </summary>
        /// <param name="initiativeParamBases">待检查的参数.</param>
        /// <param name="passivityBlockDatas">待关联的参数块集合.</param>
        /// <param name="relation">数据关系.</param>
        /// <param name="args">参数源参数.</param>
        /// <param name="template">模板.</param>
        /// <returns>应用规则后的被动模块数据块集合.</returns>
        protected override ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Unlike the parameter rule, this does not require passivity data and always works
            // over the whole initiative table.
            if (initiativeParamBases == null || relation == null || !initiativeParamBases.Any())
            {
                return null;
            }

            //// 获取扫描和巡游信息
            var dicScanList = GetDictionary(relation.InitiativeParamCollection[1].BlockId, relation, template);
            var dicRoamList = GetDictionary(relation.InitiativeParamCollection[2].BlockId, relation, template);

            // Returns a one-element list holding the initiative block, which SetParamBaseRange
            // modifies in place.
            return this.SetParamBaseRange(relation, dicScanList, dicRoamList, template, args);
        }

        /// <summary>
        /// 指定数据关系的被动数据关系规则.
        /// </summary>
        /// <param name="initiativeParamBases">待检查的参数.</param>
        /// <param name="passivityParamBases">待关联的参数集合.</param>
        /// <param name="relation">数据关系.</param>
        /// <param name="args">参数源参数.</param>
        /// <param name="template">模板.</param>
        /// <returns>应用规则后的被动参数集合.</returns>
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            //// 获取扫描和巡游信息
            var dicScanList = GetDictionary(relation.InitiativeParamCollection[1].BlockId, relation, template);
            var dicRoamList = GetDictionary(relation.InitiativeParamCollection[2].BlockId, relation, template);

            // A row change touches only the row that raised it; any other source re-binds every
            // row of the table.
            if (args is CommonBase.BaseDefine.RowValueChangedArgs)
            {
                this.SetParamBaseRangePb(relation, dicScanList, dicRoamList, (args as CommonBase.BaseDefine.RowValueChangedArgs).CurrentRow, args);
                // The returned collection is the input one, since the edits land on the row
                // parameters found through the relation.
                return passivityParamBases;
            }
            else
            {
                this.SetParamBaseRange(relation, dicScanList, dicRoamList, template, args);
                return passivityParamBases;
            }
        }

        /// <summary>
        /// 设置是否使用扫描列表和巡游列表后的列表.
        /// </summary>
        /// <param name="relation">参数关系.</param>
        /// <param name="dicScanList">扫描列表.</param>
        /// <param name="dicRoamList">巡游列表.</param>
        /// <param name="row">row.</param>
        /// <param name="args">BaseSourceArgs.</param>
        private void SetParamBaseRangePb(WELRITO.Config.ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, WELRITO.Data.BusinessData.RowItemParam row, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            // Fallback range offered when neither list is selected, so the list number can only be
            // None.
            Dictionary<string, string> dicNone = new Dictionary<string, string>();
            dicNone.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            var useScanListPB = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
            if (useScanListPB == null)
            {
                return;
            }

            var scanListNumberPB = row.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
            if (scanListNumberPB == null)
            {
                return;
            }

            CommonBase.BaseDefine.RowValueChangedArgs valueChangedArgs = args as CommonBase.BaseDefine.RowValueChangedArgs;

            // When the selector itself changed, the list number is cleared first so that a number
            // picked from the other list does not carry over into the new one.
            if (valueChangedArgs.ParamId == relation.InitiativeParamCollection[0].ParamId)
            {
                scanListNumberPB.SetRamValue("0", false);
            }

            // Selector values: "1" is scan list, "2" is roam list, and anything else means no
            // list.
            if (useScanListPB.Value == "1")
            {
                // 如果为使用扫描列表(1)，则给被动关系参数设置扫描列表.
                this.SetRange(scanListNumberPB, dicScanList, useScanListPB, args);
            }
            else if (useScanListPB.Value == "2")
            {
                // 如果为使用巡游列表(2)，则给被动关系参数设置巡游列表.
                this.SetRange(scanListNumberPB, dicRoamList, useScanListPB, args);
            }
            else
            {
                scanListNumberPB.Value = DefaultValue.ToString();
                scanListNumberPB.SetRange(dicNone, true);
            }

            //// 如果未使用扫描列表，则巡航点CH激活关闭
            if (scanListNumberPB.Value == "0")
            {
                var cruiseCH = row.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
                cruiseCH.Value = DefaultValue.ToString();
                cruiseCH.Enable = false;
            }
        }

        private List<WELRITO.Data.BlockData> SetParamBaseRange(WELRITO.Config.ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, WELRITO.Data.BusinessData.TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            Dictionary<string, string> dicNone = new Dictionary<string, string>();
            dicNone.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // Rows of this block carry both the selector (initiative parameter 0) and the list
            // number (passivity parameter 0).
            var blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (blockData != null && blockData.Table != null && blockData.Table.RowParams != null)
            {
                var rowParams = new List<WELRITO.Data.BusinessData.RowItemParam>();
                // The data template is processed along with the real rows, so rows created from it
                // start with a matching range.
                rowParams.Add(blockData.Table.DataTemplate);
                rowParams.AddRange(blockData.Table.RowParams);
                foreach (var configrow in rowParams)
                {
                    // Null rows, and rows lacking either parameter, are skipped without ending the
                    // loop.
                    if (configrow != null)
                    {
                        var useScanListPB = configrow.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (useScanListPB == null)
                        {
                            continue;
                        }

                        var scanListNumberPB = configrow.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
                        if (scanListNumberPB == null)
                        {
                            continue;
                        }

                        if (useScanListPB.Value == "1")
                        {
                            // 如果为使用扫描列表(1)，则给被动关系参数设置扫描列表.
                            this.SetRange(scanListNumberPB, dicScanList, useScanListPB, args);
                        }
                        else if (useScanListPB.Value == "2")
                        {
                            // 如果为使用巡游列表(2)，则给被动关系参数设置巡游列表.
                            this.SetRange(scanListNumberPB, dicRoamList, useScanListPB, args);
                        }
                        else
                        {
                            scanListNumberPB.Value = DefaultValue.ToString();
                            scanListNumberPB.SetRange(dicNone, true);
                        }

                        //// 如果未使用扫描列表，则巡航点CH激活关闭
                        if (scanListNumberPB.Value == "0")
                        {
                            var cruiseCH = configrow.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
                            cruiseCH.Value = DefaultValue.ToString();
                            cruiseCH.Enable = false;
                        }
                    }
                }
            }

            // blockData may be null here, in which case the list holds a single null entry.
            return new List<WELRITO.Data.BlockData> { blockData };
        }

        /// <summary>
        ///  设置是否使用扫描列表和巡游列表后的列表.
        /// </summary>
        /// <param name="pb">被动参数.</param>
        /// <param name="dic">需要绑定的列表.</param>
        /// <param name="useScanRoamPB">使用扫描/巡游参数.</param>
        /// <param name="args">BaseSourceArgs.</param>
        private void SetRange(WELRITO.Data.BusinessData.ParamBase pb, Dictionary<string, string> dic, WELRITO.Data.BusinessData.ParamBase useScanRoamPB, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            string keyExist;
            // Pattern 1 keeps the same named list selected when the numbering shifts, by looking
            // the key up through the parameter's display text. Example: UiValue "B" with dic
            // {"0":None,"1":"A","3":"B"} gives "3", and an unknown name gives "0". With duplicate
            // names, the first matching entry wins.
            if (this.RulePattern == 1)
            {
                keyExist = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : "0";
                pb.SetRamValue(keyExist, false);
            }

            // For scan lists in a common-set update, a change to parameter 1186 or 1191 re-matches
            // the number by display name in the same way as above.
            if (useScanRoamPB.Value.Equals("1") && args != null && args.Source == CommonBase.BaseDefine.UpdateSource.CommonSet)
            {
                var valueChangedArgs = args as CommonBase.BaseDefine.ValueChangedArgs;

                if (valueChangedArgs.CurrentParamBase.Id == scanTypeId)
                {
                    keyExist = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : "0";
                    pb.SetRamValue(keyExist, false);
                }

                if (valueChangedArgs.CurrentParamBase.Id == designatedCHChTypeId)
                {
                    keyExist = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : "0";
                    pb.SetRamValue(keyExist, false);
                }
            }

            //// 判断巡游列表数量, 若经关联后，超过范围，将自动选择None
            if (useScanRoamPB.Value.Equals("2") && !dic.ContainsKey(pb.Value))
            {
                pb.Value = DefaultValue.ToString();
            }

            // The dictionary becomes the parameter's selectable range only after its value has
            // been adjusted.
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// 获取详细列表.
        /// </summary>
        /// <param name="blockId">ref blockId.</param>
        /// <param name="relation">数据关系.</param>
        /// <param name="template">BlockDataTemplate.</param>
        /// <returns>列表.</returns>
        private Dictionary<string, string> GetDictionary(int blockId, WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // Example: tables named A, empty and B give {"0":None,"1":A,"3":B}. Keys are 1-based
            // table positions, so skipped tables leave gaps, and key "0" never clashes with them.
            var dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));//// None 0

            //// 扫描列表的BlockId
            int scanListBlockId = relation.InitiativeParamCollection[1].BlockId;

            //// 扫描列表类型参数ID
            int scanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;

            //// 扫描列表激活参数ID
            int designatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;

            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (blockData != null && blockData.Table2D != null && blockData.Table2D.TableParams != null)
            {
                for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
                {
                    string dicValue = blockData.Table2D.TableParams[i].Name;

                    if (string.IsNullOrEmpty(dicValue))
                    {
                        continue;
                    }

                    var attachedData = blockData.Table2D.TableParams[i].AttachedData;
                    var scanTypePb = attachedData.FirstOrDefault(x => x.Id == scanTypeId);
                    var designatedCHChTypePb = attachedData.FirstOrDefault(x => x.Id == designatedCHChTypeId);

                    // A scan list is left out when either its scan type or its designated channel
                    // type attached value is "1". For any other block the condition is true at
                    // once, so every named table is added.
                    if ((blockId != scanListBlockId) || ((scanTypePb == null || !scanTypePb.Value.Equals("1")) && (designatedCHChTypePb == null || !designatedCHChTypePb.Value.Equals("1"))))
                    {
                        if (!dic.ContainsKey((i + 1).ToString()))
                        {
                            dic.Add((i + 1).ToString(), dicValue);
                        }
                    }
                }
            }

            return dic;
        }
    }
}
