/*
 * Keeps the digital channel work mode, time-slot operation, designed slot and reliable priority
 * interrupt parameters of each channel row consistent with one another. The entry method finds the
 * linked parameters by their index in the link definition and takes the rows from the block that
 * holds the work mode. It then runs three setters in a fixed order, either on one edited row or on
 * every row plus the table's DataTemplate. Each setter reads values that the one before it may
 * have just reset, so the slot operation is settled first, then the designed slot, then the
 * priority interrupt. Each setter returns the parameters it touched, so a row-level change can
 * report them to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;


namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 因数字信道工作时隙操作能配置为IP Trunk(工数由两个参数控制，数字信道工作模式和数字信道工作时隙操作),两个参数联动范围和值设置通过此规则实现
    /// </summary>
    public class DigitalChannelSlotRangeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2080;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }
        /// <summary>
        /// 特殊设置一下联动规则执行次序
        /// 
        /// </summary>
        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }


        /// <summary>
        /// Load (null args) and ValueChanged recompute every row and return null. RowValueChanged
        /// recomputes only the current row and returns the parameters the three setters touched.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any source other than the two value-change kinds stops here. A null args falls
            // through and is handled like a load.
            if (args != null && args.Source != UpdateSource.RowValueChanged && args.Source != UpdateSource.ValueChanged)
            {
                return null;
            }

            // All collections must be present and non-empty before the index lookups below.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            //主动参数 数字信道可订阅时隙
            var PTrunkingDesignSlot = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            //主动参数 编码
            var EncodeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            //主动参数 解码
            var DecodeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
            //被动参数 可靠优先中断
            var reliablePriorityInterrupt = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            //主动参数 数字信道工作模式
            var workMode = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            //被动参数 时隙操作
            var slotOperation = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // The Index values above are positions in the link definition, not ParamIds. The
            // ParamId of each entry is what gets looked up in each row of the block found here.
            var dict_BlockData = BlockDataFactory.Instance.FindBlockData(workMode.BlockId, template);
            if (dict_BlockData == null || dict_BlockData.Table == null)
            {
                return null;
            }
            // A load or a general value change can affect any row, so every row is recomputed
            // rather than only one.
            if (args == null || (args != null && args.Source == UpdateSource.ValueChanged))
            {
                foreach (var row in dict_BlockData.Table.RowParams)
                {
                    #region 数字信道工作时隙联动设置变集
                    //数字信道时隙设置
                    SetDigitalChannelSlot(row, workMode.ParamId, slotOperation.ParamId);
                    //数字信道可订阅时隙设置
                    SetChannelPTrunkingDesignedTXslotPb(row, slotOperation.ParamId, PTrunkingDesignSlot.ParamId);
                    //数字信道可靠优先中断设置
                    SetDigitalChanneltPriorityInterrupt(row, reliablePriorityInterrupt.ParamId,
                        PTrunkingDesignSlot.ParamId, slotOperation.ParamId, EncodeParam.ParamId,
                        DecodeParam.ParamId);
                    #endregion
                }
                // The table's DataTemplate goes through the same three steps, in the same order,
                // as the existing rows.
                SetDigitalChannelSlot(dict_BlockData.Table.DataTemplate, workMode.ParamId, slotOperation.ParamId);
                SetChannelPTrunkingDesignedTXslotPb(dict_BlockData.Table.DataTemplate, slotOperation.ParamId, PTrunkingDesignSlot.ParamId);
                SetDigitalChanneltPriorityInterrupt(dict_BlockData.Table.DataTemplate, reliablePriorityInterrupt.ParamId,
                    PTrunkingDesignSlot.ParamId, slotOperation.ParamId, EncodeParam.ParamId,
                        DecodeParam.ParamId);
                // The rows were changed in place, so nothing is returned on this path.
                return null;
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                // Only the edited row is recomputed, and the touched parameters from all three
                // steps are gathered into one list for the caller.
                var sargs = (RowValueChangedArgs)args;
                var changeParam = new List<ParamBase>();
                changeParam.AddRange(
                    SetDigitalChannelSlot(sargs.CurrentRow, workMode.ParamId, slotOperation.ParamId));
                changeParam.AddRange(
                    SetChannelPTrunkingDesignedTXslotPb(sargs.CurrentRow, slotOperation.ParamId, PTrunkingDesignSlot.ParamId));
                changeParam.AddRange(
                      SetDigitalChanneltPriorityInterrupt(sargs.CurrentRow, reliablePriorityInterrupt.ParamId,
                         PTrunkingDesignSlot.ParamId, slotOperation.ParamId, EncodeParam.ParamId,
                        DecodeParam.ParamId));
                return changeParam;

            }
            return null;
        }

        /// <summary>
        /// 数字信道软件特性开关基本设置
        /// </summary>
        /// <param name="GPSSwitchConfig"></param>
        /// <param name="slotOperationConfig"></param>
        /// <param name="row"></param>
        private List<ParamBase> SetDigitalChannelSlot(RowItemParam row, int GPSSwitchConfig, int slotOperationConfig)
        {
            // Narrows the slot-operation choices to the first two entries of its current range and
            // adds option "2" only when the work mode is "0". With work mode "1", a value outside
            // the two kept keys is reset to "0" before the narrower range is applied. Example: if
            // the kept keys are "0" and "1", work mode is "1" and the value is "2", the value
            // becomes "0" and only the two keys remain.
            var retParam = new List<ParamBase>();
            var newDic = new Dictionary<string, string>();
            var GPSSwitchPb = row.GetParamByParamId(GPSSwitchConfig);
            var slotOperationPb = row.GetParamByParamId(slotOperationConfig);
            // Without a range there is nothing to narrow, so the row is left as it is and an empty
            // list is returned.
            if(slotOperationPb.CollectionRange==null)
            {
                return retParam;
            }
            var dic = slotOperationPb.CollectionRange.Values;
            if (dic == null || !dic.Any()) return retParam;
            //创建新容器
            newDic.Add(dic.ElementAt(0).Key, dic.ElementAt(0).Value);
            newDic.Add(dic.ElementAt(1).Key, dic.ElementAt(1).Value);

            if (GPSSwitchPb.Value.Equals("0"))
            {
                newDic.Add("2", LanguagePackage.FindKey("PTtrunk"));

                slotOperationPb.SetRange(newDic, true);
            }
            else if (GPSSwitchPb.Value.Equals("1"))
            {
                if (!newDic.ContainsKey(slotOperationPb.Value))
                {
                    // The value is moved to "0" before the narrower range is set, so it is not
                    // left on an option that was just removed.
                    slotOperationPb.SetRamValue("0", false);
                }
                slotOperationPb.SetRange(newDic, true);
            }
            // A work mode other than "0" or "1" leaves the range untouched, but the parameter is
            // still reported as touched.
            retParam.Add(slotOperationPb);
            return retParam;
        }

        /// <summary>
        /// 数字信道可订阅时隙联动设置
        /// </summary>
        /// <param name="slotOperationConfig"></param>
        /// <param name="PTrunkingDesignedTXslotId"></param>
        /// <param name="row"></param>
        private List<ParamBase> SetChannelPTrunkingDesignedTXslotPb(RowItemParam row, int slotOperationConfig, int PTrunkingDesignedTXslotId)
        {
            // Enables the designed-slot parameter only while slot operation is "2". Any other slot
            // operation disables it and resets it to "0". If either parameter is missing from the
            // row, nothing is changed and an empty list is returned.
            var retParam = new List<ParamBase>();
            var PTrunkingDesignedTXslotPb = row.GetParamByParamId(PTrunkingDesignedTXslotId);
            var slotOperationPb = row.GetParamByParamId(slotOperationConfig);
            if (PTrunkingDesignedTXslotPb == null || slotOperationPb == null) return retParam;
            if (slotOperationPb.Value.Equals("2"))
            {
                PTrunkingDesignedTXslotPb.Enable = true;
            }
            else
            {
                PTrunkingDesignedTXslotPb.Enable = false;
                PTrunkingDesignedTXslotPb.SetRamValue("0", false);
            }
            retParam.Add(PTrunkingDesignedTXslotPb);
            return retParam;
        }

        /// <summary>
        /// 数字信道可靠优先中断联动设置
        /// </summary>
        /// <param name="reliablePriorityInterruptId"></param>
        /// <param name="PTrunkingDesignedTXslotId"></param>
        /// <param name="row"></param>
        private List<ParamBase> SetDigitalChanneltPriorityInterrupt(RowItemParam row, int reliablePriorityInterruptId,
            int PTrunkingDesignedTXslotId, int slotOperationConfig, int EncodeId, int DecodeId)
        {
            // Enables reliable priority interrupt only when the designed slot is "0", slot
            // operation is "2", and encode or decode is "1". In every other case it is disabled
            // and reset to "0". Example: slot operation "2", designed slot "0", encode "0" and
            // decode "1" enable it, and changing the designed slot to "3" disables it again.
            var retParam = new List<ParamBase>();
            var PTrunkingDesignedTXslotPb = row.GetParamByParamId(PTrunkingDesignedTXslotId);
            var slotOperationPb = row.GetParamByParamId(slotOperationConfig);
            var EncodePb = row.GetParamByParamId(EncodeId);
            var DecodePb = row.GetParamByParamId(DecodeId);
            var reliablePriorityInterruptPb = row.GetParamByParamId(reliablePriorityInterruptId);
            // If any of the four controlling parameters is missing from the row, the interrupt
            // parameter is left as it is.
            if (PTrunkingDesignedTXslotPb == null || slotOperationPb == null || EncodePb == null || DecodePb == null) return retParam;
            if (PTrunkingDesignedTXslotPb.Value.Equals("0") && slotOperationPb.Value.Equals("2"))
            {
                if (EncodePb.Value.Equals("1") || DecodePb.Value.Equals("1"))
                {
                    reliablePriorityInterruptPb.Enable = true;
                }
                else
                {
                    reliablePriorityInterruptPb.Enable = false;
                    reliablePriorityInterruptPb.SetRamValue("0", false);
                }
            }
            else
            {
                reliablePriorityInterruptPb.Enable = false;
                reliablePriorityInterruptPb.SetRamValue("0", false);
            }
            retParam.Add(reliablePriorityInterruptPb);
            return retParam;
        }
    }

    
}
