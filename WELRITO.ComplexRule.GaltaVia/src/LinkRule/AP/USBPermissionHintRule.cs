/*
 * Warns when the USB permission parameter read from the device is at "0" and, if the user cancels
 * the warning, sets it to "1". It acts only on device loads; null args or any other source return
 * null. The result is a new list holding only the initiative parameter, not the passive collection
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.DataBaseService;
namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// USB Permission类型变更规则:变更时弹框提示提示内容对应多语言PP里MessageBox类的字符串“注意，如果设为Disable，重启后这个设置将失效。”
    /// </summary>
    public class USBPermissionHintRule : ComlpexRuleBase
    {
        /// <summary>
        /// The unselected and selected states, compared against and written to the parameter's
        /// string Value.
        /// </summary>
        private const string _unSelect = "0";
        private const string _select = "1";

        public override int GetLinkType()
        {
            return (int)ComplexRuleType.USBPermissionHintRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP322;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            // Together with the null check below, this lets only the LOAD_FROM_DEVICE source
            // through.
            if (args != null && args.Source != UpdateSource.LOAD_FROM_DEVICE)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }
            //如果参数是USB Permission
            var usbPermission = initiativeParamBases.FirstOrDefault(u => u.Id ==
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            List<ParamBase> passivityParamBase = new List<ParamBase>();
            // The returned list is built fresh and holds the initiative parameter, so callers get
            // that parameter back whether or not the prompt ran.
            passivityParamBase.Add(usbPermission);

            //提示
            if (usbPermission.Value == _unSelect)
            {
                //弹框提示
                MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("USBPermissionHint"), MessageTypeEnum.Warning);
                // The prompt is shown only when the value is "0"; any other value skips it.
                OnMessageHandler(messageEventArgs);
                if (messageEventArgs.IsCancel)
                {
                    // A cancelled prompt sets the parameter to "1" in place.
                    usbPermission.Value = _select;
                }
            }

            return passivityParamBase;
        }
    }
}
