/*
 * Derives a fixed channel frequency in Hz for each row of a linked passive table and locks those
 * rows against editing. The framework calls AppliedPassivityBlockRule, which takes the first
 * passive block, blocks adding rows, keeps deleting, and recomputes every row through
 * CalculateFrequency. CalculateFrequency reads three active parameters of the row by their
 * relation index and maps the offset code through GetOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class DRANONOPreChannelFrequencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set only by CalculateRulePattern; the frequency calculation takes the relation passed
        /// into AppliedPassivityBlockRule instead.
        /// </summary>
        ComplexLink _relation = null;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDT_DRANONO;
        }

        public override int GetLinkType()
        {
            return 4015;
        }

        /// <summary>
        /// The relation is only stored here.
        /// </summary>
        public override void CalculateRulePattern(Config.ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            _relation = relation;
        }

        /// <summary>
        /// Each row must hold an index 0 passive parameter and active parameters at indexes 0, 1
        /// and 2, with integer text values. A missing index makes FirstOrDefault return null and
        /// the ParamId access throws, and int.Parse throws on non-numeric text.
        /// </summary>
        private void CalculateFrequency(RowItemParam row, ComplexLink relation)
        {
             //获取上述各参数，备用
             ParamBase FPBCCHParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).ParamId);
             // Index 0 feeds the NOBSIC term, index 1 the BAND term and index 2 the offset code,
             // whatever the local names suggest.
             ParamBase BandParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
             ParamBase BaseFrequenceParam = row.GetParamByParamId (relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
             ParamBase BaseOffsetParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

             // Example: BAND 9, NOBSIC 10, offset code 1 gives (900 + 0.25 + 0.00625) * 1000000,
             // about 900256250, subject to floating-point rounding in the written text.
             double OFFSET = GetOffset(int.Parse(BaseOffsetParam.Value));
             int BAND = int.Parse(BaseFrequenceParam.Value);
             int DEFAULE_NOBSIC = int.Parse(BandParam.Value);//获取的参数  
             //定频值(Hz)= (BAND*100 + NOBSIC*0.025 + OFFSET)*1000000
             FPBCCHParam.Value = (((BAND * 100)+(DEFAULE_NOBSIC * 0.025) + OFFSET) * (1000000)).ToString();
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, 
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null.
            if (initiativeParamBases != null && passivityBlockDatas != null && relation != null &&
                initiativeParamBases.Any() && passivityBlockDatas.Any())
            {
                // Only the first passive block is handled; any further blocks come back unchanged.
                var passivityBlock = passivityBlockDatas.FirstOrDefault();
                if (passivityBlock != null && passivityBlock.Table != null)
                {
                    // Rows are produced by this rule, so every add path is closed while removal
                    // stays open.
                    passivityBlock.Table.CanAdd = false;//不可增加
                    passivityBlock.Table.CanBatchAdd = false;
                    passivityBlock.Table.CanCustomAdd = false;
                    passivityBlock.Table.CanDelete = true;//却可以删除

                    if (passivityBlock.Table.RowParams != null && passivityBlock.Table.RowParams.Count > 0)
                    {
                        // Rows are copied to a list so ForEach can be used; each row object is
                        // still changed in place.
                        List<RowItemParam> rowParams = passivityBlock.Table.RowParams.ToList();
                        rowParams.ForEach(row =>
                        {
                            // Rows become read-only because their value is recalculated here on
                            // every run.
                            row.CanEdit = false;
                            row.CanRemove = true; //可删除
                            //调用计算公式
                            CalculateFrequency(row, relation);                           
                        });
                    }
                }
                else
                {
                    // A missing first block or table gives null, as do null or empty inputs.
                    return null;
                }
                return passivityBlockDatas;
            }
            return null;
        }

        /// <summary>
        /// 根据offset返回偏移量
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double GetOffset(int val)
        {
            int intval = val;
            // Offset codes map to MHz shifts, because the formula multiplies by 1000000: 1 gives
            // +0.00625, 2 gives -0.00625, 3 gives +0.0125, and 0 or any other code gives no shift.
            switch (intval) 
            {
                case 0:
                    return 0;
                case 1:
                    return 0.00625;
                case 2:
                    return -0.00625;
                case 3:
                    return 0.0125;
                default:
                    return 0;
            }
        }
    }
}
