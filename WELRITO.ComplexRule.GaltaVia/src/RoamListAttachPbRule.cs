/*
 * Enables or disables two dependent parameters in each roaming table according to whether the
 * controlling parameter in that table's attached data equals "1". AppliedPassivityParamRule
 * chooses which tables to update from args. Null args means a pass over every table in the block.
 * AddTable2d updates just the new table. UpdateParamValue updates only the table that holds the
 * edited instance of the controlling parameter. UpdatePbState finds the three parameters by id and
 * only flips their Enable flags, and every path in the rule returns null, so its whole effect is
 * that mutation.
 */
using System.Linq;
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
namespace WELRITO.ComplexRule
{
    class RoamListAttachPbRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x814;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PM_LTE_TD;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }


            #region 初始化配置表
            // Initiative entry with index 0 provides both the block id used to find the roaming
            // tables and the param id of the controlling parameter, so the three dispatch paths
            // below share it.
            InitiativeParam RoamingstayConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            #endregion
            #region 如果args为null，全局检查状态

            BlockData RoamTableBlock = BlockDataFactory.Instance.FindBlockData(RoamingstayConfig.BlockId, template);
            //如果args为null，根据 設置已駐留切換
            if (args == null)
            {
                // Without a block or a table set the global pass has nothing to scan and leaves
                // everything unchanged.
                if (RoamTableBlock == null || RoamTableBlock.Table2D == null)
                {
                    return null;
                }
                // Each table is evaluated on its own. A table whose controlling value is "1" has
                // its pair enabled, while a neighbour with "0" has its pair disabled.
                foreach (TableParam RoamTable in RoamTableBlock.Table2D.TableParams)
                {
                    UpdatePbState(RoamTable, relation, args, template);
                }
                return null;
            }
            #endregion

            #region 增加table2d
            if (args.Source == UpdateSource.AddTable2d)
            {
                AddTableArgs addArg = args as AddTableArgs;
                UpdatePbState(addArg.AddTable, relation, args, template);
            }
            #endregion

            #region 更新某个参数时判断
            else if (args.Source == UpdateSource.UpdateParamValue)
            {
                ValueChangedArgs vachanArg = args as ValueChangedArgs;
                //更新的参数不是设置已駐留切換返回
                if (vachanArg.CurrentParamBase.Id != RoamingstayConfig.ParamId)
                {
                    return null;

                }
                // The same param id repeats in every table, so UniqueId picks out the one table
                // whose attached instance was edited, and the other tables keep their current
                // state.
                TableParam RoamTable =
                    RoamTableBlock.Table2D.TableParams.FirstOrDefault(
                        x =>
                            x.AttachedData.Any(u => u.Id == RoamingstayConfig.ParamId &&
                            u.UniqueId == vachanArg.CurrentParamBase.UniqueId));
                UpdatePbState(RoamTable, relation, args, template);

            }
            #endregion
            return null;
        }

        private void UpdatePbState(TableParam RoamTable, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            #region 初始化配置项

            // Passive index 0 and index 1 name the two dependent parameters that follow the
            // controlling one.
            InitiativeParam RoamingstayConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam RoamRssiOffsetConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam RoamIntervalTimeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            #endregion
            ParamBase RoamingstayParamBase =
                    RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamingstayConfig.ParamId);
            ParamBase RoamRssiOffsetParamBase =
                    RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamRssiOffsetConfig.ParamId);
            ParamBase RoamIntervalTimeParamBase =
                    RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamIntervalTimeConfig.ParamId);
            // A table lacking any of the three parameters is skipped silently rather than partly
            // updated.
            if (RoamingstayParamBase == null || RoamRssiOffsetParamBase == null || RoamIntervalTimeParamBase == null)
            {
                return;
            }
            // The comparison is an exact string match against "1". Values "0", "2" or an empty
            // string all disable both dependent parameters.
            if (RoamingstayParamBase.Value.Equals("1"))//設置為已駐留切換
            {
                RoamRssiOffsetParamBase.Enable = true;
                RoamIntervalTimeParamBase.Enable = true;
            }
            else
            {
                RoamRssiOffsetParamBase.Enable = false;
                RoamIntervalTimeParamBase.Enable = false;

            }
        }

    }
}
