/*
 * Keeps a table of contact-number schemes in step with three linked parameters for the MPT
 * product, and updates the dependent dial templates. AppliedPassivityParamRule reads the minimum,
 * maximum and ignore-scheme parameters and pushes them into order. It loads the matching scheme
 * list through QueryCPSXScheme and locks the passivity table against row changes. It then gives
 * each row four read-only virtual columns taken from the scheme whose team number matches that
 * row. When there is no source args, the columns are created and the method stops. On a passive
 * change they are refreshed instead, and contact, subgroup, template and ID lists are recomputed
 * through MPTRuleHelper using the dial rule read from initiative index 11.
 */
using System.Collections.Generic;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    internal class CPSXSchemeListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Each *BlockId constant is paired with the *CallId on the next line, and each pair goes
        /// to one UpdateGroupCallTemplate call in UpdateTempalte.
        /// </summary>
        private const int _MptGroupCallBlockId = 724;
        private const int _MptGroupCallId = 2974;
        /// <summary>
        /// Passed to UpdateEmergencyCallId as the last step of AppliedPassivityParamRule.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;
        private const int _MptAckGroupBlockId = 725;
        private const int _MptAckGroupCallId = 2975;
        private const int _MptBgGroupBlockId = 726;
        private const int _MptBgGroupCallId = 2976;
        private const int _MptSafeguardBlockId = 727;
        private const int _MptSafeguardGroupCallId = 2977;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8004;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Null or empty inputs, or a relation with no passivity blocks, end the rule with null
            // before anything is read or changed.
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityBlockCollection == null || !relation.PassivityBlockCollection.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            // Only two cases go past this point: a null args, which means initial creation, and a
            // PassiveChange source. Every other source returns null.
            if (args != null && args.Source != UpdateSource.PassiveChange)
            {
                return null;
            }

            // Relation indexes 0, 1 and 2 give the min, max and ignore-scheme parameters. Their
            // Values are changed in place, and the same objects are returned in result.
            ParamBase minParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase maxParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase ignoreScheme = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            PassivityBlock passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            // Parameter id of the column in each table row whose value is matched against
            // CPSXSchedule.ContractionTeamNO.
            int contractionTeamNoParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            //构造一个返回值
            ICollection<ParamBase> result = new List<ParamBase> { minParam, maxParam, ignoreScheme };
            // A literal "10" overrides the values after it. For example, min "10", max "3", ignore
            // "5" ends with all three at "10". A max of "10" lifts only ignore.
            if (minParam.Value.Equals("10"))
            {
                maxParam.Value = "10";
                ignoreScheme.Value = "10";
            }
            if (maxParam.Value.Equals("10"))
            {
                ignoreScheme.Value = "10";
            }

            // Max is raised before ignore is compared, so the chain min <= max <= ignore holds
            // afterwards. For example, min 4, max 2, ignore 3 becomes max 4, then ignore 4.
            // int.Parse throws on any value that is not numeric.
            if (int.Parse(minParam.Value) > int.Parse(maxParam.Value))
            {
                maxParam.Value = minParam.Value;
            }
            if (int.Parse(maxParam.Value) > int.Parse(ignoreScheme.Value))
            {
                ignoreScheme.Value = maxParam.Value;
            }

            //加载数据
            QueryCPSXScheme.Instance.LoadCPSXScheme(int.Parse(minParam.Value), int.Parse(maxParam.Value), int.Parse(ignoreScheme.Value));
            // The list returned here depends on the clamped values just passed to LoadCPSXScheme,
            // so the load must come first.
            List<CPSXSchedule> CPSXShemeList = QueryCPSXScheme.Instance.GetCPSXScheme();

            //获取表格BlockData
            BlockData currtBlock = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template, false);
            List<RowItemParam> currrRows = currtBlock.Table.RowParams.ToList();
            // The table is locked before either branch below runs, so rows cannot be added or
            // deleted in both the initial and the change case.
            currtBlock.Table.CanDelete = false;
            currtBlock.Table.CanBatchAdd = false;
            currtBlock.Table.CanCustomAdd = false;
            currtBlock.Table.CanAdd = false;

            if (currrRows == null)
            {
                return null;
            }

            // Initial creation only builds the virtual columns. Contact, template and ID updates
            // are skipped, and null is returned.
            if (args == null)
            {
                this.InitialCreatVirtualParams(currrRows, contractionTeamNoParamId, CPSXShemeList, currtBlock);

                return null;
            }

            // On a passive change, the columns that already exist are rewritten instead of being
            // added again.
            if (args.Source == UpdateSource.PassiveChange)
            {
                this.ChangeParamCreatVirtualParams(currrRows, contractionTeamNoParamId, CPSXShemeList);
                //处理私有呼叫，组呼叫和子组
                var privCallconfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
                // Passivity block indexes 1 to 4 are private call, group call, subgroup and
                // subgroup IP mask. Each one is optional.
                var groupCallConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
                var subGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
                var subGroupCallIPMask = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
                if (privCallconfig != null)
                {
                    MPTRuleHelper.Instance.UpdateCpsxContact(template, privCallconfig.BlockId, privCallconfig.ParamId, DialIdType.Dmr_PrivateCall);
                }

                if (groupCallConfig != null)
                {
                    MPTRuleHelper.Instance.UpdateCpsxContact(template, groupCallConfig.BlockId, groupCallConfig.ParamId, DialIdType.Dmr_GroupCall);
                }

                // The subgroup update needs the subgroup block, the IP mask parameter id and the
                // group call block, so all three must be present.
                if (subGroupConfig != null && subGroupCallIPMask != null && groupCallConfig != null)
                {
                    MPTRuleHelper.Instance.UpdateSubGroup(template, subGroupConfig.BlockId, subGroupConfig.ParamId, subGroupCallIPMask.ParamId, DialRuleType.JX_Rule000, groupCallConfig.BlockId, groupCallConfig.ParamId);
                }
            }

            // Without the index-11 parameter, or if its id is not among the initiative params, the
            // clamped params are returned with only the table work done.
            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null)
            {
                return result;
            }

            ParamBase ignoreSchemeParam = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            if (ignoreSchemeParam == null)
            {
                return result;
            }
            // Every step below uses the same dial rule. Templates are updated first, then the
            // radio, emergency and group ID lists held in passivityParamBases.
            DialRuleType currentDialRule = MPTDialExtend.AnalyzingDialRuleType(ignoreSchemeParam.Value);
            //计算列表和IP组播地址列表
            UpdateTempalte(currentDialRule, template);
            //计算无线电识别码列表
            MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, currentDialRule);
            //计算紧急呼叫标识寄存器列表
            MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, currentDialRule, _MPTEmergencyId);
            //计算群组标识寄存器或地址列表
            MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases, currentDialRule);

            return result;
        }

        /// <summary>
        /// Walks the rows in order. For each row it disables the scheme-number cell and finds the
        /// CPSXSchedule with the same ContractionTeamNO. It then adds four read-only virtual
        /// params: private call start and count, and group call start and count. Both aliases come
        /// from the same language key. The four objects built for the first row are also added to
        /// the table's DataTemplate, so the template and row 0 hold the same instances.
        /// </summary>
        private void InitialCreatVirtualParams(List<RowItemParam> currrRows, int ContractionTeamNOConfig, List<CPSXSchedule> CPSXShemeList, BlockData currtBlock)
        {
            int i = 0;
            foreach (RowItemParam item in currrRows)
            {
                ParamBase contractionTeamNoParam = item.GetParamByParamId(ContractionTeamNOConfig);
                // The scheme number can no longer be edited once the rule has taken it over.
                contractionTeamNoParam.Enable = false;

                int ContractionTeamNum = int.Parse(contractionTeamNoParam.Value);
                CPSXSchedule currentScheme = CPSXShemeList.FirstOrDefault(x => x.ContractionTeamNO == ContractionTeamNum);

                VirtualParam privCallStartNo = new VirtualParam();
                privCallStartNo.IsAllowEdit = false;
                // The fixed negative ids -17 to -20 are the keys ChangeParamCreatVirtualParams
                // uses to find these columns again, so the two methods must keep the same ids.
                privCallStartNo.Id = -17;
                privCallStartNo.UiValue = currentScheme.PrivCallStartNo.ToString();
                privCallStartNo.AliasCn = LanguagePackage.FindKey("PriCallStartNo");
                privCallStartNo.AliasEn = LanguagePackage.FindKey("PriCallStartNo");
                item.VirtualParams.Add(privCallStartNo);

                VirtualParam privCallNumber = new VirtualParam();
                privCallNumber.IsAllowEdit = false;
                privCallNumber.Id = -18;
                privCallNumber.UiValue = currentScheme.PrivCallNumber.ToString();
                privCallNumber.AliasCn = LanguagePackage.FindKey("PrivCallNumber");
                privCallNumber.AliasEn = LanguagePackage.FindKey("PrivCallNumber");
                item.VirtualParams.Add(privCallNumber);

                VirtualParam groupCallStartNo = new VirtualParam();
                groupCallStartNo.IsAllowEdit = false;
                groupCallStartNo.Id = -19;
                groupCallStartNo.UiValue = currentScheme.GroupCallStartNo.ToString();
                groupCallStartNo.AliasCn = LanguagePackage.FindKey("GroupCallStartNo");
                groupCallStartNo.AliasEn = LanguagePackage.FindKey("GroupCallStartNo");
                item.VirtualParams.Add(groupCallStartNo);

                VirtualParam groupCallNumber = new VirtualParam();
                groupCallNumber.IsAllowEdit = false;
                groupCallNumber.Id = -20;
                groupCallNumber.UiValue = currentScheme.GroupCallNumber.ToString();
                groupCallNumber.AliasCn = LanguagePackage.FindKey("GroupCallNumber");
                groupCallNumber.AliasEn = LanguagePackage.FindKey("GroupCallNumber");
                item.VirtualParams.Add(groupCallNumber);

                // The counter i is 0 only on the first pass, so the DataTemplate receives exactly
                // one set of four columns.
                if (i == 0)
                {
                    currtBlock.Table.DataTemplate.VirtualParams.Add(privCallStartNo);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(privCallNumber);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(groupCallStartNo);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(groupCallNumber);
                }

                i++;
            }
        }

        /// <summary>
        /// Rewrites UiValue on any existing virtual params with ids -17 to -20, using the scheme
        /// that matches the row's current number. It adds nothing, so a row without these columns
        /// stays as it is.
        /// </summary>
        private void ChangeParamCreatVirtualParams(List<RowItemParam> currrRows, int ContractionTeamNOConfig, List<CPSXSchedule> CPSXShemeList)
        {
            foreach (RowItemParam item in currrRows)
            {
                ParamBase contractionTeamNoParam = item.GetParamByParamId(ContractionTeamNOConfig);
                contractionTeamNoParam.Enable = false;

                int ContractionTeamNum = int.Parse(contractionTeamNoParam.Value);
                CPSXSchedule currentScheme = CPSXShemeList.FirstOrDefault(x => x.ContractionTeamNO == ContractionTeamNum);

                // ToList iterates over a copy of the row's virtual params.
                foreach (VirtualParam virtualParam in item.VirtualParams.ToList<VirtualParam>())
                {
                    if (virtualParam.Id == -17)
                    {
                        virtualParam.UiValue = currentScheme.PrivCallStartNo.ToString();
                    }
                    if (virtualParam.Id == -18)
                    {
                        virtualParam.UiValue = currentScheme.PrivCallNumber.ToString();
                    }
                    if (virtualParam.Id == -19)
                    {
                        virtualParam.UiValue = currentScheme.GroupCallStartNo.ToString();
                    }
                    if (virtualParam.Id == -20)
                    {
                        virtualParam.UiValue = currentScheme.GroupCallNumber.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the private call template, then the four group call block and parameter pairs,
        /// then the subgroup template, all under the same dial rule.
        /// </summary>
        private void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptGroupCallBlockId, _MptGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptAckGroupBlockId, _MptAckGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptBgGroupBlockId, _MptBgGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptSafeguardBlockId, _MptSafeguardGroupCallId);
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
        }
    }
}
