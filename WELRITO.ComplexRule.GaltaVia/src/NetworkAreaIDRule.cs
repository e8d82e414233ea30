/*
 * Derives an area ID from a unit ID by running it through a dial calculator chosen by the
 * initiative category parameter, and shows the result read-only. Parameters are picked by Index in
 * the link: initiative 0 is the category, passivity 0 the area ID, and passivity 1 the unit ID.
 * Only the area ID parameter is returned.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class NetworkAreaIDRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3008;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

            var inProductCate = initiativeParamBases.ToList().Find(
                    x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);

            var outAreaID = passivityParamBases.ToList().Find(
                    x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            var outUnitID = passivityParamBases.ToList().Find(
                    x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId);
           
            // Disabled on every pass, whatever the category.
            outAreaID.Enable = false;
            

            if (inProductCate.Value == "0")
            {
                WELRITO.Data.DialService.P3Dial p3Dial = new Data.DialService.P3Dial("");
                string dialId = string.Empty;

                // A negative result from CalcDialId leaves the area ID unchanged, and the trunk
                // flag comes from the unit ID parameter's Id. On success the first three
                // characters are parsed as an integer and 296 is subtracted, so a dialId starting
                // "305" gives "9".
                if (p3Dial.CalcDialId(outUnitID.Value, Data.DialService.DialIdType.Id,
                    WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(outUnitID.Id),
                    ref dialId) >= 0)
                {
                    outAreaID.Value = (int.Parse(dialId.Substring(0, 3)) - 296).ToString();
                }

            }
            else if (inProductCate.Value == "1")
            {
                WELRITO.Data.DialService.FlatDial flatDial = new Data.DialService.FlatDial();
                string dialId = string.Empty;

                if (flatDial.CalcDialId(outUnitID.Value, Data.DialService.DialIdType.Id,
                    WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(outUnitID.Id),
                    ref dialId) >= 0)
                {
                    // Category "1" keeps the first two characters as text; any other category
                    // leaves the area ID value as it was.
                    outAreaID.Value = dialId.Substring(0, 2);
                }
            }

            return new List<ParamBase>() { (outAreaID) };
        }
    }
}
