/*
 * Enables or disables a group of slow data service parameters from five active parameters and nine
 * passive ones, each chosen by Index in the ComplexLink. AppliedPassivityParamRule acts only when
 * args is null or its Source is LoadData. It reads the mode at active Index 0 and a service value
 * at Index 1 to decide whether the group is open. SetMPTGPSPbEnable then gates the active Index 2
 * parameter and opens the children only if that parameter is "1". SetChildPbEnable sets the active
 * Index 3 and 4 parameters and passive slots 0 and 4 to 11, all in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 慢速数据业务（系统）联动规则
    /// </summary>
    public class MPTSystemServicePbEnableRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPTSystemParam;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.FlowServiceSystemEnableRule;
        }

        /// <summary>
        /// Applieds the passivity param rule.
        /// </summary>
        /// <param name="initiativeParamBases">当前字段主动查找到的参数值.Item1:参数表索引；Item2：参数域；Item3：参数值；</param>
        /// <param name="passivityParamBases">联动字段查找到的对应参数.Item1:参数表索引；Item2：参数域；Item3：参数值；</param>
        /// <param name="relation">复合规则</param>
        /// <param name="args">输入参数.基类中含数据来源信息</param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null template also ends the rule, though this method uses the template only in
            // this check.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Index 0 of InitiativeParamCollection selects the mode parameter and Index 1 the
            // service value parameter.
            var firstConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var firstParamValue = initiativeParamBases.FirstOrDefault(x => x.Id == firstConfig.ParamId);  

            var secondConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);  //服务值Id
            var secondParamValue = initiativeParamBases.FirstOrDefault(x => x.Id == secondConfig.ParamId);  

            // Changes from any source other than LoadData return null before any parameter is
            // touched; a null args still goes on.
            if (args != null && args.Source != UpdateSource.LoadData)
            {
                return null;
            }

            // Mode "0" closes the group, mode "2" opens it, and mode "1" opens it only when the
            // service value is "1"; any other mode changes nothing.
            if (firstParamValue.Value.Equals("0"))
            {
                SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, false);
            }
            else if (firstParamValue.Value.Equals("1"))
            {
                // Example: mode "1" with service value "0" closes the group exactly as mode "0"
                // does.
                if (secondParamValue.Value.Equals("1"))
                {
                    SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, true);
                }
                else
                {
                    SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, false);
                }
            }
            else if (firstParamValue.Value.Equals("2"))
            {
                SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, true);
            }
            
            // With null args the parameters above are still updated, but null is returned instead
            // of the collection.
            if (args == null)
            {
                return null;
            }

            return passivityParamBases;
        }

        /// <summary>
        /// Gates the active Index 2 parameter. When the group is closed, it disables that parameter
        /// and closes all children. When the group is open, it enables that parameter and opens the
        /// children only if its value is "1". If no active parameter matches Index 2, it returns
        /// without any change.
        /// </summary>
        private void SetMPTGPSPbEnable(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, bool isOpen)
        {
            //MPT优先级控制机制
            ParamBase thirdParamValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);  

            if (thirdParamValue == null)
            {
                return;
            }

            if (isOpen)
            {
                thirdParamValue.Enable = true;
                // Example: the group is open but Index 2 holds "0", so Index 2 itself stays
                // enabled while every child is disabled.
                if (thirdParamValue.Value.Equals("1"))
                {
                    SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, true);
                }
                else
                {
                    SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, false);
                }
                
            }
            else
            {
                thirdParamValue.Enable = false;
                SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, false);
            }
        }

        /// <summary>
        /// Applies isOpen directly to the active Index 3 and 4 parameters and to passive slots 0
        /// and 4 to 9. Passive slots 10 and 11 also need the active Index 4 and Index 3 values,
        /// respectively, to be "1". Passive slots 1 to 3 are not looked up here.
        /// </summary>
        private void SetChildPbEnable(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, bool isOpen)
        {
            ParamBase fourthParamValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);  
            ParamBase fifthParamValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);  

            ParamBase firstP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);  
            ParamBase fourthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);  
            ParamBase fifthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);  
            ParamBase sixthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);  
            ParamBase seventhP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);  
            ParamBase eigthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);  
            ParamBase ninthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);  
            ParamBase tenthP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);  
            ParamBase elevenP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);  

            if (isOpen)
            {
                fourthParamValue.Enable = true;
                fifthParamValue.Enable = true;
                firstP.Enable = true;
                fourthP.Enable = true;
                fifthP.Enable = true;
                sixthP.Enable = true;
                seventhP.Enable = true;
                eigthP.Enable = true;
                ninthP.Enable = true;

                // Example: with isOpen true, an Index 4 value of "1" and an Index 3 value of "0",
                // slot 10 is enabled and slot 11 disabled.
                if (fifthParamValue.Value.Equals("1"))
                {
                    tenthP.Enable = true;
                }
                else
                {
                    tenthP.Enable = false;
                }

                if (fourthParamValue.Value.Equals("1"))
                {
                    elevenP.Enable = true;
                }
                else
                {
                    elevenP.Enable = false;
                }
            }
            else
            {
                // Closing disables every parameter this method looks up, whatever their values.
                fourthParamValue.Enable = false;
                fifthParamValue.Enable = false;
                firstP.Enable = false;
                fourthP.Enable = false;
                fifthP.Enable = false;
                sixthP.Enable = false;
                seventhP.Enable = false;
                eigthP.Enable = false;
                ninthP.Enable = false;
                tenthP.Enable = false;
                elevenP.Enable = false;
            }
        }
    }
}
