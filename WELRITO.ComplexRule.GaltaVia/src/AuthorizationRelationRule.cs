/*
 * Partial composite rule that identifies itself to its base class through two overrides, each
 * returning an enum member named 凭证授权关系, one as an integer link type and one as a product type.
 */
using WELRITO.Data.BusinessData;
using System.Windows;
using System.Windows.Controls;
using Sharp.Common;
using CommonBase.BaseDefine;
using DotNet.Log4Net;
using WELRITO.DataManager;
using System.Windows.Threading;
using DBService;
using WELRITO.Config;
using DotNet.Language;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {

        #region 复合规则ID
        public override int GetLinkType()
        {
            // The cast turns the DevA_Operation member into its integer value, because this
            // override returns int.
            return (int)DevA_Operation.凭证授权关系;
        }

        /// <summary>
        /// 获取复核规则的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            // Unlike the link type, this value is returned as a LinkProductType enum and not cast
            // to an integer.
            return LinkProductType.凭证授权关系;
        }
        #endregion

    }
}
