/*
 * Binds a link type to the Mle product for a virtual-update rule on the conventional receive
 * channel list alias, adding no logic of its own.
 */
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 射频逻辑通道-> 常规接收信道列表别名
    /// </summary>
    public class ConventionalRxListMemberAlias : VirtualUpdateComplexBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Mle;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.ConventionalRxListMemberAlias;
        }
    }
}
