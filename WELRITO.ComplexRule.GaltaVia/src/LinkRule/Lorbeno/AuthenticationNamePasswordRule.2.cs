/*
 * Keeps the user-name and password parameters in step with an authentication selector. The
 * selector is the active parameter at relation index 0, and user name and password are the passive
 * parameters at indexes 0 and 1. With no event arguments, SetLen only adjusts their length and
 * enabled state from the selector's current value. When the selector is changed from the UI, both
 * fields are first reset to fixed initial values and then go through the same SetLen adjustment.
 * Only the UI path returns the passive collection; every other path returns null.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// 设置认证选择参数为CHAP时，相关参数-->
    /// </summary>
    public class AuthenticationNamePasswordRule : ComlpexRuleBase
    {
        /// <summary>
        /// Selector value that makes SetLen disable both fields.
        /// </summary>
        public const string NothingC = "0";
        /// <summary>
        /// Selector value that makes SetLen give both fields a length of 31.
        /// </summary>
        public const string CHAP = "2";

        public const string UserNameInitial = "user1";

        public const string PasswordInitial = "password";

        public override int GetLinkType()
        {
            return 4024;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            
            // Updates that do not come from the UI stop here, so the code below sees either null
            // args or a UI source.
            if ((args != null) && (args.Source != UpdateSource.Ui))
            {
                return null;
            }
            var AuthenticationConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var Authentication = initiativeParamBases.FirstOrDefault(u => u.Id == AuthenticationConfig.ParamId);
            var UserNameConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var PasswordConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var UserName = passivityParamBases.FirstOrDefault(u => u.Id == UserNameConfig.ParamId);
            var PassWord = passivityParamBases.FirstOrDefault(u => u.Id == PasswordConfig.ParamId);
            // With null args, length and enabled state follow the stored selector value, the field
            // values are kept, and null is returned.
            if (args == null)
            {
                if (UserName == null || PassWord == null)
                {
                    return null;
                }
                SetLen(Authentication, UserName, PassWord);
                return null;
            }
            if (args.Source == UpdateSource.Ui)
            {
                var args1 = args as ValueChangedArgs;
                var valueToUpdatePb = args1.CurrentParamBase;
                // A UI change to any parameter other than the selector leaves the fields
                // untouched.
                if (valueToUpdatePb.Id != AuthenticationConfig.ParamId)
                {
                    return null;
                }
                if (UserName == null || PassWord == null)
                {
                    return null;
                }
                // The reset runs before SetLen; the initial values have 5 and 8 characters, which
                // fit both the 31 and the 32 length.
                UserName.Value = UserNameInitial;
                PassWord.Value = PasswordInitial;
                // The changed parameter from the event is passed instead of Authentication, so the
                // newly chosen selector value decides the outcome.
                SetLen(valueToUpdatePb, UserName, PassWord);

            }

            return passivityParamBases;
        }
        /// <summary>
        /// Example: the value "2" gives length 31 with both fields enabled, "0" gives length 32
        /// with both disabled, and any other value gives length 32 with both enabled.
        /// </summary>
        private void SetLen(ParamBase Authentication,ParamBase UserName, ParamBase PassWord)
        {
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
    }
}
