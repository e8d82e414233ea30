/*
 * Rebuilds a channel-planning scheme table for the MPT product from three initiative values read
 * at indexes 0, 1 and 2. Those values are normalised so that each is no greater than the next, and
 * a value of "10" is carried forward to the later ones. The normalised values are loaded into the
 * QueryCPSXScheme singleton and the resulting schedule list is read back. The rule then turns off
 * every kind of row adding and deleting on the scheme table (passive block index 0). On initial
 * setup, with no args, it attaches four read-only virtual parameters to each row. On a
 * ValueChanged event it refreshes those virtual values, updates the contact and subgroup blocks
 * through MPTRuleHelper, and then applies the updates that depend on the dial rule read from
 * initiative index 11.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ComplexRule.Helpers;
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>通道规划规则</summary>
    internal class CPSXSchemeListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Block ids paired with the param ids on the following lines; UpdateTempalte always passes
        /// each block id together with its matching param id.
        /// </summary>
        private const int _MptGroupCallBlockId = 724;
        private const int _MptGroupCallId = 2974;
        /// <summary>
        /// Passed to UpdateEmergencyCallId once the dial rule is known.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;
        private const int _MptAckGroupBlockId = 725;
        private const int _MptAckGroupCallId = 2975;
        private const int _MptBgGroupBlockId = 726;
        private const int _MptBgGroupCallId = 2976;
        private const int _MptSafeguardBlockId = 727;
        private const int _MptSafeguardGroupCallId = 2977;
        /// <summary>
        /// Ids for the four virtual columns. InitialCreatVirtualParams creates parameters with
        /// these ids, and ChangeParamCreatVirtualParams later finds them by the same ids, so the
        /// two methods must agree on them.
        /// </summary>
        private const int _VirCpsxRow01ParamId = -17;
        private const int _VirCpsxRow02ParamId = -18;
        private const int _VirCpsxRow03ParamId = -19;
        private const int _VirCpsxRow04ParamId = -20;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8004;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Empty collections, as well as null ones, end the rule before any value is read.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityBlockCollection == null ||
                !relation.PassivityBlockCollection.Any())
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }
            // Only ValueChanged events, or a null args for initial setup, get past this point.
            if (args != null && args.Source != UpdateSource.ValueChanged)
            {
                return null;
            }

            ParamBase contractTeamNounParamBase = initiativeParamBases
             .FirstOrDefault(
                 u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            ParamBase privCountParamBase = initiativeParamBases.FirstOrDefault(
                u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            ParamBase groupCountParamBase = initiativeParamBases.FirstOrDefault(
                u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);



            //通道规划表
            PassivityBlock cpsxShemeListBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            int ContractionTeamNOConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // The returned collection holds these three initiative parameters after normalisation,
            // not the passive parameters.
            ICollection<ParamBase> paramBases = new List<ParamBase>
                {
                   contractTeamNounParamBase
                    ,privCountParamBase
                    ,groupCountParamBase       
                };

            // "10" is compared as exact text and pushes its value to the later counts before the
            // numeric checks run. For example, 10, 4 and 6 become 10, 10, 10. By contrast, 3, 2
            // and 5 become 3, 3, 5 through the comparisons below.
            if (contractTeamNounParamBase.Value.Equals("10"))
            {
                privCountParamBase.Value = "10";
                groupCountParamBase.Value = "10";
            }

            if (privCountParamBase.Value.Equals("10"))
            {
                groupCountParamBase.Value = "10";
            }

            if (int.Parse(contractTeamNounParamBase.Value) > int.Parse(privCountParamBase.Value))
            {
                privCountParamBase.Value = contractTeamNounParamBase.Value;
            }

            // This check runs after the one above, so an increase copied into the second value
            // also reaches the third value. For example, 7, 2 and 4 become 7, 7, 7.
            if (int.Parse(privCountParamBase.Value) > int.Parse(groupCountParamBase.Value))
            {
                groupCountParamBase.Value = privCountParamBase.Value;
            }


            // The load must come before GetCPSXScheme, because the schedule list is read from
            // state the singleton keeps between these two calls.
            QueryCPSXScheme.Instance.LoadCPSXScheme(int.Parse(contractTeamNounParamBase.Value), int.Parse(privCountParamBase.Value), int.Parse(groupCountParamBase.Value));

            List<CPSXSchedule> CPSXShemeList = QueryCPSXScheme.Instance.GetCPSXScheme();

            BlockData CPSXShemeListBlcok = BlockDataFactory.Instance.FindBlockData(cpsxShemeListBlock.BlockId, template);

            List<RowItemParam> currrRows = CPSXShemeListBlcok.Table.RowParams.ToList();

            // The table is locked on every run, before either branch, so no rows can be added or
            // deleted beyond those matched to schedules.
            CPSXShemeListBlcok.Table.CanDelete = false;
            CPSXShemeListBlcok.Table.CanBatchAdd = false;
            CPSXShemeListBlcok.Table.CanCustomAdd = false;
            CPSXShemeListBlcok.Table.CanAdd = false;

            if (currrRows == null)
            { return null; }

            // Initial setup creates the virtual parameters and returns null instead of paramBases.
            if (args == null)
            {

                InitialCreatVirtualParams(currrRows, ContractionTeamNOConfig, CPSXShemeList, CPSXShemeListBlcok);
                return null;
            }

            else
            {


                if (args.Source == UpdateSource.ValueChanged)
                {
                    // Existing virtual values are refreshed first. After that, passive block 1 is
                    // updated as telephone contacts and block 2 as group contacts. The subgroup
                    // update runs only when blocks 2, 3 and 4 are all present.
                    ChangeParamCreatVirtualParams(currrRows, ContractionTeamNOConfig, CPSXShemeList);


                    //通道规划捕获
                    PassivityBlock cpsxContactBlock01 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
                    PassivityBlock cpsxContactBlock02 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
                    PassivityBlock cpsxSubGroupBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
                    PassivityBlock cpsxSubGroupContactFuncBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
                    if (cpsxContactBlock01 != null)
                    {
                        MPTRuleHelper.Instance.UpdateCpsxContact(template, cpsxContactBlock01.BlockId, cpsxContactBlock01.ParamId,
                           DialIdType.Tel);
                    }

                    if (cpsxContactBlock02 != null)
                    {
                        MPTRuleHelper.Instance.UpdateCpsxContact(template, cpsxContactBlock02.BlockId, cpsxContactBlock02.ParamId,
                            DialIdType.Group);
                    }
                    if (cpsxSubGroupBlock != null && cpsxSubGroupContactFuncBlock != null && cpsxContactBlock02 != null)
                    {
                        MPTRuleHelper.Instance.UpdateSubGroup(template, cpsxSubGroupBlock.BlockId, cpsxSubGroupBlock.ParamId,
                            cpsxSubGroupContactFuncBlock.ParamId, DialRuleType.GTEMT, cpsxContactBlock02.BlockId,
                            cpsxContactBlock02.ParamId);
                    }


                }






                // This part runs for any non-null args, which after the earlier filter means
                // ValueChanged. Without a dial rule at initiative index 11, the normalised
                // parameters are returned without the dial-rule updates.
                InitiativeParam dialRuleConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
                if (dialRuleConfig == null) { return paramBases; }
                ParamBase dialRule = initiativeParamBases.FirstOrDefault(x => x.Id == dialRuleConfig.ParamId);
                if (dialRule == null) { return paramBases; }
                // The parameter's text value is turned into a DialRuleType, which then drives the
                // template, radio id, emergency call id and gateway updates in the order shown.
                DialRuleType currentDialRule = dialRule.Value.AnalyzingDialRuleType();
                //1.通话模板改变
                UpdateTempalte(currentDialRule, template);
                //2.电台识别号更改
                MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, currentDialRule);
                //3.应急呼叫ID更改
                MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, currentDialRule, _MPTEmergencyId);

                //4.网关接入号个数
                MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases, currentDialRule);

            }

            return paramBases;
        }

        //初始化创建虚拟参数
        private void InitialCreatVirtualParams(List<RowItemParam> currrRows, int ContractionTeamNOConfig, List<CPSXSchedule> CPSXShemeList, BlockData currtBlock)
        {
            // k counts the rows. Only the first row's four VirtualParam objects are also added to
            // the DataTemplate, so those instances are shared between that row and the template.
            int k = 0;
            foreach (var row in currrRows)
            {
                var ContractionTeamNOConfigParam = row.GetParamByParamId(ContractionTeamNOConfig);
                // The team number cell is made read-only, because it is the key that links each
                // row to its schedule.
                ContractionTeamNOConfigParam.Enable = false;
                int ContractionTeamNum = int.Parse(ContractionTeamNOConfigParam.Value);
                // Each row's schedule is looked up by the integer team number stored in that row;
                // the four virtual values are copied from it as text.
                CPSXSchedule cpsxschedule = CPSXShemeList.FirstOrDefault(x => x.ContractionTeamNO == ContractionTeamNum);


                /*创建对应的虚拟行参数*/

                VirtualParam virParamCpsxRow01 = new VirtualParam();
                virParamCpsxRow01.IsAllowEdit = false;
                virParamCpsxRow01.Id = _VirCpsxRow01ParamId;
                virParamCpsxRow01.UiValue = cpsxschedule.PrivCallStartNo.ToString();
                virParamCpsxRow01.AliasCn = LanguagePackage.FindKey("PriCallStartNo");
                virParamCpsxRow01.AliasEn = LanguagePackage.FindKey("PriCallStartNo");
                row.VirtualParams.Add(virParamCpsxRow01);

                VirtualParam virParamCpsxRow02 = new VirtualParam();
                virParamCpsxRow02.IsAllowEdit = false;
                virParamCpsxRow02.Id = _VirCpsxRow02ParamId;
                virParamCpsxRow02.UiValue = cpsxschedule.PrivCallNumber.ToString();
                virParamCpsxRow02.AliasCn = LanguagePackage.FindKey("PrivCallNumber");
                virParamCpsxRow02.AliasEn = LanguagePackage.FindKey("PrivCallNumber");
                row.VirtualParams.Add(virParamCpsxRow02);

                VirtualParam virParamCpsxRow03 = new VirtualParam();
                virParamCpsxRow03.IsAllowEdit = false;
                virParamCpsxRow03.Id = _VirCpsxRow03ParamId;
                virParamCpsxRow03.UiValue = cpsxschedule.GroupCallStartNo.ToString();
                virParamCpsxRow03.AliasCn = LanguagePackage.FindKey("GroupCallStartNo");
                virParamCpsxRow03.AliasEn = LanguagePackage.FindKey("GroupCallStartNo");
                row.VirtualParams.Add(virParamCpsxRow03);

                VirtualParam virParamCpsxRow04 = new VirtualParam();
                virParamCpsxRow04.IsAllowEdit = false;
                virParamCpsxRow04.Id = _VirCpsxRow04ParamId;
                virParamCpsxRow04.UiValue = cpsxschedule.GroupCallNumber.ToString();
                virParamCpsxRow04.AliasCn = LanguagePackage.FindKey("GroupCallNumber");
                virParamCpsxRow04.AliasEn = LanguagePackage.FindKey("GroupCallNumber");
                row.VirtualParams.Add(virParamCpsxRow04);

                if (k == 0)
                {
                    currtBlock.Table.DataTemplate.VirtualParams.Add(virParamCpsxRow01);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(virParamCpsxRow02);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(virParamCpsxRow03);
                    currtBlock.Table.DataTemplate.VirtualParams.Add(virParamCpsxRow04);
                }
                k++;
            }
        }


        /// <summary>
        /// Updates UiValue only on virtual parameters that already carry one of the four ids; a row
        /// that lacks them gains none. The row's virtual list is copied with ToList before it is
        /// iterated.
        /// </summary>
        private void ChangeParamCreatVirtualParams(List<RowItemParam> currrRows, int ContractionTeamNOConfig, List<CPSXSchedule> CPSXShemeList)
        {

            foreach (var row in currrRows)
            {
                var ContractionTeamNOConfigParam = row.GetParamByParamId(ContractionTeamNOConfig);
                ContractionTeamNOConfigParam.Enable = false;
                int ContractionTeamNum = int.Parse(ContractionTeamNOConfigParam.Value);
                CPSXSchedule cpsxschedule = CPSXShemeList.FirstOrDefault(x => x.ContractionTeamNO == ContractionTeamNum);
                var rowVirParams = row.VirtualParams.ToList();

                foreach (var virparam in rowVirParams)
                {
                    if (virparam.Id == _VirCpsxRow01ParamId)
                    {
                        virparam.UiValue = cpsxschedule.PrivCallStartNo.ToString();
                    }
                    if (virparam.Id == _VirCpsxRow02ParamId)
                    {
                        virparam.UiValue = cpsxschedule.PrivCallNumber.ToString();
                    }

                    if (virparam.Id == _VirCpsxRow03ParamId)
                    {
                        virparam.UiValue = cpsxschedule.GroupCallStartNo.ToString();
                    }

                    if (virparam.Id == _VirCpsxRow04ParamId)
                    {
                        virparam.UiValue = cpsxschedule.GroupCallNumber.ToString();
                    }
                }


            }
        }


        /// <summary>
        /// 更新通话模板
        /// </summary>
        /// <param name="currentDialRule"></param>
        private void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            // Updates the private call template first, then the group call template for each of
            // the four block and param pairs, and finally the subgroup template, all under the
            // same dial rule.
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptGroupCallBlockId, _MptGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptAckGroupBlockId, _MptAckGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptBgGroupBlockId, _MptBgGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptSafeguardBlockId, _MptSafeguardGroupCallId);
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
        }
    }
}
