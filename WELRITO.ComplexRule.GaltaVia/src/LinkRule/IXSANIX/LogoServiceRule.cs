/*
 * Adjusts the value range, default and current value of a receive and transmit parameter pair in
 * two linked blocks. The choice of range depends on codes taken from the template and on the
 * "HasLogo" app setting. AppliedPassivityBlockRule checks its inputs, slices the codes out of
 * template.ModelNumber and template.Product, and resolves a block id and two parameter ids for
 * each block from the relation. It then calls ExpandFrequency once per block, which picks one
 * fixed range and applies it through SetParamProperty. Blocks come from BlockDataFactory.Instance
 * and are changed in place.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class LogoServiceRule : ComlpexRuleBase
    {        
        public override int GetLinkType()
        {
            return 20129;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP11Template;
        }

        /// <summary>
        /// Returns null when any collection or the relation is null or empty, or when args is
        /// supplied. Otherwise it edits the blocks found from the relation and hands back the same
        /// passivityBlockDatas it was given.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                return null;
            }

            if (args != null)
            {
                return null;
            }

            // Codes are read at fixed positions, so ModelNumber needs at least 17 characters and
            // Product at least 2. For example, characters at index 15 and 16 of "B3" give
            // productName "b3".
            var freq = template.ModelNumber.Substring(1, 1);
            var productName = template.ModelNumber.Substring(15, 2).ToLower();
            var hasLogo = ConfigAppSettings.GetAppSettingBoolean("HasLogo", true);
            var modelType = template.Product.Substring(0, 2).ToLower();
            // Initiative entry 1 supplies the first block and its rx parameter, and entry 2 its tx
            // parameter. Passivity entries 3 and 4 do the same for the second block. These entries
            // must exist, because each lookup result is dereferenced directly.
            var rxIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var txIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var rxBlock = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            var txRxIndex = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var txTxIndex = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var txRxBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).BlockId;
           
            // freq is passed as areaCode and productName as frequency, so the branches in
            // ExpandFrequency test these ModelNumber slices.
            ExpandFrequency(rxBlock, freq, productName, modelType, rxIndex, txIndex, hasLogo, template);
            ExpandFrequency(txRxBlock, freq, productName, modelType, txRxIndex, txTxIndex, hasLogo, template);

            // The edits land on blocks fetched by id from BlockDataFactory, not on this collection
            // itself.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Applies at most one range. When no branch matches or the block is not found, the
        /// parameters stay as they were. For example, areaCode "0", frequency "b3", hasLogo false
        /// and modelType "g3" select 400000000 to 470000000 with default 429075000.
        /// </summary>
        private void ExpandFrequency(int blockId, string areaCode, string frequency, string modelType, 
            int rxFrequencyParamId, int txFrequencyParamId, bool hasLogo, TemplateBase template)
        {
            var passivitybllock = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (passivitybllock == null)
            {
                return;
            }

            // ToList makes a copy, so adding the data template does not alter RowParams, and the
            // template receives the same range as every existing row.
            var passivityRows = passivitybllock.Table.RowParams.ToList();
            passivityRows.Add(passivitybllock.Table.DataTemplate);
            var modelTypeList = new List<string>() { "ap", "g3" };

            // With a logo only "ap" qualifies here. Without a logo, either "ap" or "g3" qualifies.
            if (areaCode == "0" && frequency == "b3")
            {
                if (hasLogo)
                {
                    if (modelType.ToLower() == "ap")
                    {
                        passivityRows.ForEach(x =>
                        {
                            var rx = x.GetParamByParamId(rxFrequencyParamId);
                            var tx = x.GetParamByParamId(txFrequencyParamId);
                            SetParamProperty(rx, "430000000", "440000000",
                            "430.000000", "440.000000", "430000000");
                            SetParamProperty(tx, "430000000", "440000000",
                            "430.000000", "440.000000", "430000000");
                        });
                    }
                }
                else
                {
                    if (modelTypeList.Contains(modelType))
                    {
                        passivityRows.ForEach(x =>
                        {
                            var rx = x.GetParamByParamId(rxFrequencyParamId);
                            var tx = x.GetParamByParamId(txFrequencyParamId);
                            SetParamProperty(rx, "400000000", "470000000",
                            "400.000000", "470.000000", "429075000");
                            SetParamProperty(tx, "400000000", "470000000",
                            "400.000000", "470.000000", "429075000");
                        });
                    }
                }
            }
            else if (frequency == "b2" && !hasLogo && modelType == "24")
            {
                passivityRows.ForEach(x =>
                {
                    var rx = x.GetParamByParamId(rxFrequencyParamId);
                    var tx = x.GetParamByParamId(txFrequencyParamId);
                    SetParamProperty(rx, "240000000", "250000000",
                    "240.000000", "250.000000", "245000000");
                    SetParamProperty(tx, "240000000", "250000000",
                    "240.000000", "250.000000", "245000000");
                });
            }
            else if (areaCode == "0" && frequency == "u1" && !hasLogo && modelType.ToLower() == "s1")
            {
                passivityRows.ForEach(x =>
                {
                    var rx = x.GetParamByParamId(rxFrequencyParamId);
                    var tx = x.GetParamByParamId(txFrequencyParamId);
                    SetParamProperty(rx, "400000000", "470000000",
                    "400.000000", "470.000000", "436312500");
                    SetParamProperty(tx, "400000000", "470000000",
                    "400.000000", "470.000000", "436312500");
                });
            }
        }

        /// <summary>
        /// Writes the range text, which carries "Step:5", and the default. It resets the value only
        /// when it lies outside [min, max]. With min 400000000 and max 470000000, a value of
        /// 500000000 becomes the default, while 450000000 is kept.
        /// </summary>
        private void SetParamProperty(ParamBase param, string min, string max,
            string uiMin, string uiMax, string defaultValue)
        {
            // The value must be a numeric string that fits in Int32. Every bound used by this
            // class is below 2147483647, so the comparison cannot overflow.
            var value = Convert.ToInt32(param.Value);
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                param.SetRange(new List<string>() { $@"RAM:[{min},{max}],UI:[{uiMin},{uiMax}],Step:5" }, true);
            }
            else
            {
                param.SetRange(new List<string>() { $@"RAM:[{min},{max}],UI:[{uiMin},{uiMax}],Step:5" }, true);
            }
            
            param.DefaultValue = defaultValue;
            if (value < Convert.ToInt32(min) || value > Convert.ToInt32(max))
            {
                param.Value = defaultValue;
            }
        }
    }
}
