/*
 * On the initial pass only, this IXSANIX complex-link rule writes each item's zero-based position
 * into a helper parameter. It is exported under the scan-list rule contract.
 * AppliedPassivityParamRule takes the initiative entries with Index 3, 5, 7 and 9 and looks up the
 * block each one names. It then calls InitRowId on the first three blocks' table rows and
 * InitAttachId on the last block's 2D table pages. A parameter is written only when it is found
 * and flagged IsAssistParam. Every path returns null, so no passive parameter is ever reported as
 * affected.
 */
using DotNet.Utilities;
using WELRITO.Config;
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
using WELRITO.Data;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
namespace WELRITO.ComplexRule
{
    [Export("CPS/ScanList/ComplexRule", typeof(ICPSComplexRule))]
    public class AssistActualIDPbInit : ComlpexRuleBase
    {
        /// <summary>
        /// Reports the complex link type this rule serves, as the enum value converted to int.
        /// </summary>
        public override int GetLinkType()
        {
            return Convert.ToInt32(Data.CPSLinkType.ComplexLinkType.ScanList_RoamList_N2I_2066);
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
            // Null or empty inputs, or a relation with no passive entries, end the rule with no
            // result.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false ||
                relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            {
                return null;
            }
            // Only the initial call, made with no event args, renumbers; any change event returns
            // here without touching data.
            if (args != null)
            {
                return null;
            }
            // The Index 3, 5 and 7 entries each name a block whose table rows get numbered, and
            // the entry's ParamId picks the parameter to write.
            InitiativeParam RoamingstayConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            BlockData RoamBlock = BlockDataFactory.Instance.FindBlockData(RoamingstayConfig.BlockId, template);
            InitRowId(RoamBlock.Table.RowParams, RoamingstayConfig);

            InitiativeParam RoamingstayzoneConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            BlockData RoamzoneBlock = BlockDataFactory.Instance.FindBlockData(RoamingstayzoneConfig.BlockId, template);
            InitRowId(RoamzoneBlock.Table.RowParams, RoamingstayzoneConfig);

            InitiativeParam ChannelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
            BlockData ChannelConfigBlock = BlockDataFactory.Instance.FindBlockData(ChannelConfig.BlockId, template);
            InitRowId(ChannelConfigBlock.Table.RowParams, ChannelConfig);

            // The Index 9 entry names a block whose 2D table is numbered per page rather than per
            // row.
            InitiativeParam CtcodeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            BlockData CtcodeBlock = BlockDataFactory.Instance.FindBlockData(CtcodeConfig.BlockId, template);
            InitAttachId(CtcodeBlock.Table2D, CtcodeConfig);
            // Returns null even after the writes above, so callers see no affected passive
            // parameters.
            return null;
        }
        /// <summary>
        /// Writes the page index i as text into page i's attached parameter whose Id equals
        /// Config.ParamId. For example, three pages get "0", "1" and "2". A null table or page list
        /// writes nothing.
        /// </summary>
        private void InitAttachId(Table2dParam table2D, InitiativeParam Config)
        {
            if (table2D == null || table2D.TableParams == null)
            {
                return;
            }
            for (int i = 0; i < table2D.TableParams.Count; i++)
            {
                var ss = table2D.TableParams[i].AttachedData;
                ParamBase pb = ss.FirstOrDefault(x => x.Id == Config.ParamId);
                if (pb != null && pb.IsAssistParam)
                {
                    pb.SetRamValue(i.ToString());
                }
            }
        }
        /// <summary>
        /// Row counterpart of InitAttachId: row i gets the text of i in its parameter with
        /// Config.ParamId. For example, a fourth row gets "3". Null rows or a null config write
        /// nothing.
        /// </summary>
        private void InitRowId(ObservableCollection<RowItemParam> rows, InitiativeParam Config)
        {
            if (rows == null || Config == null)
            {
                return;
            }
            for (int i = 0; i < rows.Count; i++)
            {
                ParamBase pb = rows[i].GetParamByParamId(Config.ParamId);
                // Parameters not flagged as assist keep their value, though their position is
                // still counted.
                if (pb != null && pb.IsAssistParam)
                {
                    pb.SetRamValue(i.ToString());
                }
            }
        }
    }
}
