/*
 * Enables or disables two parameters attached to each 2D table page, depending on a third
 * parameter on the same page, for the IXSANIX scan-list links. The initiative entry with Index 0
 * names the block and the controlling parameter; the passive entries with Index 0 and 1 name the
 * two dependents. The initial pass with no args updates every page. An Add event updates only the
 * added page. A ValueChanged event on the controlling parameter updates only the page that holds
 * that exact parameter instance. AppliedPassivityParamRule always returns null.
 */
using DotNet.Utilities;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using G2CPS.CPSInterface;
using DotNet.Language;
using DotNet.Log;
using System.Windows.Controls;
using System.ComponentModel.Composition;
namespace WELRITO.ComplexRule
{
    [Export("CPS/ScanList/ComplexRule", typeof(ICPSComplexRule))]
    class RoamListAttachPbRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return Convert.ToInt32(Data.CPSLinkType.ComplexLinkType.ScanList_RoamList_UseTimeInter_2068);
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }
        /// <summary>
        /// 根据规则修改参数输入
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns>受影响的被动参数 (如果已经修改Table的数据，但是这个Table没有在返回列表里面的时候，需要调用ChannQueueManager的EditRowOfChannelList进行通道队列关联处理）</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or no passive entries, end the rule with no result.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false ||
                relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            {
                return null;
            }
            InitiativeParam RoamingstayConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData RoamBlock = BlockDataFactory.Instance.FindBlockData(RoamingstayConfig.BlockId, template);
            // The null block and table checks happen only on this initial pass; the event branches
            // below use RoamBlock directly.
            if (args == null)//第一次初始化                 
            {
                if (RoamBlock == null || RoamBlock.Table2D == null)
                {
                    return null;
                }
                foreach (var table in RoamBlock.Table2D.TableParams)
                {
                    UpdatePbState(table, relation, args, template);
                }
                return null;
            }
            // The Add and ValueChanged checks are independent; any other source leaves the
            // parameters unchanged.
            if (args.Source == UpdateSource.Add)
            {
                var rs = args as AddTableArgs;
                this.UpdatePbState(rs.AddTable, relation, args, template);
            }
            if (args.Source == UpdateSource.ValueChanged)
            {
                var rs = args as ValueChangedArgs;
                // Changes to any parameter other than the controlling one are ignored.
                if (rs.CurrentParamBase.Id != RoamingstayConfig.ParamId)
                {
                    return null;
                }
                TableParam RoamTable = null;
                // Matches on UniqueId because every page carries a parameter with the same Id, so
                // the Id alone cannot tell which page was edited.
                RoamTable = RoamBlock.Table2D.TableParams.FirstOrDefault(x =>
                {
                    return x.AttachedData.FirstOrDefault(u => u.Id == RoamingstayConfig.ParamId)?.UniqueId == rs.CurrentParamBase.UniqueId;
                });
                this.UpdatePbState(RoamTable, relation, args, template);
            }
            return null;
        }
        /// <summary>
        /// Re-reads the three config entries from the relation on each call, then finds the
        /// matching parameters on the given page.
        /// </summary>
        void UpdatePbState(TableParam RoamTable, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            InitiativeParam RoamingstayConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam RoamRssiOffsetConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam RoamIntervalTimeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            ParamBase pbRoanmingstay = RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamingstayConfig.ParamId);
            ParamBase pbRoamRssiOffsetConfig = RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamRssiOffsetConfig.ParamId);
            ParamBase paRoamIntervalTimeConfig = RoamTable.AttachedData.FirstOrDefault(x => x.Id == RoamIntervalTimeConfig.ParamId);
            // If any of the three is missing on the page, the enabled states stay unchanged.
            if (pbRoanmingstay == null || pbRoamRssiOffsetConfig == null || paRoamIntervalTimeConfig == null)
            {
                return;
            }
            // Only the exact value "1" enables both dependents; any other value, such as "0",
            // disables them.
            if (pbRoanmingstay.Value.Equals("1"))
            {
                pbRoamRssiOffsetConfig.Enable = true;
                paRoamIntervalTimeConfig.Enable = true;
            }
            else
            {
                pbRoamRssiOffsetConfig.Enable = false;
                paRoamIntervalTimeConfig.Enable = false;
            }
        }
    }
}
