/*
 * Runs only on the call made without source args. It picks the digital, analog and a third
 * initiative parameter out of the relation and builds a LinsenceArgs for the template. It fills
 * that object's page-visibility map with one entry, whose value depends on whether the third
 * parameter is "1". The visibility maps are then raised to listeners through
 * OnAuthorizationRelationHandler with IsInit set, and an empty block list is returned.
 */
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.ProductDataService;

namespace WELRITO.ComplexRule
{
    public class AuthorizationRelationRule : ComlpexRuleBase
    {
        #region GetLinkType
        public override int GetLinkType()
        {
            return 20125;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Authorized;
        }
        #endregion

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, meaning no change, when any input is missing or either collection is
            // empty.
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
                return null;
            // Any call that carries source args stops here, so the rest runs only on the
            // argument-less path.
            if (args != null)
                return null;
            if (template == null || string.IsNullOrEmpty(template.ModelNumber))
                return null;

            // Each parameter is found through the ParamId of the relation entry at a fixed Index
            // (0, 1 and 8); an entry missing from InitiativeParamCollection makes this lookup
            // throw.
            var digitalParam = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId == x.Id);
            var analogParam = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId == x.Id);
            var txSetParam = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId == x.Id);
            // Expects a store keyed "253" that holds at least one product file, and reads that
            // first file's params.
            var productFiles = template.ParamStores.FirstOrDefault(x => x.Key == "253").ProductFiles.FirstOrDefault().Params;
            var productType = productFiles.FirstOrDefault(x => x.Id == 6636);
            var authHashtype = productFiles.FirstOrDefault(x => x.Id == 6637);
            LinsenceArgs linsenceArgs = new LinsenceArgs() { Template = template, PureDigital = digitalParam, PureAnalog = analogParam, PageNames = new Dictionary<string, int>(), CategoryNames = new Dictionary<string, int>() };
            // A value of "1" maps the page entry to 0; any other value maps it to 1.
            if (txSetParam.Value =="1")
            {
                linsenceArgs.PageNames.Add("对讲机信息", 0);
            }
            else
            {
                linsenceArgs.PageNames.Add("对讲机信息", 1);
            }

            LinsenceInitHandler linsenceInitHandler = new LinsenceInitHandler(linsenceArgs);
            AuthorizationRelationEventArgs eventArgs = new AuthorizationRelationEventArgs();
            // The event receives the same dictionary instances held by linsenceArgs, not copies.
            eventArgs.UiPageVisibilityRelation = linsenceArgs.PageNames;
            eventArgs.UiCatagoryVisibilityRelation = linsenceArgs.CategoryNames;
            eventArgs.IsInit = true;
            OnAuthorizationRelationHandler(eventArgs);
            // Returns an empty list rather than null, because no passive blocks are edited here.
            return new List<BlockData>();

        }
    }
}
