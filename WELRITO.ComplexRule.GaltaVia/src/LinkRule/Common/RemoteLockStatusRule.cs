/*
 * On first load (null args), forces the relation's initiative parameter at Index 0 to the unlock
 * value. Every path returns null, and non-null args change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
namespace WELRITO.ComplexRule.LinkRule.Common
{
    /// <summary>
    /// 锁车状态联动规则
    /// </summary>
    public class RemoteLockStatusRule :ComlpexRuleBase
    {
        /// <summary>
        /// This is the string written as the default status.
        /// </summary>
        public const string UnLock="0";

        public override int GetLinkType()
        {
            return 11;
        }

        public override LinkProductType GetProdcutType()
        {
            //for TSB,TT18,TRIP,TT18PLUS
            return LinkProductType.TVS_IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) ||
                (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }

            // The relation's initiative entry with Index 0 gives the ParamId that selects the lock
            // status parameter from the passed collection.
            var RemoteLockStatusParam = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId));

            //是第一次加载配置文件的初始化值
            if (args == null)
            {
                //默认值为解锁
                RemoteLockStatusParam.Value = UnLock;
                return null;
            }
            else
            { 
                // Any non-null args leaves the lock status as it is, yet still returns null like
                // the load path.
                return null;

            }
              
        }
    }
}
