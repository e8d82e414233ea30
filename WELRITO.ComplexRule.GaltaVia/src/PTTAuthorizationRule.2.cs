/*
 * Forces the passive authorization parameter (passive Index 0) to "1" when either of two visible
 * initiative parameters (Index 0 and Index 1) holds "0". In every other case its value is left as
 * it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 基于关系规则的规定的调度台PTT鉴权,主用户编号，主调度台编号，CT000621鉴权 ，组成S_PTT鉴权参数
    /// </summary>
    public class PTTAuthorizationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SCPS;
        }

        /// <summary>
        /// 获得关系类型ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 3013;    //对应一个主用户编号的PTT鉴权
        }

        /// <summary>
        ///调度应用. 根据两个物理话机的选号设置应用 ,鉴权调度台(Commander) PTT鉴权管理方法     
        ///1.确定是PTT集中控制，CT000621鉴权
        ///2.确定主用户鉴权和主调度台鉴权的初始参数   Authorization_of_commander
        ///3.如果主用户的鉴权值为无限制，那么主调度台的鉴权也统一为无限制
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty input returns null. The relation must also define initiative Index 0
            // and 1 and passive Index 0, and each must be present in the passed collections.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            //主鉴值
            ParamBase pbInAuth = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId); ;
            ////主调度台
            ParamBase pbWatchFlag = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            ////附属鉴权
            ParamBase pbOutAuth = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            //检测是否显示
            if (pbInAuth.Visiable && pbInAuth.Value == "0")
            {
                // Hidden parameters are ignored. For example, visible values "0" and "2" still
                // give "1", because one match is enough.
                pbOutAuth.Value = "1";
            }
            if (pbWatchFlag.Visiable && pbWatchFlag.Value == "0")
            {
                pbOutAuth.Value = "1";
            }
            // Returns the same passive collection, changed in place or unchanged.
            return passivityParamBases;
        }
    }
}
