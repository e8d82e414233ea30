/*
 * Keeps the option list of an MNI Index column (the passive block) in step with the rows of a
 * network-number table (the initiative block). Each network row becomes one option, keyed by its
 * position and labelled with that row's value, after a default option, and the resulting
 * dictionary is pushed into each target parameter through SetRange. Row adds and deletes arrive
 * through AppliedPassivityBlockRule, which only acts for NB-protocol templates; value edits arrive
 * through AppliedPassivityParamRule. Both build the dictionary the same way and pass it to one of
 * two helpers: one only refreshes ranges, the other also remaps each target's selected value to
 * the new key of the text it showed.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class LorbenoTableNetWorkOrMNIIndex_InitRule : ComlpexRuleBase
    {  
        //注册该产品型号下的复杂规则
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LorbenoA5;
        }

        //返回该复杂规则类型
        public override int GetLinkType()
        {
            return 4238;
        }

        /// <summary>
        /// //获得主动块，坐席块，分析出二者之间的值的关联
        /// </summary>
        /// <param name="initiativeParamBases">主动的参数集合，也就是主动块 里面的参数集合</param>
        /// <param name="passivityBlockDatas">被动的块的集合</param>
        /// <param name="relation">规则</param>
        /// <param name="args">增删行等操作 </param>
        /// <param name="template">模板实体</param>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
               ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || template == null)
            {
                return null;
            }

            // Only row additions and deletions are handled here; a null args passes this check and
            // is treated further down as a full refresh.
            if (args != null && args.Source != UpdateSource.AddRow && args.Source != UpdateSource.BatchAddRow &&
                    args.Source != UpdateSource.DeleteRow && args.Source != UpdateSource.BatchDeleteRow)
            {
                return null;
            }

            //NB协议才触发，其余的是标准协议
            SubProductType subPType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);
            if (subPType != SubProductType.Nb)
            {
                return null;
            }

            //主复杂规则
            InitiativeParam iParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            //主块，网络号
            BlockData iBlockData = BlockDataFactory.Instance.FindBlockData(iParam.BlockId, template);
            // An initiative table with no rows leaves the target ranges as they are.
            List<RowItemParam> iRows = iBlockData.Table.RowParams.ToList();
            if (iRows == null || iRows.Count == 0)
            {
                return null;
            }

            //辅复杂规则
            PassivityBlock pBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            //辅块，MNI Index
            BlockData pBlockData = BlockDataFactory.Instance.FindBlockData(pBlock.BlockId, template);
            TableParam pTableParam = pBlockData.Table;

            //不能直接用行集合，因为数据模板行属性和常规行的属性不一致，要手动加进去
            List<RowItemParam> pRows = new List<RowItemParam>();
            // Index 0 is the data template row: the key scheme below reads its Min, and the
            // helpers update its range together with the regular rows.
            pRows.Add(pTableParam.DataTemplate);
            pRows.AddRange(pTableParam.RowParams);
            if (pRows == null || pRows.Count == 0)
            {
                return null;
            }

            // Key scheme: when the target's Min is 1, the default option takes key "0" and network
            // rows count from "1"; otherwise the default takes "-1" and rows count from "0". For
            // example, Min 1 with network rows "10" and "20" gives {"0": default, "1": "10", "2":
            // "20"}.
            Dictionary<string, string> dic = new Dictionary<string, string>();                
            if (Convert.ToInt32(pRows[0].GetParamByParamId(pBlock.ParamId).Min) == 1)
            {
                dic.Add("0", LanguagePackage.FindKey("DefaultOption"));
            }
            else
            {
                dic.Add("-1", LanguagePackage.FindKey("DefaultOption"));
            }


            // With no event args, every target row gets the new range and keeps its current value.
            if (args == null)
            {
                Net_SelectNoChangedSetDic(iRows, pRows, relation, dic);
                return null;
            }

            if (args.Source == UpdateSource.AddRow)
            {
                //如果新增的是第一块复杂规则的网络号
                AddRowArgs newArgs = args as AddRowArgs;
                // A new network row only appends an option, so existing keys stay valid and only
                // the ranges of all target rows are rebuilt.
                if (newArgs.GetBlockId() == iParam.BlockId)
                {
                    Net_SelectNoChangedSetDic(iRows, pRows, relation, dic);
                }
                //如果新增的是第二块复杂规则中的mni index
                else if (newArgs.GetBlockId() == pBlock.BlockId)
                {
                    // A new MNI Index row only needs its own range; the other target rows are not
                    // touched.
                    List<RowItemParam> singlePRows = new List<RowItemParam>();
                    singlePRows.Add(newArgs.CurrentRow);
                    Net_SelectNoChangedSetDic(iRows, singlePRows, relation, dic);
                }
            }

            if (args.Source == UpdateSource.BatchAddRow)
            {
                //如果新增的是第一块复杂规则的网络号
                BatchAddRowArgs newArgs = args as BatchAddRowArgs;
                if (newArgs.GetBlockId() == iParam.BlockId)
                {
                    Net_SelectNoChangedSetDic(iRows, pRows, relation, dic);
                }
                //如果新增的是第二块复杂规则中的mni index
                else if (newArgs.GetBlockId() == pBlock.BlockId)
                {
                    //批量增时，要截取table中的最后的N行，N才是实际批增的行数
                    List<RowItemParam> singlePRows = new List<RowItemParam>();
                    // Batch-added rows sit at the end of pRows, so this walks back AddCount
                    // entries from the last one. For example, Count 6 (the template plus five
                    // rows) with AddCount 2 takes indexes 5 and 4.
                    for (int ii = pRows.Count() - 1; ii >= pRows.Count() - newArgs.AddCount; ii--)
                    {
                        singlePRows.Add(pRows[ii]);
                    }
                    Net_SelectNoChangedSetDic(iRows, singlePRows, relation, dic);
                }
            }


            if (args.Source == UpdateSource.DeleteRow)
            {
                DeleteRowArgs newArgs = args as DeleteRowArgs;
                // Deleting an MNI Index row changes nothing in the network table, so only
                // deletions in the initiative block are acted on.
                if (newArgs.GetBlockId() != iParam.BlockId)
                {
                    return null;
                }
                // Deleting a network row shifts the positions, and so the keys, of the rows after
                // it, so targets are remapped by text instead of only getting a new range.
                Net_SelectChangedSetDic(iRows, pRows, relation, dic);
            }


            if (args.Source == UpdateSource.BatchDeleteRow)
            {
                //这个批序, 需要在删除之前获得要批序的取值
                //也是要获得网络号
                BatchDeleteRowArgs newArgs = args as BatchDeleteRowArgs;
                if (newArgs.GetBlockId() != iParam.BlockId)
                {
                    return null;
                }
                Net_SelectChangedSetDic(iRows, pRows, relation, dic);
            }


            // Returned after every handled add or delete, including an add in an unrelated block;
            // null means the rule did nothing.
            return passivityBlockDatas;
        }



        /// <summary>
        /// Rebuilds the options, then remaps each target: its UiValue is looked up among the option
        /// texts, and Value becomes that option's key. With Min 1 and network rows "10" and "20", a
        /// target showing "20" gets Value "2". After "10" is deleted, the options are {"0":
        /// default, "1": "20"}, and the same target becomes "1". A target whose text is no longer
        /// offered falls back to the default key.
        /// </summary>
        private void Net_SelectChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink
            relation, Dictionary<string, string> dic)
        {
            if (AimTableRows == null || AimTableRows.Count == 0)
            {
                return;
            }
            PassivityBlock pBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            //获得源参数
            for (int ii = 0; ii < SourceRows.Count; ii++)
            {
                // Every source row is read through the initiative parameter with Index 0.
                ParamBase para = SourceRows[ii].GetParamByParamId(
                     relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (para == null)
                {
                    // A source row without that parameter ends the method, so no target range or
                    // value is updated at all.
                    return;
                }
                // Min is read from the first target row; a Min of 1 shifts row keys up by one so
                // they stay clear of the caller's default key "0".
                if (Convert.ToInt32(AimTableRows[0].GetParamByParamId(pBlock.ParamId).Min)== 1)
                {
                    dic.Add((ii + 1).ToString(), para.Value);
                }
                else
                {
                    dic.Add((ii).ToString(), para.Value);
                }

            }


            foreach (RowItemParam item in AimTableRows)
            {

                ParamBase aimParam1 = item.GetParamByParamId(pBlock.ParamId);
                string NetWorkUI = aimParam1.UiValue;
                // When nothing matches, FirstOrDefault returns a pair whose Key is null, and the
                // null check below catches this. If two network rows share the same text, the
                // first match found wins.
                string dicKey = dic.FirstOrDefault(q => q.Value.Equals(NetWorkUI)).Key;

                //以下条件表示：目的值原先是0，直接把源信息复制过去，就会出现非法值，此时就取最小值
                if (dicKey == null)
                {
                    if ( Convert.ToInt32(item.GetParamByParamId(pBlock.ParamId).Min)==1)
                    {
                        aimParam1.Value = "0";
                    }
                    else
                    {
                        aimParam1.Value = "-1";
                    }
                    aimParam1.SetRange(dic);

                    continue;
                }
                //不然就是直接取相关的值
                aimParam1.Value = dicKey.ToString();
                aimParam1.SetRange(dic);
            }

        }


        /// <summary>
        /// Only rebuilds the options and sets them as each target's range; current values are kept.
        /// This suits cases where existing keys stay valid, such as adding rows.
        /// </summary>
        private void Net_SelectNoChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink
        relation, Dictionary<string, string> dic)
        {
            if (AimTableRows == null || AimTableRows.Count == 0)
            { 
                return;
            }
            PassivityBlock pBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);//MNI index
            //获得源参数
            for (int ii = 0; ii < SourceRows.Count; ii++)
            {
                ParamBase para = SourceRows[ii].GetParamByParamId(
                     relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (para == null)
                {
                    // As in the remapping helper, a source row missing the parameter aborts before
                    // any range is set.
                    return;
                }
                if (Convert.ToInt32(AimTableRows[0].GetParamByParamId(pBlock.ParamId).Min) == 1)
                {
                    dic.Add((ii + 1).ToString(), para.Value);
                }
                else
                {
                    dic.Add((ii).ToString(), para.Value);
                } 
            }


            foreach (RowItemParam item in AimTableRows)
            {
                ParamBase aimParam1 = item.GetParamByParamId(pBlock.ParamId);
                aimParam1.SetRange(dic);
            }
        }


        /// <summary>
        /// Handles value edits: when the edited parameter is the network parameter, all target
        /// rows, the data template included, are remapped by text. Unlike the block rule, no
        /// NB-protocol check is made here.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null || args == null)
            {
                return null;
            }

            // Any other kind of args returns null.
            if (args is RowValueChangedArgs)
            {
                //获得主ParamBase
                InitiativeParam iParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                BlockData iBlockData = BlockDataFactory.Instance.FindBlockData(iParam.BlockId, template);
                List<RowItemParam> iRows = iBlockData.Table.RowParams.ToList();
                if (iRows == null || iRows.Count == 0)
                {
                    return null;
                }

                //配置复杂规则，辅复杂规则
                PassivityBlock pBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
                //获得MNI Index块
                BlockData pBlockData = BlockDataFactory.Instance.FindBlockData(pBlock.BlockId, template);
                TableParam pTableParam = pBlockData.Table;
                //不能直接用行集合，因为数据模板行属性和常规行的属性不一致，要手动加进去
                List<RowItemParam> pRows = new List<RowItemParam>();
                pRows.Add(pTableParam.DataTemplate);
                pRows.AddRange(pTableParam.RowParams);
                if (pRows == null || pRows.Count == 0)
                {
                    return null;
                }


                // Same key scheme as in AppliedPassivityBlockRule, read from the data template
                // row.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                if (Convert.ToInt32(pRows[0].GetParamByParamId(pBlock.ParamId).Min) == 1)
                {
                    dic.Add("0",LanguagePackage.FindKey("DefaultOption"));
                }
                else
                {
                    dic.Add("-1",LanguagePackage.FindKey("DefaultOption"));
                }


                RowValueChangedArgs newArgs = args as RowValueChangedArgs;
                if (newArgs.ParamId.Equals(iParam.ParamId))
                {
                    Net_SelectChangedSetDic(iRows, pRows, relation, dic);
                }
                // Returned for any row value change, even one to a parameter other than the
                // network parameter.
                return passivityParamBases;
            }

            return null;
        }
    }
}
