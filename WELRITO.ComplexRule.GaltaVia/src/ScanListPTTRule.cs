/*
 * Sets attached param 1193 of every scan-list table in block 619 to "65535" when param 6998 in
 * block 642 is "1", and to "0" otherwise, on S35 templates. The param rule runs when param 6998
 * itself changes and returns the params it rewrote. The block rule runs when a table is added, or
 * with no args, and also writes the attach template as well as each existing table. Both rules
 * read 6998 from the factory's block rather than from the event payload.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Controls;
using System.Windows;

namespace WELRITO.ComplexRule
{
    public class ScanListPTTRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 20141;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35Plus;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            var valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }
            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            // A change to any other param leaves the scan lists untouched.
            if (valueArgs.CurrentParamBase.Id != 6998)
            {
                return null;
            }
            List<ParamBase> updatedParams = new List<ParamBase>();
            Table2dParam scanListData = BlockDataFactory.Instance.FindBlockData(619, template, false).Table2D;
            // The value is read back from block 642, so the result follows the stored value rather
            // than the event's own param.
            ParamBase modify_6998 = BlockDataFactory.Instance.FindBlockData(642, template, false).Params.First(X => X.Id == 6998);
            foreach (TableParam item in scanListData.TableParams)
            {
                ParamBase firstScanListPTT = item.AttachedData.FirstOrDefault(x => x.Id == 1193);
                // For example, 6998 = "1" gives "65535" for every table, while "0" or any other
                // value gives "0".
                firstScanListPTT.Value = (modify_6998.Value=="1")?"65535":"0";
                updatedParams.Add(firstScanListPTT);
            }
            return updatedParams;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Null args are accepted, and any event other than adding a table stops here.
            if (args != null && (!(args is AddTableArgs)))
            {
                return null;
            }
            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            List<ParamBase> updatedParams = new List<ParamBase>();
            ParamBase modify_6998 = BlockDataFactory.Instance.FindBlockData(642, template, false).Params.First(X => X.Id == 6998);
            Table2dParam scanListData = BlockDataFactory.Instance.FindBlockData(619, template, false).Table2D;
            // The attach template is written as well as each current table's attached data, so
            // both carry the same value.
            ParamBase firstScanListPTT = scanListData.AttachDataTemplate.FirstOrDefault(x => x.Id == 1193);
            firstScanListPTT.Value = (modify_6998.Value == "1") ? "65535" : "0";
            foreach (TableParam item in scanListData.TableParams)
            {
                firstScanListPTT = item.AttachedData.FirstOrDefault(x => x.Id == 1193);
                firstScanListPTT.Value = (modify_6998.Value == "1") ? "65535" : "0";
                updatedParams.Add(firstScanListPTT);
            }
            // All params are changed in place; success returns an empty list and rejection returns
            // null.
            return new List<BlockData>();
        }
    }
}
