/*
 * Makes one parameter of a complex-rule relation show as a check box in the COU_DRANONO_DEMO
 * product. The base class passes the initiative and passivity parameters to
 * AppliedPassivityParamRule. The rule acts only when args is null: it finds the relation's
 * initiative entry with Index 0 and switches the matching passivity parameter to
 * ParamUiType.CheckBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataManager;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 템플릿에 2차원 테이블에 BinarySetting 있는 템플릿에 적용되며 해당 복합룰 연동관계가 설정되어 있으면 해당 타입을 CheckBox 로 변경해준다.
    /// </summary>
    public class BinaryControlRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkRuleType.BinaryControlRuleType;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.COU_DRANONO_DEMO;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            // Any non-null args returns null, so the UI change happens only on calls made without
            // source arguments.
            if (args != null)
                return null;

            //후보키
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParam == null)
                return null;

            // The initiative entry's ParamId is searched for among the passivity parameters, not
            // the initiative ones; no match leaves every parameter unchanged.
            var param = passivityParamBases.Where<ParamBase>(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (param == null)
                return null;

            //parma live 더블클릭시 체크박스로 변경
            param.SetUiType(ParamUiType.CheckBox);

            return passivityParamBases;
        }
    }
}
