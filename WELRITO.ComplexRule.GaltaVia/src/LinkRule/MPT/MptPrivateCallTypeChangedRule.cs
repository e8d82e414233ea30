/*
 * Sets the initial state of a private-call table: rows whose call type is "0" get the call-type
 * cell disabled and the phone-number cell hidden. AppliedPassivityParamRule validates the relation
 * configuration and, only on the initial pass where args is null, hands the configs to
 * InitCallTypeLinkInfo. Every path returns a new empty list, so no passivity parameter is reported
 * as changed.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MptPrivateCallTypeChangedRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return (int)LinkType.MPT34.LinkType.MPT_PrivateCallTypeChanged;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            var lst = new List<ParamBase>();
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
                return lst;

            InitiativeParam privateCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Both the call-type config and a matching initiative parameter must exist; otherwise
            // the table is left as it is.
            if (privateCallTypeConfig == null ||
                !initiativeParamBases.Any(x => x.Id == privateCallTypeConfig.ParamId))
            {
                return lst;
            }

            PassivityParam privateCallPhoneNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (privateCallPhoneNumConfig == null)
                return lst;

            // Change events pass through without touching the table; only the initial pass applies
            // the row state.
            if (args == null)
            {
                InitCallTypeLinkInfo(template, privateCallTypeConfig, privateCallPhoneNumConfig);
            }
            return lst;
        }

        private void InitCallTypeLinkInfo(TemplateBase template, InitiativeParam privateCallTypeConfig, PassivityParam privateCallPhoneNumConfig)
        {
            if (template == null ||
                privateCallPhoneNumConfig == null ||
                ((privateCallTypeConfig == null && privateCallPhoneNumConfig.BlockId != privateCallPhoneNumConfig.BlockId)))
                return;
            // The table searched is the block named by the phone-number config, and the call-type
            // cell is looked up by ParamId in those same rows.
            BlockData bd = BlockDataFactory.Instance.FindBlockData(privateCallPhoneNumConfig.BlockId, template);
            if (bd == null || bd.Table == null)
                return;
            // The DataTemplate row is walked along with the data rows, so it receives the same
            // Enable and Visiable changes.
            List<RowItemParam> rps = new List<RowItemParam>();
            rps.AddRange(bd.Table.RowParams);
            //模版行
            rps.Add(bd.Table.DataTemplate);

            // Rows missing either cell are skipped. Values other than "0" change nothing, so a
            // cell disabled or hidden earlier is not re-enabled here.
            rps.ForEach(x =>
            {
                ParamBase privateCallTypeParamBase = x.GetParamByParamId(privateCallTypeConfig.ParamId);
                ParamBase privateCallPhoneNumParamBase = x.GetParamByParamId(privateCallPhoneNumConfig.ParamId);
                if (privateCallTypeParamBase == null ||
                    privateCallPhoneNumParamBase == null)
                    return;
                if (privateCallTypeParamBase.Value == "0")
                {
                    privateCallTypeParamBase.Enable = false;
                    privateCallPhoneNumParamBase.Visiable = false;
                }
            });
        }
    }
}
