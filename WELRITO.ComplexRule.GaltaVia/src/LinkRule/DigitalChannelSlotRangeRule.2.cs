/*
 * Links a slot parameter, a follower parameter and a priority parameter within the rows of one
 * CP200D channel table. AppliedPassivityParamRule resolves parameter ids from the relation by
 * index, then runs three setters on each row in a fixed order. SetDigitalChannelSlot rebuilds the
 * slot range from a controlling value. SetChannelPTrunkingDesignedTXslotPb enables or clears the
 * follower depending on the slot. SetDigitalChanneltPriorityInterrupt enables or clears the
 * priority parameter depending on both of them. A table load or a null argument updates every row
 * plus the data template and returns null. A grid edit updates only the current row and returns
 * the parameters it touched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special.Common;
using CommonBase.BaseDefine;
using G2CPS.DBService;
using DotNet.Utility;
using System.Diagnostics.Eventing;

namespace WELRITO.ComplexRule.LinkRule
{
    [Export(typeof(IComlpexRuleBase))]
    public class DigitalChannelSlotRangeRule : ComlpexRuleBase
    {
        #region Constructors

        #endregion

        #region Properties

        #endregion

        #region Public Method

        #endregion

        #region Override Method


        public override int GetLinkType()
        {
            return 2080;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CP200D;
        }

        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Only grid edits, table loads and a null argument go further; any other update source
            // changes nothing.
            if (args != null && args.Source != UpdateSource.GridView && args.Source != UpdateSource.TableLoaded)
            {
                return null;
            }

            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
               !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Relation indexes select parameters by role. Initiative 3 controls the slot range and
            // passive 0 is the slot itself. Initiative 5 follows the slot, initiatives 6 and 7 are
            // the extra conditions, and passive 1 is the parameter enabled last.
            var priorityInterruptParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            var EncodeParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            var DecodeParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
          

            var reliablePriorityInterruptId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            var TrunkingDesignedTXslotParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var PortableTelephoneConferenceParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            

            // All three setters work on rows of the block that holds the initiative index 3
            // parameter.
            var dblockData = BlockDataFactory.Instance.FindBlockData(TrunkingDesignedTXslotParamId.BlockId, template);

            if (dblockData == null || dblockData.Table == null)
            {
                return null;
            }

            if ((args == null) || (args != null && args.Source == UpdateSource.TableLoaded))
            {
                // The order matters. The slot may be reset to 0 first, which disables and clears
                // the follower. A cleared follower then leaves the passive index 1 parameter
                // disabled.
                foreach (var row in dblockData.Table.RowParams)
                {
                    SetDigitalChannelSlot(row, TrunkingDesignedTXslotParamId.ParamId, PortableTelephoneConferenceParamId.ParamId);

                    SetChannelPTrunkingDesignedTXslotPb(row, PortableTelephoneConferenceParamId.ParamId, priorityInterruptParamId.ParamId);

                    SetDigitalChanneltPriorityInterrupt(row, reliablePriorityInterruptId.ParamId, priorityInterruptParamId.ParamId, PortableTelephoneConferenceParamId.ParamId, EncodeParamId.ParamId, DecodeParamId.ParamId);
                }

                {
                    // The data template gets the same three steps, so it stays consistent with the
                    // updated rows.
                    SetDigitalChannelSlot(dblockData.Table.DataTemplate, TrunkingDesignedTXslotParamId.ParamId, PortableTelephoneConferenceParamId.ParamId);
                    var DataTemplate = dblockData.Table.DataTemplate;

                    SetChannelPTrunkingDesignedTXslotPb(dblockData.Table.DataTemplate, PortableTelephoneConferenceParamId.ParamId, priorityInterruptParamId.ParamId);

                    SetDigitalChanneltPriorityInterrupt(DataTemplate, reliablePriorityInterruptId.ParamId, priorityInterruptParamId.ParamId, PortableTelephoneConferenceParamId.ParamId, EncodeParamId.ParamId, DecodeParamId.ParamId);
                }

                // Bulk updates return null, because all changes are made in place on the rows.
                return null;
            }
            if (args.Source == UpdateSource.GridView)
            {
                // Grid edits arrive as RowValueChangedArgs, and only their CurrentRow is updated.
                var GridView = args as RowValueChangedArgs;
                var effectedParamBases = new List<ParamBase>();
                effectedParamBases.AddRange(SetDigitalChannelSlot(GridView.CurrentRow, TrunkingDesignedTXslotParamId.ParamId, PortableTelephoneConferenceParamId.ParamId));

                effectedParamBases.AddRange(SetChannelPTrunkingDesignedTXslotPb(GridView.CurrentRow, PortableTelephoneConferenceParamId.ParamId, priorityInterruptParamId.ParamId));

                effectedParamBases.AddRange(SetDigitalChanneltPriorityInterrupt(GridView.CurrentRow, reliablePriorityInterruptId.ParamId, priorityInterruptParamId.ParamId, PortableTelephoneConferenceParamId.ParamId, EncodeParamId.ParamId, DecodeParamId.ParamId));

                return effectedParamBases;
            }

            return null;
        }

        #endregion

        #region Eventy

        #endregion

        #region Private Method

        private List<ParamBase> SetDigitalChannelSlot(RowItemParam row,int GPSSwitchConfig ,int slotOperationConfig)
        {
            var effectedParamBases = new List<ParamBase>();
            var newDictionarySlot = new Dictionary<string, string>();

            var GPSSwitchConfigParamBase = row.GetParamByParamId(GPSSwitchConfig);

            var slotOperationConfigParamBase = row.GetParamByParamId(slotOperationConfig);

            // Without a range, null is returned and the slot keeps its value and range.
            if (slotOperationConfigParamBase.CollectionRange == null)
            {
                return null;
            }

            var rangeList = slotOperationConfigParamBase.CollectionRange.Values;

            if (rangeList == null || !rangeList.Any())
            {
                return null;
            }

            // Only the first two entries of the current range are carried over, so that range must
            // hold at least two entries.
            newDictionarySlot.Add(rangeList.ElementAt(0).Key, rangeList.ElementAt(0).Value);
            newDictionarySlot.Add(rangeList.ElementAt(1).Key, rangeList.ElementAt(1).Value);

            // A controlling value of 0 adds a third option with key 2 and the localized PTtrunk
            // text.
            if (GPSSwitchConfigParamBase.Value.Equals("0"))//GPS switchOff
            {
                newDictionarySlot.Add("2", LanguagePackage.FindKey("PTtrunk"));
                slotOperationConfigParamBase.SetRange(newDictionarySlot);
            }
            else if (GPSSwitchConfigParamBase.Value.Equals("1"))//GPS switchOn
            {
                // A controlling value of 1 keeps only the two entries and resets a slot value
                // outside them to 0. Example: with range 0, 1, 2 and slot value 2, the range
                // narrows to 0 and 1 and the slot becomes 0. Any other controlling value leaves
                // the range unchanged.
                if (!newDictionarySlot.ContainsKey(slotOperationConfigParamBase.Value))
                {
                    slotOperationConfigParamBase.SetRamValue("0", false);
                }
                slotOperationConfigParamBase.SetRange(newDictionarySlot);
            }

            // The slot parameter is reported as touched whether or not its range changed.
            effectedParamBases.Add(slotOperationConfigParamBase);

            return effectedParamBases;
        }

        /// <summary>
        /// Enables the follower only when the slot value is 2. Any other slot value disables the
        /// follower and writes 0 into it, and the next step reads that 0.
        /// </summary>
        private List<ParamBase> SetChannelPTrunkingDesignedTXslotPb(RowItemParam row,int slotOperationConfig, int PTrunkingDesignedTXslotId)
        {
            var effectedParamBases = new List<ParamBase>();

            var cbbPTrunkingDesignedTXslotParamBase = row.GetParamByParamId(PTrunkingDesignedTXslotId);

            var channelSlotOperationParamList = row.GetParamByParamId(slotOperationConfig);

            // If either parameter is missing from the row, null is returned and nothing changes.
            if (cbbPTrunkingDesignedTXslotParamBase == null || channelSlotOperationParamList == null)
            {
                return null;
            }

            if (channelSlotOperationParamList.Value.Equals("2"))
            {
                cbbPTrunkingDesignedTXslotParamBase.Enable = true;
            }
            else
            {
                cbbPTrunkingDesignedTXslotParamBase.Enable = false;
                cbbPTrunkingDesignedTXslotParamBase.SetRamValue("0", false);
            }

            effectedParamBases.Add(cbbPTrunkingDesignedTXslotParamBase);

            return effectedParamBases;
        }

        /// <summary>
        /// Enables the passive index 1 parameter only when the follower is 0, the slot is 2, and
        /// either the encode or decode value is 1. Otherwise the parameter is disabled and set to
        /// 0. Example: follower 0, slot 2, encode 0 and decode 1 enable it, while follower 1
        /// disables it.
        /// </summary>
        private List<ParamBase> SetDigitalChanneltPriorityInterrupt(RowItemParam row, int reliablePriorityInterruptId, int PTrunkingDesignedTXslotId, int slotOperationConfig, int EncodeId, int DecodeId)
        {
            var effectedParamBases = new List<ParamBase>();

            var portableTelephonepbParam = row.GetParamByParamId(PTrunkingDesignedTXslotId);

            var SlavechannelParam = row.GetParamByParamId(slotOperationConfig);
            var channelEncodepbParam = row.GetParamByParamId(EncodeId);
            var channelDecodepbParam = row.GetParamByParamId(DecodeId);

            var reliablePriorityInterrupt = row.GetParamByParamId(reliablePriorityInterruptId);

            if (portableTelephonepbParam == null || SlavechannelParam == null || channelEncodepbParam == null || channelDecodepbParam == null)
            {
                return null;
            }
            if (portableTelephonepbParam.Value.Equals("0") && SlavechannelParam.Value.Equals("2") && ( channelEncodepbParam.Value.Equals("1") || channelDecodepbParam.Value.Equals("1")))
            {
                reliablePriorityInterrupt.Enable = true;
            }
            else
            {
                reliablePriorityInterrupt.Enable = false;

                reliablePriorityInterrupt.SetRamValue("0", false);
            }

            effectedParamBases.Add(reliablePriorityInterrupt);

            return effectedParamBases;
        }
        #endregion
    }
}
