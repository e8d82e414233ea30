/*
 * Derives a radio's IP address from its radio ID and a subnet number, and shows it as read-only.
 * The initiative parameters at indexes 0 and 1 give the ID and the subnet. The passive ones at 0
 * and 1 become disabled labels on every run that passes the input checks. JudgeRadioIP then packs
 * both inputs into a 32-bit value, which is written to the passive index 0 parameter. A result of
 * 0 marks bad input and leaves that value unchanged.
 */
using System;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;

namespace WELRITO.ComplexRule
{
    public class RadioIDRadioIPRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Special;
        }

        public override int GetLinkType()
        {
            return 2024;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(
            System.Collections.Generic.ICollection<ParamBase> initiativeParamBases,
            System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null))
            {
                return null;
            }
            if ((relation == null) || (!initiativeParamBases.Any() || !passivityParamBases.Any()))
            {
                return null;
            }

            // The passive lookups below depend on entries in PassivityParamCollection.
            if (relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            var radioId =
                initiativeParamBases.FirstOrDefault(
                    u =>
                        u.Id ==
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).
                            ParamId);

            var subnet =
                initiativeParamBases.FirstOrDefault(
                    u =>
                        u.Id ==
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1)
                            .ParamId);

            var radioIp =
                passivityParamBases.FirstOrDefault(
                    u =>
                        u.Id ==
                        relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).
                            ParamId);

            var subnetpra =
                passivityParamBases.FirstOrDefault(
                    u =>
                        u.Id ==
                        relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // Both outputs are locked before the inputs are checked, so they stay labels even when
            // no IP is produced.
            radioIp.Enable = false;
            radioIp.SetUiType(ParamUiType.Label);


            subnetpra.Enable = false;
            subnetpra.SetUiType(ParamUiType.Label);

            // The current values are parsed as text in JudgeRadioIP, where any parse or range
            // failure returns 0.
            string subnetValue = subnet.CurrentValue.ToString();
            string radioIDValue = radioId.CurrentValue.ToString();
            var Result = JudgeRadioIP(subnetValue, radioIDValue);
            if (Result == 0)
            {
                return null;
            }

            // The packed uint is stored as a decimal string.
            radioIp.SetRamValue(Result.ToString(), false);
            return passivityParamBases;
        }

        /// <summary>
        /// Returns 0 on any failure; a valid result is never 0, because the subnet byte is at least
        /// 1.
        /// </summary>
        private uint JudgeRadioIP(string subnetValue, string radioIDValue)
        {
            Byte subnetInt = 0;
            try
            {
                // Byte.Parse throws on text that is not a number from 0 to 255, and the catch
                // turns that into 0.
                subnetInt = Byte.Parse(subnetValue);
            }
            catch
            {
                return 0;
            }
            if (subnetInt < 1 || subnetInt > 126)
            {
                return 0;
            }
            uint radioIDInt = 0;
            try
            {
                radioIDInt = uint.Parse(radioIDValue);
            }
            catch
            {
                return 0;
            }
            
            if (radioIDInt < 1 || radioIDInt > 16776415)
            {
                return 0;
            }
            // The ID's low, middle and high bytes become the top three bytes of the result in
            // reverse order, and the subnet becomes the lowest byte. For ID 258 (0x000102) and
            // subnet 10: 2 << 24 = 33554432, 0x100 << 8 = 65536, the high byte is 0, and adding 10
            // gives 33620010, which is bytes 02 01 00 0A.
            uint lowByte = (255u & radioIDInt) << 24;
            uint middleByte = (65280u & radioIDInt) << 8;
            uint highByte = (16711680u & radioIDInt) >> 8;
            uint subnetPart = (uint)subnetInt;
            uint Result = lowByte + middleByte + highByte + subnetPart;
            return Result;
        }
    }
}
