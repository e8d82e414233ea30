/*
 * Links a DRANONO source parameter to a target parameter through a selected table page.
 * CalculateRulePattern only stores the incoming event in a field. AppliedPassivityParamRule does
 * the work. It reads the relation's index-0 source and target parameters and the index-1 parameter
 * id. It then finds the table block by the source entry's BlockId. The source parameter's value
 * picks a page of that table. The target is reset to -1 and takes the value range of the page's
 * attached parameter that has the index-1 id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// DRANONO 默认通话组号码(编号0)关系。
    /// </summary>
    public class DRANONODefaultGroupIndexRule : ComlpexRuleBase
    {
        //增加一个无效值
        private const int NoneValue = -1;

        //保存此时的事件
        private ValueChangedArgs args;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4003;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            //在此无法确定此时是否为删除事件，故选择先缓存起来
            args = e;
        }

        /// <summary>
        /// 业务处理
        /// 此方法会被实现该接口的具体类调用
        /// </summary>
        /// <param name="initiativeParamBases"> 主动方参数 </param>
        /// <param name="passivityParamBases"> 被动方参数 </param>
        /// <param name="relation"> 复合联动关系表 </param>
        /// <param name="args"> 业务参数 </param>
        /// <param name="template"> 当前选中的模板 </param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                            ICollection<ParamBase> passivityParamBases,
                                                                            ComplexLink relation,
                                                                            BaseSourceArgs args,
                                                                            TemplateBase template = null)
        {
            // Null or empty input of any kind returns null, so the caller gets no target
            // parameters to update.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                args == null)
            {
                return null;
            }

            // Relation entries are matched by Index: entry 0 on the source side gives both the
            // source parameter id here and the block id below.
            var initiativeParamBase = initiativeParamBases.FirstOrDefault(x => x.Id ==
                                                                               relation.InitiativeParamCollection
                                                                                       .FirstOrDefault(y =>
                                                                                                       y.Index == 0)
                                                                                       .ParamId);

            // Target entry 0 is the parameter that gets overwritten; target entry 1 (below) only
            // names the attached parameter that supplies the range.
            var passivityParamBase = passivityParamBases.FirstOrDefault(x => x.Id ==
                                                                             relation.PassivityParamCollection
                                                                                     .FirstOrDefault(y => y.Index == 0)
                                                                                     .ParamId);

            var tableBlockData = BlockDataFactory.Instance.FindBlockData(
                                                                         relation.InitiativeParamCollection
                                                                                 .FirstOrDefault(
                                                                                                 y => y.Index == 0)
                                                                                 .BlockId,
                                                                         template,
                                                                         true);
            if (tableBlockData == null ||
                tableBlockData.Table2D == null ||
                tableBlockData.Table2D.TableParams == null)
            {
                return null;
            }

            // The source value is parsed as a zero-based position into TableParams, so "2" selects
            // the third page; a non-numeric value makes int.Parse throw FormatException.
            var tableParam = tableBlockData.Table2D.TableParams[int.Parse(initiativeParamBase.Value)];

            if (tableParam == null ||
                tableParam.AttachedData == null)
            {
                return null;
            }

            // The search covers only the selected page's attached data, so the range comes from
            // that page alone.
            var enumParamBase =
                tableParam.AttachedData.FirstOrDefault(x => x.Id ==
                                                            relation.PassivityParamCollection
                                                                    .FirstOrDefault(y => y.Index == 1)
                                                                    .ParamId);

            if (enumParamBase == null)
            {
                return null;
            }

            //主动方改变时,首先将被动方设置成预置组1(无效值)
            passivityParamBase.Value = NoneValue.ToString();

            //动态改变被动方的数据范围
            if (enumParamBase.CollectionRange != null)
            {
                // When the attached parameter has no CollectionRange, the target keeps its old
                // range but still holds -1.
                passivityParamBase.SetRange(enumParamBase.CollectionRange.Values, true);
            }

            // The result is always a one-element list holding the same target object that was just
            // modified.
            return new List<ParamBase>
                   {
                       passivityParamBase
                   };
        }
    }
}
