/*
 * Limits two passive status parameters (relation indexes 0 and 1) to the status values that
 * actually occur in a block's table, plus "0". The initiative entry at index 0 supplies both the
 * status parameter and the block id. Every row of that block's table is read for the status
 * parameter's value. The distinct non-zero values become the range. If a passive parameter's
 * current value is not in the new range, it falls back to "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class DRANONOEmgStatusBindingStatusRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4240;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P03;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            InitiativeParam statusrlt = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            ParamBase statusParam = initiativeParamBases.FirstOrDefault(u => u.Id == statusrlt.ParamId);
            PassivityParam emgstat = null;
            // n takes the values 0 and 1, which are the two passive parameters that receive the
            // same range.
            for (int n = 0; n <= 1; n++)
            {
                emgstat = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == n);
                ParamBase emgstatusParam = passivityParamBases.FirstOrDefault(u => u.Id == emgstat.ParamId);

                InitiativeParam blocrlt = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                // The same block is looked up and its rows copied on each pass of the loop, so
                // both passive parameters see identical rows.
                List<RowItemParam> rowItemParams = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(blocrlt.BlockId, template, false).Table.RowParams.ToList();

                // Keys and values are identical, and "0" is always the first entry. Example: rows
                // holding 2, 0, 2, 5 give {0, 2, 5}.
                Dictionary<string, string> Range = new Dictionary<string, string>();
                Range.Add("0", "0");
                if (rowItemParams != null && rowItemParams.Count() != 0)
                {
                    for (int i = 0; i < rowItemParams.Count; i++)
                    {
                        var tempValue = rowItemParams[i].GetParamByParamId(statusParam.Id);
                        // Zero is skipped because it is already present. Repeated values are
                        // skipped because Dictionary.Add throws on a duplicate key.
                        if (tempValue.Value != "0" && !Range.ContainsKey(tempValue.Value))
                        {
                            Range.Add(tempValue.Value, tempValue.Value);
                        }
                    }
                }
                emgstatusParam.SetRange(Range, true);//俩参数参数值取值范围设置为在载体参数块中“业务主体的状态”取值相同，去掉“不输出”选项
                string curValue = emgstatusParam.Value;
                //emgstatusParam.CollectionRange为空，说明对应的状态值信息尚未被选择，此时emgstatusParam绑定的值
                //可能为——
                //emgstatusParam导入时的值
                //参数合并此参数关联参数对象时，emgstatusParam被赋的值
                //手动选择状态值之前，emgstatusParam的值
                //按上述优先顺序，当前赋值不存在，则判断为——参数值为“不输出”("0")
                if ((emgstatusParam.CollectionRange == null) || (!emgstatusParam.CollectionRange.ContainsRamValue(curValue)))
                {
                    emgstatusParam.SetRamValue("0", false);
                }
            }
            return passivityParamBases;
        }
    }
}
