/*
 * Disables twenty-five initiative parameters of a Q580 radio-information link when the rule is
 * called without source args. AppliedPassivityBlockRule checks its inputs and resolves one
 * parameter for each Index slot from 1 to 25 in the relation's initiative collection. It passes
 * each of them to SetEnable, which sets Enable to false, and then returns an empty block list. The
 * passive block data must be present and non-empty, but no block is read or changed, and the
 * template argument is not used.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 【FM无线电】
    /// </summary>
    public class RadioInformationRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkTypeEnums.RadioInformation;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Q580;
        }

        /// <summary>
        /// Although this is the block override, all its work is on initiative parameters; the block
        /// collection serves only as a gate, and the result carries no blocks.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            #region 判空

            // An empty initiative or passive collection is treated like a null one and also ends
            // the rule with null rather than an empty list.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            #endregion

            #region 规则返回null导出不处理

            // Any non-null args ends the rule here, whatever its source, so the disabling below
            // runs only on calls where args is null.
            if (args != null)
            {
                return null;
            }

            #endregion

            #region 参数
            //主参数
            ParamBase pb = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId == x.Id);
            //主参数
            ParamBase pb2 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId == x.Id);
            //从参数
            ParamBase pb3 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId == x.Id);
            //从参数
            ParamBase pb4 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId == x.Id);
            //从参数
            ParamBase pb5 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId == x.Id);
            //从参数
            ParamBase pb6 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId == x.Id);
            //从参数
            ParamBase pb7 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId == x.Id);
            //从参数
            ParamBase pb8 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId == x.Id);
            //从参数
            ParamBase pb9 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 9).ParamId == x.Id);
            //从参数
            ParamBase pb10 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 10).ParamId == x.Id);
            //从参数
            ParamBase pb11 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 11).ParamId == x.Id);
            //从参数
            ParamBase pb12 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 12).ParamId == x.Id);
            //从参数
            ParamBase pb13 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 13).ParamId == x.Id);
            //从参数
            ParamBase pb14 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 14).ParamId == x.Id);
            //从参数
            ParamBase pb15 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 15).ParamId == x.Id);
            //从参数
            ParamBase pb16 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 16).ParamId == x.Id);
            //从参数
            ParamBase pb17 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 17).ParamId == x.Id);
            //从参数
            ParamBase pb18 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 18).ParamId == x.Id);
            //从参数
            ParamBase pb19 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 19).ParamId == x.Id);
            //从参数
            ParamBase pb20 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 20).ParamId == x.Id);
            //从参数
            ParamBase pb21 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 21).ParamId == x.Id);
            //从参数
            ParamBase pb22 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 22).ParamId == x.Id);
            //从参数
            ParamBase pb23 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 23).ParamId == x.Id);
            //从参数
            ParamBase pb24 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 24).ParamId == x.Id);
            //从参数
            ParamBase pb25 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 25).ParamId == x.Id);

            #endregion

            //以下传参都要禁用
            SetEnable(pb);
            // Parameters are switched off in slot order from 1 to 25. Slot 0 of the initiative
            // collection is never looked up, so a parameter placed there keeps its current Enable
            // state. Each of these slots is expected to match a parameter id, because SetEnable
            // writes to its argument without a null check.
            SetEnable(pb2);
            SetEnable(pb3);
            SetEnable(pb4);
            SetEnable(pb5);
            SetEnable(pb6);
            SetEnable(pb7);
            SetEnable(pb8);
            SetEnable(pb9);
            SetEnable(pb10);
            SetEnable(pb11);
            SetEnable(pb12);
            SetEnable(pb13);
            SetEnable(pb14);
            SetEnable(pb15);
            SetEnable(pb16);
            SetEnable(pb17);
            SetEnable(pb18);
            SetEnable(pb19);
            SetEnable(pb20);
            SetEnable(pb21);
            SetEnable(pb22);
            SetEnable(pb23);
            SetEnable(pb24);
            SetEnable(pb25);

            // Once the parameters are disabled, the result is a new empty list rather than null.
            // Null stays reserved for the early exits above, so the two outcomes return different
            // values.
            return new List<BlockData>();
        }

        /// <summary>
        /// 禁用
        /// </summary>
        /// <param name="pb"></param>
        private void SetEnable(ParamBase pb)
        {
            // Only Enable is changed, always to false; the value and range of the parameter stay
            // as they were, and a second call leaves it disabled.
            pb.Enable = false;
        }
    }
}
