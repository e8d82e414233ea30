/*
 * Keeps a characteristic column in step with another block. A table query gives the current row a
 * free characteristic number. Boolean value changes, and adds, deletes or duplicates of common
 * data items, rebuild the column's allowed values instead. Both override entry points first drop
 * null or empty input. They then read the Index 0 entries of the link relation to find the source
 * block and column and the target block and column. SetPersonalityListRanges copies each source
 * row's value and display text into a dictionary, makes it the range of every target row and of
 * the table's DataTemplate, and resets target values that fall outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 功能:
    /// 双音多频：特性
    /// </summary>
    public class TwoToneCharacteristicRule : ComlpexRuleBase
    {
        /// <summary>
        /// 直连链类型值（必须和配置文件中对应）
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20117;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        /// <summary>
        /// 主模板输入的参数集合影响关系中的影响模板类型参数集合。
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合。</param>
        /// <param name="passivityParamBases">被动参数集合。</param>
        /// <param name="args">模块数据集参数。</param>
        /// <param name="relation">影响关系。</param>
        /// <param name="template">集合所属的模板。</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returning null marks that the rule did not run; each path that does run returns an
            // empty list instead.
            if (initiativeParamBases == null || passivityParamBases == null)
            {
                return null;
            }
            if (relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // A table query takes its own path: it proposes a value for the current row's
            // characteristic field and never reaches the range rebuild below.
            if (args is QueryTableDataArgs)
            {
                var parameArgs = args as QueryTableDataArgs;

                // Only the passive entry with Index 0 is used; if none exists, FirstOrDefault
                // yields 0 as the parameter id.
                var passivityParamId = (from item in relation.PassivityParamCollection where item.Index == 0select item.ParamId).FirstOrDefault();
                var chaParam = parameArgs.CurrentRow.GetParamByParamId(passivityParamId);//特性字段
                var isenable=parameArgs.IncludeSelf;
                // The field is disabled before IncludeSelf is checked, so it ends up disabled
                // whether or not a value is assigned.
                chaParam.Enable = false;

                // Without IncludeSelf the row keeps its current value.
                if (!isenable)
                {
                    return new List<ParamBase>();
                }
                else
                {
                    int defaultMin;
                    // The lowest key of the field's allowed range is the starting candidate; Min
                    // throws on an empty range, and Convert.ToInt32 throws on keys that are not
                    // integers.
                    defaultMin = chaParam.CollectionRange.Values.Keys.Select(x=>Convert.ToInt32(x)).Min();

                    ObservableCollection<RowItemParam> rows = parameArgs.CurrentTable.RowParams;
                    // Values come from every row of the current table and are sorted ascending, so
                    // gaps can be found by comparing neighbours.
                    List<int> values = rows.Select(x => Convert.ToInt32(x.GetParamByParamId(passivityParamId).Value)).ToList();
                    values.Sort();

                    // An unused range minimum is assigned directly; with minimum 1 and values 2,3
                    // the result is 1.
                    if (values.FirstOrDefault() != defaultMin)
                    {
                        chaParam.Value = defaultMin.ToString();
                    }
                    else if (values.Count==1)
                    {
                        chaParam.Value = (defaultMin+1).ToString();
                    }
                    else
                    {
                        string result=string.Empty;
                        // Consecutive neighbours move the candidate past the pair, and the first
                        // gap stops the scan at one above its lower end. With minimum 1 and values
                        // 1,2,4 the result is 3. With values 1,2,3 the loop runs to the end and
                        // gives 4.
                        for(int i=0;i+1<values.Count;i++)
                        {
                            int cur=values[i];
                            int next=values[i+1];
                            if(cur+1==next)
                            {
                                result=(next+1).ToString();
                            }
                            else
                            {
                                result=(cur+1).ToString() ;
                                break;
                            }
                        }
                        chaParam.Value = result;
                    }

                    return new List<ParamBase>();
                }    
            }

            // Outside table queries, only a boolean value change goes on to rebuild ranges.
            if ((args == null) || (args.Source != UpdateSource.BooleanParamValueChanged))
            {
                return null;
            }

            // The initiative Index 0 entry names the block and column whose rows supply the
            // allowed values. The passive Index 0 entry names the column whose range is rewritten.
            var initatreParam = (from item in relation.InitiativeParamCollection where item.Index == 0select item.ParamId).FirstOrDefault();

            var initatreBlockid = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();

            var initatreBlock = BlockDataFactory.Instance.FindBlockData(initatreBlockid, template);

            var passivityParam = (from item in relation.PassivityParamCollection where item.Index == 0select item.ParamId).FirstOrDefault();

            var passivityBlockid = (from item in relation.PassivityParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();

            var passivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockid, template);

            SetPersonalityListRanges(initatreBlock, passivityBlock, initatreParam, passivityParam);

            return new List<ParamBase>();
        }

        /// <summary>
        /// 跨数据集之间的影响规则。
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合。</param>
        /// <param name="passivityBlockDatas">被动参数集合。</param>
        /// <param name="args">事件的参数。</param>
        /// <param name="relation">影响关系。</param>
        /// <param name="template">集合所属的模板。</param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null)
            {
                return null;
            }
            if (relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Unlike the parameter rule, a null args is let through, so the ranges are also
            // rebuilt when no event is given. Any other source besides add, delete or duplicate of
            // common data items returns null.
            if ((args != null) &&
                (args.Source != UpdateSource.LinkRelationCommonDataItemDelete &&
                args.Source != UpdateSource.LinkRelationCommonDataItemAdd &&
                args.Source != UpdateSource.LinkRelationCommonDataItemsDuplicate))
            {
                return null;
            }

            var initatreParam = (from item in relation.InitiativeParamCollection where item.Index == 0select item.ParamId).FirstOrDefault();

            var initatreBlockid = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();

            var initatreBlock = BlockDataFactory.Instance.FindBlockData(initatreBlockid, template);

            // The target column and block come from PassivityBlockCollection here, not from
            // PassivityParamCollection.
            var passivityParam = (from item in relation.PassivityBlockCollection where item.Index == 0select item.ParamId).FirstOrDefault();

            var passivityBlockid = (from item in relation.PassivityBlockCollection where item.Index == 0 select item.BlockId).FirstOrDefault();

            var passivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockid, template);

            SetPersonalityListRanges(initatreBlock, passivityBlock, initatreParam, passivityParam);

            return new List<BlockData>();
        }

        /// <summary>
        /// The rows are copied into new lists, so adding the DataTemplate does not change either
        /// table. The template is added so that it receives the same range as the existing rows.
        /// </summary>
        private void SetPersonalityListRanges(BlockData personalityBlock, BlockData analogBlock,int personalityListId,int anPersonalityListId)
        {
            var personalityRows = new List<RowItemParam>(personalityBlock.Table.RowParams);
            var anPersonalityRows = new List<RowItemParam>(analogBlock.Table.RowParams);
            anPersonalityRows.Add(analogBlock.Table.DataTemplate);

            // Each source row's Value becomes a key, with its UiValue as the text; a repeated
            // Value makes Dictionary.Add throw ArgumentException.
            var range = new Dictionary<string, string>();
            foreach (var items in personalityRows)
            {
                var param = items.GetParamByParamId(personalityListId);
                range.Add(param.Value, param.UiValue);
            }

            foreach (var items in anPersonalityRows)
            {
                var param = items.GetParamByParamId(anPersonalityListId);
                param.SetRange(range);
                // A value no longer in the range is reset to the first dictionary entry; with an
                // empty range that is the default pair, whose key is null.
                if (!range.ContainsKey(param.Value))
                {
                    param.Value = range.FirstOrDefault().Key;
                }
            }
        }
    }
}
