/*
 * Narrows the frequency range of two row parameters for one hardware variant, chosen from the
 * template's model number, its product code and the HasLogo app setting. The rule fetches a block
 * through BlockDataFactory and walks its rows plus its data template. For each row it rewrites
 * range, default value and, where needed, the current value via SetParamProperty. The passive
 * block collection is returned as given, because the edits land in the fetched block's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Utility;
using DotNet.Language;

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
            return (LinkProductType)27;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;
            // The rule acts only when args is null; any event argument makes it return null.
            if (args != null)
                return null;
            // Character 1 of ModelNumber is taken as bandwidth and characters 15–16 as version, so
            // ModelNumber needs at least 17 characters. Product needs at least two.
            string bandWidth = template.ModelNumber.Substring(1, 1);
            string ver = template.ModelNumber.Substring(15, 2);
            bool isSupportHasLogo = ConfigAppSettings.GetAppSettingBoolean("HasLogo", true);
            string category = template.Product.Substring(0, 2);
            // The Index 1 entry gives both the rx parameter id and, through its BlockId, the block
            // to edit; the Index 2 entry gives the tx parameter id.
            int rxFrequencyParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int txFrequencyParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int rxChanRetryParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
            BlockData block = BlockDataFactory.Instance.FindBlockData(rxChanRetryParamId, template, false);
            if (block == null)
                return null;
            // The DataTemplate row is edited along with the existing rows.
            List<RowItemParam> updateRows = new List<RowItemParam>(block.Table.RowParams);
            updateRows.Add(block.Table.DataTemplate);
            List<string> cateList = new List<string> { "ap","g3" };
            // With HasLogo on (true when the setting is absent), only category ap gets
            // 430000000–440000000. With it off, ap and g3 get 400000000–470000000 with default
            // 429075000. Any other combination leaves rows untouched and still returns the
            // collection.
            if (bandWidth == "0" && ver == "B3" && isSupportHasLogo == true && category.ToLower() == "ap")
            {
                updateRows.ForEach(x => 
                {
                    ParamBase rxParam = x.GetParamByParamId(rxFrequencyParamId);
                    ParamBase txParam = x.GetParamByParamId(txFrequencyParamId);
                    SetParamProperty(rxParam, "430000000","440000000","430.000000","440.000000","430000000");
                    SetParamProperty(txParam, "430000000", "440000000", "430.000000", "440.000000", "430000000");
                });
            }
            else if (bandWidth == "0" && ver == "B3" && isSupportHasLogo == false && cateList.Contains(category.ToLower()))
            {
                updateRows.ForEach(x =>
                {
                    ParamBase rxParam = x.GetParamByParamId(rxFrequencyParamId);
                    ParamBase txParam = x.GetParamByParamId(txFrequencyParamId);
                    SetParamProperty(rxParam, "400000000", "470000000", "400.000000", "470.000000", "429075000");
                    SetParamProperty(txParam, "400000000", "470000000", "400.000000", "470.000000", "429075000");
                });
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// The UI bounds passed in equal the RAM bounds divided by 1,000,000, and the range string
        /// fixes a step of 5.
        /// </summary>
        private void SetParamProperty(ParamBase param, string min, string max, string uiMin, string uiMax, string defaultValue)
        {
            // The current value is read before the range is replaced, so it can be checked against
            // the new bounds.
            int localMin = Convert.ToInt32(param.Value);
            if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                param.SetRange(new List<string>()
                {
                    string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:5",min,max,uiMin,uiMax)
                }, true);
            else
                param.SetRange(new List<string>()
            {
                string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:5",min,max,uiMin,uiMax)
            }, true);
            param.DefaultValue = defaultValue;
            // Out-of-range values fall back to the default: 425000000 under [430000000,440000000]
            // becomes 430000000, while 435000000 is kept; all these bounds fit in Int32.
            if(localMin < Convert.ToInt32(min) || localMin > Convert.ToInt32(max))
                param.Value = defaultValue;
        }
    }
}
