/*
 * Ties an authentication-mode parameter to a user-name and password pair: the mode decides the
 * maximum length of both fields and whether they can be edited. The mode comes from the relation's
 * index-0 initiative config, and the pair from the index-0 and index-1 passive configs, each
 * matched by ParamId. On the first call (null args), only the lengths and enabled state are set
 * from the current mode. When the mode parameter itself changes, both values are also reset to
 * their initial constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    public class AuthenticationNamePasswordRule : ComlpexRuleBase
    {
        /// <summary>
        /// 无验证
        /// </summary>
        public const string NothingC = "0";
        /// <summary>
        /// CHAP
        /// </summary>
        public const string CHAP = "2";
        /// <summary>
        /// 现在用户名初始值
        /// </summary>
        public const string UserNameInitial = "user1";
        /// <summary>
        /// 口令初始值
        /// </summary>
        public const string PasswordInitial = "password";

        public override int GetLinkType()
        {
            return (int)ComplexLinkEnum.B_SCTRL_AUTH_MODE_TO_B_SCTRL_AUTH_NAME_PASSWORD;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.T;
        }

        #region override of ComlpexRuleBase

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs return null before any parameter is looked up or touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Only the first call (null args) and parameter-value changes get past here; any other
            // update source returns null.
            if (args != null && args.Source != UpdateSource.Param)
            {
                return null;
            }

            var AuthenticationConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var AuthenticationParam = initiativeParamBases.FirstOrDefault(u => u.Id == AuthenticationConfig.ParamId);
            var UserNameConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var PasswordConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var UserName = passivityParamBases.FirstOrDefault(u => u.Id == UserNameConfig.ParamId);
            var Password = passivityParamBases.FirstOrDefault(u => u.Id == PasswordConfig.ParamId);
            // The first call keeps the stored user name and password and only applies the length
            // and enabled state. It returns null instead of the passive collection.
            if (args == null)
            {
                if (UserName == null || Password == null)
                {
                    return null;
                }
                SetLen(AuthenticationParam, UserName, Password);
                return null;
            }

            if (args.Source == UpdateSource.Param)
            {
                var paramBase = ((ValueChangedArgs)args).CurrentParamBase;
                // A value change to any other parameter in the relation leaves the pair untouched.
                if (paramBase.Id != AuthenticationConfig.ParamId)
                {
                    return null;
                }
                if (UserName == null || Password == null)
                {
                    return null;
                }
                // A new mode resets both values to the initial constants before the new limits are
                // applied.
                UserName.Value = UserNameInitial;
                Password.Value = PasswordInitial;
                // The changed parameter from the event decides the limits here, not the
                // AuthenticationParam looked up earlier.
                SetLen(paramBase, UserName, Password);
            }

            // Returned only on the mode-change path, after the pair was reset.
            return passivityParamBases;
        }

        /// <summary>
        /// 根据验证模式确定用户名口令Len
        /// </summary>
        private void SetLen(ParamBase Authentication, ParamBase UserName, ParamBase PassWord)
        {
            // The limit depends only on whether the mode is CHAP. For example, mode "2" gives Len
            // 31 and both fields enabled, while any other mode gives Len 32.
            if (Authentication.Value.Equals(CHAP))
            {
                UserName.Len = 31;
                PassWord.Len = 31;
                UserName.Enable = true;
                PassWord.Enable = true;
            }
            else
            {
                UserName.Len = 32;
                PassWord.Len = 32;

                // Among non-CHAP modes, only "0" disables both fields. For example, "1" gives Len
                // 32 and both fields stay editable.
                if (Authentication.Value.Equals(NothingC))
                {
                    UserName.Enable = false;
                    PassWord.Enable = false;
                }
                else
                {
                    UserName.Enable = true;
                    PassWord.Enable = true;
                }
            }
        }

        #endregion
    }
}
