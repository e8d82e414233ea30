/*
 * Applies linkage rules among seven main parameters and one linked timing parameter, either on
 * initial load or when a value changes from the OPENBILLING source. AppliedPassivityParamRule
 * checks its inputs, then sends a null args to Init and any other args to Update as
 * ValueChangedArgs. Both methods resolve parameters the same way: a relation config entry is found
 * by its Index (0 to 6 for main parameters, 3 for the linked one), and that entry's ParamId picks
 * the matching parameter object. They change Value, Enable, Min, Max and DefaultValue on those
 * objects in place and return a list of the objects they handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Holds no state of its own; every call rebuilds its lookups from the relation passed in, so
    /// one instance can serve any number of calls.
    /// </summary>
    public class TrunkLimitedGroupHuntRule : ComlpexRuleBase
    {

        /// <summary>
        ///  业务下的功能ID
        /// </summary>
        public override int GetLinkType()
        {
            return 3029;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.情景一;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, rather than an empty list, when either parameter collection or the
            // relation's linked config is missing or empty.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
               || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Changes from any source other than OPENBILLING are ignored; a null args skips this
            // test and falls through to initialisation below.
            if (args != null && args.Source != UpdateSource.OPENBILLING)
            {
                return null;
            }
            //args为空时，表示是初始化数据
            if (args == null)
            {
                // On initial load there is no single changed parameter, so every rule is applied
                // from the current values.
                return Init(initiativeParamBases, passivityParamBases, relation);
            }            
            else//不为空时，是更新数据
            {
                // Update needs the changed parameter carried by ValueChangedArgs to decide which
                // single linkage rule to run.
                var valueChangedArgs = args as ValueChangedArgs;
                return Update(initiativeParamBases, passivityParamBases, relation,valueChangedArgs);
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="initiativeParamBases">常驻信息</param>
        /// <param name="passivityParamBases">绑定套餐包</param>
        /// <param name="relation">关系配置</param>
        /// <param name="valueChangedArgs">参数发生变化时的参数对象</param>
        /// <returns></returns>
        private ICollection<ParamBase> Update(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, 
            ComplexLink relation, ValueChangedArgs valueChangedArgs)
        {
            // Collects each parameter object a rule below has handled; an empty list means the
            // change needed no linkage.
            var result = new List<ParamBase>();
            // Config entries are matched by their Index position, not by id: 0 and 1 are the two
            // group statuses, 2 and 3 the pair that can force limited group hunt on, 4 limited
            // group hunt itself, and 5 and 6 the two background hunt switches.
            var initiative_groupSubscriberStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0);//集团订购状态
            var initiative_groupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1);     //集团附件状态   
            var initiative_autoSelectAvailableSiteConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2);//是否可自选引导界面 
            var initiative_enhancedBackgroundHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 3);   //是否取消后台默认登录 
            var initiative_limitedGroupHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 4);        //受限群组寻呼
            var initiative_backgroundHuntStatusConfig= relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 5);     //后台通用寻呼管理                
            var initiative_qBackgroundHuntStatusConfig=relation.InitiativeParamCollection.FirstOrDefault(q=>q.Index==6);         //Q后台寻呼功能状态
 
            // Each config's ParamId selects the live parameter object, and the rules below change
            // these objects in place.
            var initiativeParam_groupSubscriberStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_groupSubscriberStatusConfig.ParamId);
            var initiativeParam_groupAttachment = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_groupAttachmentConfig.ParamId);
            var initiativeParam_autoSelectAvailableSite = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_autoSelectAvailableSiteConfig.ParamId);
            var initiativeParam_enhancedBackgroundHunt = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_enhancedBackgroundHuntConfig.ParamId);
            var initiativeParam_limitedGroupHunt = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_limitedGroupHuntConfig.ParamId);
            var initiativeParam_backgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_backgroundHuntStatusConfig.ParamId);
            var initiativeParam_qBackgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_qBackgroundHuntStatusConfig.ParamId);
            //当 集团订购状态或集团附件状态发生变化时 引起“受限群组寻呼”的可用性变化
            if (valueChangedArgs.CurrentParamBase.Id == initiative_groupSubscriberStatusConfig.ParamId ||
                valueChangedArgs.CurrentParamBase.Id == initiative_groupAttachmentConfig.ParamId)
            {
                // Limited group hunt stays usable unless both group statuses are "0"; when it is
                // switched off its value is also forced to "0", and enabling it again does not
                // restore the old value.
                if (initiativeParam_groupSubscriberStatus.Value == "0" && initiativeParam_groupAttachment.Value == "0")
                {
                    initiativeParam_limitedGroupHunt.Value = "0";    
                    initiativeParam_limitedGroupHunt.Enable = false;
                    
                }
                else
                {
                    initiativeParam_limitedGroupHunt.Enable = true;                    
                }
                result.Add(initiativeParam_limitedGroupHunt);
            }          
            else if (valueChangedArgs.CurrentParamBase.Id == initiative_autoSelectAvailableSiteConfig.ParamId ||
                valueChangedArgs.CurrentParamBase.Id == initiative_enhancedBackgroundHuntConfig.ParamId)//当是否取消后台默认登录或是否可自选引导界面发生变化时 引起“受限群组寻呼”的值变化
            {
                // Only the case where both inputs are "1" forces limited group hunt on; any other
                // combination leaves it as it is and returns nothing. Example: index 2 = "1",
                // index 3 = "1", index 4 = "0" gives index 4 = "1".
                if (initiativeParam_autoSelectAvailableSite.Value == "1" && initiativeParam_enhancedBackgroundHunt.Value == "1")
                {
                    if (initiativeParam_limitedGroupHunt.Value == "0")
                    {
                        initiativeParam_limitedGroupHunt.Value = "1";
                        result.Add(initiativeParam_limitedGroupHunt);
                    }
                }
            }
            else if(valueChangedArgs.CurrentParamBase.Id == initiative_limitedGroupHuntConfig.ParamId)//当受限群组寻呼发生变化时 引起“是否可自选引导界面”的值变化
            {
                
                // Reverse of the rule above: if limited group hunt is turned off while index 2 and
                // 3 are both "1", index 2 is reset to "0", so the pair no longer holds the two "1"
                // values that would force index 4 back on.
                if (initiativeParam_autoSelectAvailableSite.Value == "1" && initiativeParam_enhancedBackgroundHunt.Value == "1")
                {
                    if (initiativeParam_limitedGroupHunt.Value == "0")
                    {
                        initiativeParam_autoSelectAvailableSite.Value = "0";
                        result.Add(initiativeParam_autoSelectAvailableSite);
                    }
                }


            }
            else if (valueChangedArgs.CurrentParamBase.Id == initiative_backgroundHuntStatusConfig.ParamId)//当“后台通用寻呼功能状态"变化时
            {
                // With background hunt on, index 3 becomes editable and the linked parameter's
                // lower bound depends on the Q switch: 540 when it is "0", 180 otherwise; the
                // upper bound is 10800 and the default 540 in both cases.
                if (initiativeParam_backgroundHuntStatus.Value == "1")
                {
                    initiativeParam_enhancedBackgroundHunt.Enable = true;
                    result.Add(initiativeParam_enhancedBackgroundHunt);
                    if (initiativeParam_qBackgroundHuntStatus.Value == "0")
                    {
                        
                        // The linked parameter is the one whose entry in PassivityParamCollection
                        // has Index 3.
                        var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                        passivityParam_qBackgroundHuntStatus.Enable = true;
                        passivityParam_qBackgroundHuntStatus.Min = 540;
                        passivityParam_qBackgroundHuntStatus.Max = 10800;
                        passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                        // Out-of-range values are reset to 540 rather than moved to the nearest
                        // bound. Example: with bounds 540..10800, a UI value of 100 becomes 540,
                        // and so does 20000. A null UI value converts to 0 and is reset as well.
                        if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 540) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                        {
                            passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                        }
                        result.Add(passivityParam_qBackgroundHuntStatus);
                    }
                    else
                    {
                        var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                        passivityParam_qBackgroundHuntStatus.Enable = true;
                        passivityParam_qBackgroundHuntStatus.Min = 180;
                        passivityParam_qBackgroundHuntStatus.Max = 10800;
                        passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                        // With the 180 lower bound, a UI value such as 300 is kept, whereas under
                        // the 540 bound it would be reset to 540.
                        if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 180) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                        {
                            passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                        }
                        result.Add(passivityParam_qBackgroundHuntStatus);
                    }
                }
                else
                {
                    // With background hunt off, the linked parameter still gets the 540..10800
                    // range and an in-range value before it and index 3 are disabled, so a later
                    // enable starts from a valid value.
                    var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                    passivityParam_qBackgroundHuntStatus.Min = 540;
                    passivityParam_qBackgroundHuntStatus.Max = 10800;
                    passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                    if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 540) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                    {
                        passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                    }
                    passivityParam_qBackgroundHuntStatus.Enable = false;
                    initiativeParam_enhancedBackgroundHunt.Enable = false;
                    result.Add(passivityParam_qBackgroundHuntStatus);
                    result.Add(initiativeParam_enhancedBackgroundHunt);
                }
               
                
            }
            else if (valueChangedArgs.CurrentParamBase.Id == initiative_qBackgroundHuntStatusConfig.ParamId)//当“Q后台寻呼功能"变化时
            {
                // Index 3 is enabled whenever the Q switch is "1", whatever the background hunt
                // state; only the linked range depends on background hunt.
                if (initiativeParam_qBackgroundHuntStatus.Value == "1")
                {
                    initiativeParam_enhancedBackgroundHunt.Enable = true;
                    result.Add(initiativeParam_enhancedBackgroundHunt);
                    // Q on together with background hunt on gives the 180..10800 range, the same
                    // result as the background hunt branch gives for this state pair.
                    if (initiativeParam_backgroundHuntStatus.Value == "1")
                    {

                        var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                        
                        passivityParam_qBackgroundHuntStatus.Min = 180;
                        passivityParam_qBackgroundHuntStatus.Max = 10800;
                        passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                        if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 180) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                        {
                            passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                        }
                        result.Add(passivityParam_qBackgroundHuntStatus);                        
                        
                    }

                }
                else if (initiativeParam_backgroundHuntStatus.Value == "0")
                {
                    initiativeParam_enhancedBackgroundHunt.Enable = false;
                    result.Add(initiativeParam_enhancedBackgroundHunt);
                }
                else if (initiativeParam_backgroundHuntStatus.Value == "1")
                {
                    var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                    passivityParam_qBackgroundHuntStatus.Min = 540;
                    passivityParam_qBackgroundHuntStatus.Max = 10800;
                    passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                    if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 540) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                    {
                        passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                    }
                    result.Add(passivityParam_qBackgroundHuntStatus);
                }
            }
            // Empty when the changed parameter is none of the seven, or when the matching branch's
            // conditions called for no change.
            return result;
        }
        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <param name="initiativeParamBases">常驻信息</param>
        /// <param name="passivityParamBases">绑定套餐包</param>
        /// <param name="relation">关系配置</param>
        /// <returns></returns>
        private ICollection<ParamBase> Init(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Unlike Update, the three rule groups below run one after another on the same
            // objects, so each later group sees the changes made by earlier ones.
            var result = new List<ParamBase>();
            var initiative_groupSubscriberStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0);     //集团订购状态
            var initiative_groupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1);     //集团附件状态   
            var initiative_autoSelectAvailableSiteConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2);//是否可自选引导界面 
            var initiative_enhancedBackgroundHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 3);  //是否取消后台默认登录 
            var initiative_limitedGroupHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 4);        //受限群组寻呼
            var initiative_backgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 5);     //后台通用寻呼管理
            var initiative_qBackgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 6);         //Q后台寻呼功能状态
            var initiativeParam_groupSubscriberStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_groupSubscriberStatusConfig.ParamId);
            var initiativeParam_groupAttachment = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_groupAttachmentConfig.ParamId);
            var initiativeParam_autoSelectAvailableSite = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_autoSelectAvailableSiteConfig.ParamId);
            var initiativeParam_enhancedBackgroundHunt = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_enhancedBackgroundHuntConfig.ParamId);//是否取消后台默认登录
            var initiativeParam_limitedGroupHunt = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_limitedGroupHuntConfig.ParamId);
            var initiativeParam_backgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_backgroundHuntStatusConfig.ParamId);
            var initiativeParam_qBackgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == initiative_qBackgroundHuntStatusConfig.ParamId);
            // Same group-status rule as in Update, except that nothing is enabled or returned when
            // at least one status is not "0".
            if (initiativeParam_groupSubscriberStatus.Value == "0" && initiativeParam_groupAttachment.Value == "0")
            {
                initiativeParam_limitedGroupHunt.Value = "0";
                initiativeParam_limitedGroupHunt.Enable = false;
                result.Add(initiativeParam_limitedGroupHunt);
            }
            // Runs after the group-status rule, so when both group statuses are "0" and index 2
            // and 3 are both "1", index 4 is first set to "0" and disabled, then set back to "1"
            // while still disabled, and the same object is added to the result twice.
            if (initiativeParam_autoSelectAvailableSite.Value == "1" && initiativeParam_enhancedBackgroundHunt.Value == "1")
            {
                if (initiativeParam_limitedGroupHunt.Value == "0")
                {
                    initiativeParam_limitedGroupHunt.Value = "1";
                    result.Add(initiativeParam_limitedGroupHunt);
                }
            }        
            // Same range rules as Update: lower bound 540 when the Q switch is "0", otherwise 180,
            // upper bound 10800, default 540; the linked parameter's Enable flag is not changed on
            // this path.
            if (initiativeParam_backgroundHuntStatus.Value == "1")
            {
                initiativeParam_enhancedBackgroundHunt.Enable = true;
                result.Add(initiativeParam_enhancedBackgroundHunt);
                if (initiativeParam_qBackgroundHuntStatus.Value == "0")
                {
                    var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                    passivityParam_qBackgroundHuntStatus.Min = 540;
                    passivityParam_qBackgroundHuntStatus.Max = 10800;
                    passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                    if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 540) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                    {
                        passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                    }  
                    result.Add(passivityParam_qBackgroundHuntStatus);

                }
                else
                {
                    var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);                    
                    passivityParam_qBackgroundHuntStatus.Min =180;
                    passivityParam_qBackgroundHuntStatus.Max = 10800;
                    passivityParam_qBackgroundHuntStatus.DefaultValue = "540";
                    if ((Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) < 180) || (Convert.ToInt32(passivityParam_qBackgroundHuntStatus.UiValue) > 10800))
                    {
                        passivityParam_qBackgroundHuntStatus.SetUIValue("540");
                    }
                    result.Add(passivityParam_qBackgroundHuntStatus);
                }
            }
            else
            {
                // With background hunt off, the linked parameter and index 3 are disabled, and the
                // Q switch is also returned although its own properties are not changed here; the
                // linked range is not reset on this path.
                var passivityParam_qBackgroundHuntStatus = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);
                passivityParam_qBackgroundHuntStatus.Enable = false;
                initiativeParam_enhancedBackgroundHunt.Enable = false;
                result.Add(passivityParam_qBackgroundHuntStatus);
                result.Add(initiativeParam_qBackgroundHuntStatus);
                result.Add(initiativeParam_enhancedBackgroundHunt);
            }
            return result;
        }
       
    }
}
