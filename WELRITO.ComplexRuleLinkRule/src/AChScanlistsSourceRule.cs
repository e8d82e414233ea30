/*
 * Builds a map of selectable scan-list sources and applies it as the allowed range of one passive
 * parameter in every row of a table, resetting any selection that is not in the map.
 * AppliedPassivityParamRule first calls GetDictionary. GetDictionary reads the 2D table block
 * named by the relation's initiative entries and maps each qualifying sub-table's scan-list id to
 * that sub-table's name, always alongside a "None" entry keyed by DefaultValue. SetParamBaseRange
 * then walks the passive block's row template and rows, applying that map and disabling the paired
 * parameter wherever the selection ends at the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 关联规则   模拟通道扫描表,从可选源联动
    /// </summary>
    public class AChScanlistsSourceRule : ComlpexRuleBase
    {
        /// <summary>
        /// 默认值
        /// </summary>
        private const Int32 DefaultValue = 0;
        public override int GetLinkType()
        {
            return (int)ComplexLinkRule.PDC模拟通道扫描表从可选源联动;
        }

        /// <summary>
        /// 是否适用PDC
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input ends the rule with null, before any block is looked up.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            var dic = GetDictionary(relation,template);
            //设置可选源范围
            SetParamBaseRange(relation, dic,template);

            // The passive collection is returned as given: the edits land on the block's row
            // parameters reached in SetParamBaseRange, not on these items.
            return passivityParamBases;
        }
        /// <summary>
        /// 设置可选源范围
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="dic"></param>
        private void SetParamBaseRange(ComplexLink relation,Dictionary<string,string> dic,TemplateBase template)
        {
            // Passive entry 0 gives both the block and the parameter that receives the range, and
            // passive entry 1 gives the paired parameter, so the relation needs at least two
            // passive entries.
            var block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection[0].BlockId, template);
            if (block != null && block.Table != null && block.Table.RowParams != null)
            {
                var rows = new List<RowItemParam>();
                // The row template is processed together with the rows, so it gets the same range
                // and the same defaulting as each existing row.
                rows.Add(block.Table.DataTemplate); //默认值列也需要沿用
                rows.AddRange(block.Table.RowParams);
                ParamBase p, p1;

                foreach (var rowItem in rows)
                {
                    if (rowItem != null)
                    {
                        p = rowItem.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
                        p1 = rowItem.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);  //对应的联动关系
                        if (p != null)
                        {
                            p.SetRange(dic, true);//无保存
                            // A value that is not a key is replaced by "0", which the map always
                            // holds; with the map {"0":"None","3":"A"}, a stored value "5" becomes
                            // "0".
                            if (!dic.Keys.Contains(p.Value))
                            {
                                p.Value = DefaultValue.ToString();
                            }
                            // This also catches rows that already held "0", so the paired
                            // parameter is zeroed and disabled in both cases; a valid non-default
                            // choice leaves the paired parameter's value and Enable state
                            // untouched.
                            if (p.Value == DefaultValue.ToString())
                            {
                                p1.Value = DefaultValue.ToString();
                                p1.Enable = false;
                            }

                        }
                    }
                }
            }
        }        
        /// <summary>
        /// 设置可选源范围
        /// </summary>
        /// <param name="relation"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetDictionary(ComplexLink relation,TemplateBase template)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The None entry goes in first, so the map is never empty and "0" always stays a valid
            // choice.
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var scanlistIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ModeLineSourceScanlistId);
            var scanChTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ModeLineSourceScanlistIdType);
            // Without both initiative configs only the None entry is returned, and every row then
            // falls back to "0".
            if (scanlistIdConfig == null|| scanChTypeConfig == null) return dic;
                         
            BlockData block = BlockDataFactory.Instance.FindBlockData(scanlistIdConfig.BlockId, template);
            ParamBase p1, p2;
            if (block != null && block.Table2D != null && block.Table2D.TableParams != null)
            {
                // table
                foreach (TableParam tp in block.Table2D.TableParams)
                {
                    var name = tp.Name;
                    p1 = tp.AttachedData.FirstOrDefault(x => x.Id == scanlistIdConfig.ParamId);
                    // A sub-table counts only if it has a name, its type parameter is not "0", it
                    // has more than one row, and its id is not already a key; when two tables
                    // share id "2", only the first table's name is kept.
                    p2 = tp.AttachedData.FirstOrDefault(x => x.Id == scanChTypeConfig.ParamId);
                    //行都无配置值，就不算一张表
                    //把签名和行组合起来
                    if (!string.IsNullOrEmpty(name) && p2.Value != DefaultValue.ToString() && tp.RowParams.Count() > 1 && !dic.ContainsKey(p1.Value))
                        dic.Add(p1.Value, name);
                }
            }
            return dic;
        }
    }
}
