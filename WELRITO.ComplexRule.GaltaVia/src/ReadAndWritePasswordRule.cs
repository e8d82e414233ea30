/*
 * Links the handset's write-lock and read-lock switches, initiative indexes 1 and 2, to their
 * password fields, the passive entries with the same indexes. Each password field is enabled only
 * while its switch is "1", and turning a switch on opens a password dialog. Confirming stores the
 * typed password in the field; cancelling sets the switch back to "0" and disables the field.
 * AppliedPassivityParamRule also registers both password fields in
 * SpecialParamCenter.NeedHideEyeBtnPassWordPbs, and it returns the parameters it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 听筒部读密码与写密码复杂链接，勾选读密码或写密码时弹窗输入密码，取消输入则不勾选
    /// </summary>
    internal class ReadAndWritePasswordRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase 成员

        public override int GetLinkType()
        {
            return 20145;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MsHandset;
        }

        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Null marks a call where the rule can't apply; a non-null empty list means nothing
            // needed updating.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            #region 密码特殊处理，不需要眼睛按钮
            // This registration runs before the parameters are looked up. It therefore happens
            // even when the method later returns null, and it repeats on every call to the shared
            // static collection.
            WELRITO.Data.SpecialParamCenter.NeedHideEyeBtnPassWordPbs.Add(relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            WELRITO.Data.SpecialParamCenter.NeedHideEyeBtnPassWordPbs.Add(relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
            #endregion
            List<ParamBase> rtnParam = new List<ParamBase>();
            //写参数ID
            int cPSWriteLockPbId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            int cPSReadLockPbId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            //先找出主动参数
            ParamBase p1 = initiativeParamBases.FirstOrDefault(x => x.Id == cPSWriteLockPbId);
            ParamBase p2 = initiativeParamBases.FirstOrDefault(x => x.Id == cPSReadLockPbId);

            //找出被动参数
            ParamBase r1 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            ParamBase r2 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
            // All four parameters must be present; otherwise nothing is enabled, prompted or
            // returned.
            if (p1 == null || p2 == null || r1 == null || r2 == null)
            {
                return null;
            }
            // Enable is refreshed on every call, including events that are not value changes.
            // These two assignments alone add nothing to the returned list.
            r1.Enable = (p1.Value == "1");
            r2.Enable = (p2.Value == "1");
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            // Only a value-change event can open a dialog. Any other argument type stops after the
            // Enable sync and returns an empty list.
            if (valueArgs != null)
            {
                // The dialog opens only when the write switch itself was edited and is now "1";
                // turning the switch off never prompts.
                if (valueArgs.CurrentParamBase.Id == cPSWriteLockPbId && p1.Value == "1")
                {
                    PassWordPopRes passWordResult = PassWordBoxHelper.Show(r1.Alias, PopWinFun.EditTPD, null, null, 0);
                    // Any dialog result other than Confirm is handled as a cancel.
                    if (passWordResult.passWordResult == PassWordResult.Confirm)
                    {
                        r1.Value = passWordResult.userInputePwd;
                        r1.Enable = true;
                        rtnParam.Add(r1);
                    }
                    else
                    {
                        // The switch is reset as well and returned together with the password
                        // field, so both carry the cancelled state back to the caller.
                        p1.Value = "0";//取消的时候写密码不选
                        r1.Enable = false;
                        rtnParam.Add(p1);
                        rtnParam.Add(r1);
                    }
                }
                // Mirrors the write-lock branch for the read-lock switch and its password field.
                if (valueArgs.CurrentParamBase.Id == cPSReadLockPbId && p2.Value == "1")
                {
                    PassWordPopRes passResult = PassWordBoxHelper.Show(r2.Alias, PopWinFun.EditTPD, null, null, 0);
                    if (passResult.passWordResult == PassWordResult.Confirm)
                    {
                        r2.Value = passResult.userInputePwd;
                        r2.Enable = true;
                        rtnParam.Add(r2);
                    }
                    else
                    {
                        p2.Value = "0";//取消的时候读密码不选
                        r2.Enable = false;
                        rtnParam.Add(p2);
                        rtnParam.Add(r2);
                    }
                }
            }

            return rtnParam;
        }
        #endregion
    }


}
