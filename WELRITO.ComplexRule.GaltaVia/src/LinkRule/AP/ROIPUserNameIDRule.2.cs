/*
 * Copies the value of one parameter into another for AP link type 1009. With no source args it
 * disables the passive parameter. On a LocalDataUpdate it acts only if the changed parameter is
 * the initiative one, and then pushes the initiative UiValue into the passive parameter with
 * SetRamValue. Both parameters are the index-0 entries of the relation's initiative and passive
 * collections, found by Id.
 */
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    public class ROIPUserNameIDRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        public override int GetLinkType()
        {
            return 1009;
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

            //联动逻辑只有在加载数据和保存数据后执行操作
            if (args!=null && args.Source != UpdateSource.LocalDataUpdate)
            {
                // Any non-null source other than LocalDataUpdate stops here, so only a null args
                // or a local edit gets past this check.
                return null;
            }

            //require：“User Name/ID”参数联动到“登录VIHO账号”参数
            var initiativeRam = initiativeParamBases.FirstOrDefault(x => x.Id ==
                relation.InitiativeParamCollection.FirstOrDefault(p=>p.Index==0).ParamId);

            //主动方的参数应该是0列的内容
            var passivityRam = passivityParamBases.FirstOrDefault(x => x.Id ==
                relation.PassivityParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            if (initiativeRam == null || passivityRam == null)
            {
                return null;
            }

            //初始化做界面恢复操作
            if (args == null) 
            {
                // A null args means no value has changed, so the passive parameter is only
                // switched off and nothing is returned.
                passivityRam.Enable = false;
                return null;
            }

            if (args.Source == UpdateSource.LocalDataUpdate)
            {
                //对当前界面的页签值改变进行事件捕获
                ValueChangedArgs uiArgs = args as ValueChangedArgs;
                // Edits to other parameters are ignored, so the copy happens only when the
                // initiative parameter itself changed.
                if (uiArgs.CurrentParamBase.Id!= initiativeRam.Id)
                {
                    return null;
                }

                string targetValue = initiativeRam.UiValue;
                passivityRam.SetRamValue(targetValue,false);
            }

            return passivityParamBases;
        }
    }
}
