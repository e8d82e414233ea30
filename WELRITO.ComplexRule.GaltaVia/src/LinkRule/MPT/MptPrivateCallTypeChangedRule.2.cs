/*
 * On initialization (null args), disables the call-type parameter and hides the phone-number
 * parameter in every row whose call-type Value is "0". The table's DataTemplate row is included.
 * AppliedPassivityParamRule first checks three things: a call-type config exists at initiative
 * index 0, its id is present among the initiative parameters, and a passivity config exists at
 * index 0. It then delegates to InitCallTypeLinkInfo. It returns an empty list on every path,
 * never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.ComplexRule.LinkGroup;
using DotNet.Language;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MptPrivateCallTypeChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkTypeEnum.PrivateCallTypeRule;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            var resultParamBases = new List<ParamBase>();
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null) { return resultParamBases; }
            var privateCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            if (privateCallTypeConfig == null ||  !initiativeParamBases.Any(x => x.Id == privateCallTypeConfig.ParamId)) { return resultParamBases; }
            var privateCallPhoneNumConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (privateCallPhoneNumConfig == null) { return resultParamBases; }
            // Only initialization touches rows; non-null args do nothing beyond returning the
            // empty list.
            if (args == null)
            {
                InitCallTypeLinkInfo(template, privateCallTypeConfig, privateCallPhoneNumConfig);
            }
            return resultParamBases;
        }
        private void InitCallTypeLinkInfo(TemplateBase template,InitiativeParam privateCallTypeConfig,PassivityParam privateCallPhoneNumConfig)
        {
            if (template == null || privateCallPhoneNumConfig == null || privateCallTypeConfig == null &&
                privateCallPhoneNumConfig.BlockId != privateCallPhoneNumConfig.BlockId ) { return; }
            // The block is located through the passivity config's BlockId, and both parameters are
            // then read from the same row.
            var blockData = BlockDataFactory.Instance.FindBlockData(privateCallPhoneNumConfig.BlockId, template);
            if (blockData == null || blockData.Table == null) { return ; }
            var rowInfos = new List<RowItemParam>();
            rowInfos.AddRange(blockData.Table.RowParams);
            // DataTemplate is processed together with the existing rows, so it gets the same
            // Enable and Visiable treatment.
            rowInfos.Add(blockData.Table.DataTemplate);
            rowInfos.ForEach(x =>
                {
                    var initiativeParamBase = x.GetParamByParamId(privateCallTypeConfig.ParamId);
                    var passivityParamBase = x.GetParamByParamId(privateCallPhoneNumConfig.ParamId);
                    // Rows lacking either parameter are skipped; this return exits only the lambda
                    // for that row.
                    if (initiativeParamBase == null || passivityParamBase == null) { return; }
                    // Compared with the string "0"; any other value leaves Enable and Visiable as
                    // they are rather than setting them to true.
                    if (initiativeParamBase.Value == 0.ToString())
                    {
                        initiativeParamBase.Enable = false;
                        passivityParamBase.Visiable = false;
                    }
                });
        }
    }

}
