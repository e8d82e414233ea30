/*
 * Raises a warning message for Air link type 20148 when the first initiative parameter holds "1".
 * AppliedPassivityParamRule reacts only to ValueChangedArgs and changes no parameter. It returns
 * an empty list after the check, or null when the inputs or the event type don't fit.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.DigtalBasicRules
{
    public class MonitorGroupsRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20148;
        }
        /// <summary>
        /// 获取通道产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Air;
        }
        /// <summary>
        /// Called when [filter complex link relation].
        /// </summary>
        /// <param name="initiativeParamBases">The initiative param bases.</param>
        /// <param name="passivityParamBases">The passivity param bases.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="args">The args.</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                       ICollection<ParamBase> passivityParamBases,
                                                                       ComplexLink relation,
                                                                       BaseSourceArgs args, TemplateBase template = null)
        {
            var list = new List<ParamBase>();
            //判断前置条件
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // Any other args type returns null before the parameter is read.
            if (!(args is ValueChangedArgs))
            {
                return null;
            }


            //获取参数
            var pb = initiativeParamBases.FirstOrDefault();
            if (pb == null)
            {
                return null;
            }
            // Compares the stored string, so only exactly "1" warns; "0" or any other text passes
            // silently.
            if (pb.Value == "1")
            {
                //弹框警告
                var logMsg = LanguagePackage.FindKey("MonitorGroupsTip");
                // The text comes from the language package under MonitorGroupsTip and goes out
                // through MessageHandler as a Warning. The value itself is left as set.
                MessageHandler(new MessageEventArgs(logMsg, MessageTypeEnum.Warning));
            }
            // Always empty here, since no passivity parameter is written whether or not the
            // warning fired.
            return list;
        }

    }
}
