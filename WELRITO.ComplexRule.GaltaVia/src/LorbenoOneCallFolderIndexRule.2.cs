/*
 * Drives the drop-down list and the auto-incrementing index for single-call folder rows. The work
 * is done in OneCallHelper, in DRANONO or DMO mode. The relation's Mode number picks both the path
 * and the target. Modes 0 and 1 run the row initialization rule. Any other mode runs the
 * value-changed rule on modify events and returns a copy of the passive params.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;
using G2CPS.DBService.Common.EnumsDefine;
using WELRITO.ComplexRule.LinkRule.Lorbeno.TransmittingSecurityRelationalRule;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 用于单呼的llindex 下拉列表联动
    /// 树型在ffullinds选项改变的时候，ffulllistindex的自增联动
    /// llindex只能用于列表型
    /// llindex应该位于列表型（目前没有模板块实现，应该实现的话，放在初始化的最后面）的第一列
    /// </summary>
    public class LorbenoOneCallFolderIndexRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT_SB;
        }

        public override int GetLinkType()
        {
            return (int)GroupRelationalType.LorbenoOneCallFolderIndexType;
        }

        /// <summary>
        /// The numeric values must match the Mode numbers stored on the relation, because they are
        /// compared as ints.
        /// </summary>
        enum RelationMode
        { 
        DRANONOInit=0,//这个relation modle的id=0是将修改过的值，还原一份到TMO
        DMOInit=1,
        DRANONOValueChanged=2,
        DMOValueChanged=3,
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;
            Mode modle;
            // On init, a null args still runs the helper but returns null. An Other source runs it
            // and returns the passive params. Every other source skips the helper entirely.
            if (relation.Mode == (int)RelationMode.DRANONOInit || relation.Mode==(int)RelationMode.DMOInit)
            {
                modle = relation.Mode == (int)RelationMode.DRANONOInit ? Mode.DRANONO: Mode.DMO;
                if (args == null)
                {
                    WELRITO.ComplexRule.OneCallHelper.AppliedOnCallRowInitRule(template, modle);
                }
                else if (args.Source == UpdateSource.Other )
                {
                    WELRITO.ComplexRule.OneCallHelper.AppliedOnCallRowInitRule(template, modle);
                   return passivityParamBases;
                }
                return null;
            }
            else 
            {

                // In this branch args must not be null, since Source is read directly. Any mode
                // other than DMOValueChanged is treated as DRANONO.
                if (args.Source == UpdateSource.Modify)
                {
                    modle = relation.Mode == (int)RelationMode.DMOValueChanged ? Mode.DMO: Mode.DRANONO;
                    WELRITO.ComplexRule.OneCallHelper.AppliedOnCallRowValueChangedRule(args, template, modle);

                    // The returned list is a new shallow copy, so changes to the list itself do
                    // not affect the caller's collection. The ParamBase objects are shared.
                    List <ParamBase> resultDbParams = new List<ParamBase>();
                    passivityParamBases.ToList().ForEach(x =>
                    {
                        resultDbParams.Add(x);
                    });
                    return resultDbParams;
                }
                return null;
            }
           
        }
    }
}
