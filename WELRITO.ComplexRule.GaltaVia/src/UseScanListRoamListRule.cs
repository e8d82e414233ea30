/*
 * Fills a per-row list selector from one of two other blocks, chosen by a mode parameter in the
 * same row. Entries of the scan block (initiative entry 1) and the roam block (initiative entry 2)
 * become key/name dictionaries headed by a "0" None option. Mode "1" uses the scan dictionary,
 * mode "2" the roam dictionary, and any other mode leaves only None. Whenever the selector ends at
 * "0", a second passive parameter is zeroed and disabled. RulePattern, set by the two Calculate
 * methods, decides whether a selection is re-matched by its list name.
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
    public class UseScanListRoamListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key "0" is the None entry and also the reset value for both passive parameters.
        /// </summary>
        private const int DefaultValue = 0;

        /// <summary>
        /// Ids compared with the changed parameter in SetRange; GetDictionary reads its own ids
        /// from the relation instead.
        /// </summary>
        private const int scanTypeId = 1186;
        private const int designatedCHChTypeId = 1191;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        public override int GetLinkType()
        {
            return 2006;
        }

        /// <summary>
        /// Row and column changes use pattern 0, so SetRange does not re-match values by name.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            //行列条件下
            base.RulePattern = DefaultValue;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            //2D条件下
            base.RulePattern = DefaultValue;
            // Pattern 1 is chosen whenever either argument is non-null, so it stays 0 only when
            // both are null.
            if (relation != null || e != null)
            {
                base.RulePattern = 1;
            }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // This path does not check the passive blocks; it works on the block of initiative
            // entry 0 and returns it.
            if (initiativeParamBases == null || relation == null || initiativeParamBases.Any() == false)
                return null;
            // Entry 1 of the initiative collection names the scan block and entry 2 the roam
            // block; GetDictionary filters entries only for the scan block.
            var dictionaryScanList = GetDictionary(relation.InitiativeParamCollection[1].BlockId, relation, template);
            var dictionaryRoamList = GetDictionary(relation.InitiativeParamCollection[2].BlockId, relation, template);
            return SetParamBaseRange(relation, dictionaryScanList, dictionaryRoamList, template, args);
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false ||
                passivityParamBases.Any() == false)
                return null;
            var dictionaryScanList = GetDictionary(relation.InitiativeParamCollection[1].BlockId, relation, template);
            var dictionaryRoamList = GetDictionary(relation.InitiativeParamCollection[2].BlockId, relation, template);
            // A single row change touches only that row; any other source reapplies ranges to
            // every row of the block.
            if (args is RowValueChangedArgs)
            {
                SetParamBaseRangePb(relation, dictionaryScanList, dictionaryRoamList, (args as RowValueChangedArgs).CurrentRow, args);
            }
            else
            {
                SetParamBaseRange(relation, dictionaryScanList, dictionaryRoamList, template, args);
            }
            return passivityParamBases;
        }

        private void SetParamBaseRangePb(ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, RowItemParam row, BaseSourceArgs args)
        {
            // Option set holding only None, used when the mode is neither "1" nor "2".
            Dictionary<string, string> dicReset = new Dictionary<string, string>();
            dicReset.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var useScanRoamPb = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);

            if (useScanRoamPb == null)
                return;
            var designatedScanList = row.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);

            if (designatedScanList == null)
                return;

            // When the change came from the mode parameter itself, the selector is first reset to
            // "0" through SetRamValue before the new range is applied.
            if ((args as RowValueChangedArgs).ParamId == relation.InitiativeParamCollection[0].ParamId)
                designatedScanList.SetRamValue("0", false);
            if (useScanRoamPb.Value == "1")
            {
                SetRange(designatedScanList, dicScanList, useScanRoamPb, args);
            }
            else if (useScanRoamPb.Value == "2")
            {
                SetRange(designatedScanList, dicRoamList, useScanRoamPb, args);
            }
            else
            {
                designatedScanList.Value = "0";
                designatedScanList.SetRange(dicReset, true);
            }
            // A selector at "0" means no list, so the dependent parameter (passive entry 1) is set
            // to 0 and disabled.
            if (designatedScanList.Value == "0")
            {
                var pb = row.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
                pb.Value = DefaultValue.ToString();
                pb.Enable = false;
            }
        }

        /// <summary>
        /// Applies the same mode logic as SetParamBaseRangePb to every row of the block of
        /// initiative entry 0, but without the reset on a mode change, and returns a one-item list
        /// holding the block it looked up.
        /// </summary>
        private List<BlockData> SetParamBaseRange(ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, TemplateBase template, BaseSourceArgs args)
        {
            Dictionary<string, string> dicReset = new Dictionary<string, string>();
            dicReset.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            if (block != null && block.Table != null && block.Table.RowParams != null)
            {
                // DataTemplate goes first so it gets the same range as existing rows; a null row
                // is skipped below.
                List<RowItemParam> rowList = new List<RowItemParam>() { block.Table.DataTemplate };
                rowList.AddRange(block.Table.RowParams);
                foreach (RowItemParam row in rowList)
                {
                    if (row != null)
                    {
                        var useScanRoamPb = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (useScanRoamPb != null)
                        {
                            var designatedScanList = row.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
                            if (designatedScanList != null)
                            {
                                if (useScanRoamPb.Value == "1")
                                {
                                    SetRange(designatedScanList, dicScanList, useScanRoamPb, args);
                                }
                                else if (useScanRoamPb.Value == "2")
                                {
                                    SetRange(designatedScanList, dicRoamList, useScanRoamPb, args);
                                }
                                else
                                {
                                    designatedScanList.Value = "0";
                                    designatedScanList.SetRange(dicReset, true);
                                }
                                if (designatedScanList.Value == "0")
                                {
                                    var pb = row.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
                                    pb.Value = DefaultValue.ToString();
                                    pb.Enable = false;
                                }
                            }
                        }
                    }
                }
            }
            return new List<BlockData>() { block };
        }

        private void SetRange(ParamBase pb, Dictionary<string, string> dic, ParamBase useScanRoamPB, BaseSourceArgs args)
        {
            // With pattern 1 the selection is re-matched by name: the key whose name equals the
            // parameter's UiValue is written, or "0" when that name is gone. Example: UiValue "B"
            // with {0:None, 1:A, 3:B} stores "3".
            if (base.RulePattern == 1)
            {
                string strKey = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : DefaultValue.ToString();
                pb.SetRamValue(strKey, false);
            }
            // In scan mode, a form edit of a parameter with either constant id runs the same name
            // re-match; args must then be a ValueChangedArgs for the Id reads to work.
            if (useScanRoamPB.Value.Equals("1") && args != null && args.Source == UpdateSource.Form)
            {
                ValueChangedArgs cargs = args as ValueChangedArgs;
                if ((args as ValueChangedArgs).CurrentParamBase.Id == scanTypeId)
                {
                    string strKey = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : DefaultValue.ToString();
                    pb.SetRamValue(strKey, false);
                }
                if (cargs.CurrentParamBase.Id == designatedCHChTypeId)
                {
                    string strKey = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : DefaultValue.ToString();
                    pb.SetRamValue(strKey, false);
                }
            }
            // Roam keys follow list numbers and may have gaps, so a stored number above the
            // highest key resets to "0".
            if (useScanRoamPB.Value.Equals("2") && int.Parse(pb.Value) > dic.Keys.Max(k => int.Parse(k)))
            {
                pb.Value = DefaultValue.ToString();
            }
            // The range always includes the None entry, so "0" stays a valid choice.
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// Key "0" maps to None; each named entry of the block's 2D table is keyed by its 1-based
        /// position and mapped to its name. Skipped entries leave gaps: names A, empty, C give keys
        /// 0, 1 and 3.
        /// </summary>
        private Dictionary<string, string> GetDictionary(int blockId, ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            int scanBlockId = relation.InitiativeParamCollection[1].BlockId;
            // These ids come from the initiative entries with Index 5 and 6 and hide the class
            // constants of the same names within this method.
            int scanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int designatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            var scanList = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (scanList != null && scanList.Table2D != null && scanList.Table2D.TableParams != null)
            {
                for (int i = 0; i < scanList.Table2D.TableParams.Count; i++)
                {
                    string dicValue = scanList.Table2D.TableParams[i].Name;
                    if (!string.IsNullOrEmpty(dicValue))
                    {

                        ParamBase scanPB = scanList.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == scanTypeId);
                        ParamBase designatedPB = scanList.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == designatedCHChTypeId);
                        // Only the scan block is filtered: an entry whose attached parameter with
                        // either id has value "1" is left out.
                        if (blockId == scanBlockId)
                        {
                            if (scanPB != null && scanPB.Value.Equals("1"))
                            {
                                continue;
                            }
                            if (designatedPB != null && designatedPB.Value.Equals("1"))
                            {
                                continue;
                            }
                        }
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
