/*
 * Does the same one-way copy as link type 1009, but only after a configuration save succeeds: the
 * index-0 initiative parameter's UiValue is written into the index-0 passive parameter. A null
 * args or any other source returns null without touching anything. So does a missing template, or
 * either parameter not being found by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    public class ROIPUserNameIDSaveRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        public override int GetLinkType()
        {
            return 1010;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            //校验入口参数合法性
            if (initiativeParamBases == null || passivityParamBases == null
                || relation == null || template == null)
            {
                return null;
            }

            //联动逻辑只有在保存数据后执行操作
            if (args == null || args.Source != UpdateSource.SaveConfigSucceed)
            {
                return null;
            }

            //require：“User Name/ID”参数联动到“登录VIHO账号”参数
            var initiativeRam = initiativeParamBases.FirstOrDefault(x => x.Id ==
                relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            //主动方的参数应该是0列的内容
            var passivityRam = passivityParamBases.FirstOrDefault(x => x.Id ==
                relation.PassivityParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            // Each lookup yields null when the relation's Id is absent from the supplied
            // collection, so a mismatch between the relation and the collections ends here.
            if (initiativeRam == null || passivityRam == null)
            {
                return null;
            }
            //联动逻辑只有在保存数据后执行操作
            if (args.Source == UpdateSource.SaveConfigSucceed)
            {
                string targetValue = initiativeRam.UiValue;
                passivityRam.SetRamValue(targetValue, false);
            }

            // The whole passive collection is returned after the copy, while every skipped case
            // returns null.
            return passivityParamBases;
        }
    }
}
