/*
 * Supplies only the product type and link type for the conventional RX list member alias link, so
 * all other behaviour comes from VirtualUpdateComplexBase.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 电话信息-群组成员别名列表-常规
    /// </summary>
    public class ConventionalRxListMemberAlias : VirtualUpdateComplexBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Conventional;
        }

        public override int GetLinkType()
        {
            return (int)ComplexLinkType.ConventionRxListMemberAlias;
        }
    }
}
