/*
 * Picks a new dial ID for an MPT link's passive parameter when the emergency or dial type changes,
 * then writes it to the UI. The ID type comes from initiative index 0 and the rule type from
 * passive index 10. The numbering scheme follows the rule type: QueryMPT1343Scheme for DoubleId
 * and QueryCPSXScheme otherwise. For PSTN, the helper methods scan the block column named by
 * initiative index 2 for the largest numeric ID and ask the scheme for the next valid one. An edit
 * to initiative index 1 is handled separately and only acts when the typed value is in the back
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Special;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using G2CPS.GlobalDefine;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule
{
    public class MptEmergencyTypeChangedRule : ComlpexRuleBase
    {
        private string _defaultPSTNIdUiValue = "00000000";
        private string _defaultPABXIdUiValue = "1000";
        private string _defaultPSTNPhoneUiValue = "00000000";
        private string _defaultPABXPhoneUiValue = "1000";
        private string _defaultNpUiValue = "200";
        private string _defaultCpsxPrivateContactId = "20020201";
        private string _defaultCpsxGroupContactId = "20020901";

        public override int GetLinkType()
        {
            return 8005;
        }

        /// <summary>
        /// 链接参数对应的产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        /// <summary>
        /// Returns passivityParamBases only after the passive parameter has been set. Null means
        /// nothing was changed: an argument was null, the update came from an MPT import, or a
        /// needed parameter is missing.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases
            , ICollection<ParamBase> passivityParamBases
            , ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null)
            {
                return null;
            }

            // Updates coming from an MPT import leave the passive value as it is.
            if (args != null && args.Source == UpdateSource.ImportMPT)
            {
                return null;
            }
            // Passive index 0 is the parameter being rewritten, and passive index 10 holds the
            // value that decides the dial rule type.
            var initiativeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var passivityParam = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            var passivityParamIsPhone = GetPassivityPbByRelationIndex(relation, passivityParamBases, 10);
            if (initiativeParam == null || passivityParam == null || passivityParamIsPhone == null)
            {
                return null;
            }
            DialRuleType ruleType = MPTDialExtend.AnalyzingDialRuleType(passivityParamIsPhone.Value);

            DialIdType iType = MPTDialExtend.AnalyzingDialIdType(initiativeParam.Value);

            var goalOldValue = string.Empty;

            // Index 2 gives the block and parameter IDs of the column scanned for used IDs. Index
            // 1 is matched against the parameter the user just edited.
            var initiativeParam1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var initiativeParam2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            if (initiativeParam1 == null || initiativeParam2 == null)
            {
                return null;
            }

            ValueChangedArgs e = args as ValueChangedArgs;
            // Any edit of initiative index 1 ends here. Only a PSTN value in the back group causes
            // a reassignment, and every other case returns null.
            if (e != null && e.CurrentParamBase.Id == initiativeParam1.ParamId)
            {
                if (iType == DialIdType.PSTN && MPT_IdIsInBackGroup.IsInBackGroup(e.CurrentParamBase.UiValue, template))
                {
                    MessageEventArgs ex = new MessageEventArgs(DotNet.Language.LanguagePackage.FindKey("GroupIdCannotEdit"), MessageTypeEnum.Info);
                    base.OnMessageHandler(ex);
                    // If the rule type is neither DoubleId nor SingleId, goalOldValue stays empty
                    // and the passive parameter is cleared.
                    if (ruleType == DialRuleType.DoubleId)
                    {
                        var ExitIds = GetNextIdsMPT1314(template, initiativeParam2.BlockId, initiativeParam2.ParamId, 1, iType);
                        if (ExitIds.Any())
                        {
                            goalOldValue = ExitIds.FirstOrDefault();
                        }
                    }
                    else if (ruleType == DialRuleType.SingleId)
                    {
                        var ExitIds = GetNextIdsMPTCPSX(template, initiativeParam2.BlockId, initiativeParam2.ParamId, 1, iType);
                        if (ExitIds.Any())
                        {
                            goalOldValue = ExitIds.FirstOrDefault();
                        }
                    }

                    WELRITO.ComplexRule.Helpers.MPTRuleHelper.Instance.SetDialParamAidedInfo(ruleType, iType, passivityParam);
                    passivityParam.SetUIValue(goalOldValue, false);

                    return passivityParamBases;
                }
                else
                {
                    return null;
                }

            }


            // The scheme's first ID is the default. For PSTN it is replaced by the next free ID
            // after the largest one in use, if one is found, while the other ID types keep the
            // first ID.
            if (ruleType == DialRuleType.DoubleId)
            {
                goalOldValue = QueryMPT1343Scheme.Instance.GetFirstDialId(iType);
                if (iType == DialIdType.PSTN)
                {
                    var ExitIds = GetNextIdsMPT1314(template, initiativeParam2.BlockId, initiativeParam2.ParamId, 1, iType);
                    if (ExitIds.Any())
                    {
                        goalOldValue = ExitIds.FirstOrDefault();
                    }
                }
            }
            else
            {
                goalOldValue = WELRITO.ComplexRule.Helpers.QueryCPSXScheme.Instance.GetFirstDialId(iType);
                if (iType == DialIdType.PSTN)
                {
                    var ExitIds = GetNextIdsMPTCPSX(template, initiativeParam2.BlockId, initiativeParam2.ParamId, 1, iType);
                    if (ExitIds.Any())
                    {
                        goalOldValue = ExitIds.FirstOrDefault();
                    }
                }
            }
            // Aided info is set for the rule and ID type before the value is written, both here
            // and in the back-group branch.
            WELRITO.ComplexRule.Helpers.MPTRuleHelper.Instance.SetDialParamAidedInfo(ruleType, iType, passivityParam);
            passivityParam.SetUIValue(goalOldValue, false);

            return passivityParamBases;
        }



        /// <summary>
        /// Returns up to count IDs above the largest numeric ID in the column, keeping only numbers
        /// the CPSX scheme accepts for the ID type. For example, with existing IDs 5 and 9 and
        /// count 1, it tries 10, then 11 and so on until one is accepted. A missing block or table
        /// gives an empty list, and the caller then keeps its default.
        /// </summary>
        private List<string> GetNextIdsMPTCPSX(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> data = new List<string>();

            var block = DataManager.BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
            {
                return data;
            }

            // Rows whose ID is empty or non-numeric are skipped.
            var ids = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId)).Where(x => IsNumericId(x.UiValue)).Select(x => long.Parse(x.UiValue));

            long goalValue = 0;

            // With no numeric IDs in the column, counting starts from the scheme's first ID. If
            // that does not parse as a long, a fixed fallback number is used instead. Because the
            // value is incremented before it is tested, the starting number itself is never
            // returned.
            if (ids == null || ids.Any() == false)
            {
                if (!long.TryParse(WELRITO.ComplexRule.Helpers.QueryCPSXScheme.Instance.GetFirstDialId(dialIdType), out goalValue))
                {
                    goalValue = 20020901;
                }
            }
            else
            {
                goalValue = ids.Max();

            }

            // Each candidate is tested once. The loop ends only when count accepted numbers have
            // been collected.
            while (data.Count < count)
            {
                goalValue++;
                string newDialNo = goalValue.ToString();
                bool verify = WELRITO.ComplexRule.Helpers.QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(newDialNo, dialIdType);
                if (verify)
                {
                    data.Add(newDialNo);
                }
            }

            return data;
        }

        /// <summary>
        /// Works like GetNextIdsMPTCPSX, but the 1343 scheme's GetNextDialId produces the numbers
        /// that follow.
        /// </summary>
        private List<string> GetNextIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> data = new List<string>();

            var block = DataManager.BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
            {
                return data;
            }

            var ps = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));

            var ids = ps.Where(x => IsNumericId(x.UiValue)).Select(x => long.Parse(x.UiValue));


            // PSTN maps to CallType.PSTN, and every other ID type maps to PABX.
            var dialType = dialIdType == DialIdType.PSTN ? CallType.PSTN : CallType.PABX;


            string dialId;
            // With an empty column, numbering starts from the scheme's first ID and no list of
            // existing values is passed.
            if (ids == null || ids.Any() == false)
            {
                dialId = QueryMPT1343Scheme.Instance.GetFirstDialId(dialIdType);
                var dialIds = QueryMPT1343Scheme.Instance.GetNextDialId(dialId, dialType, count, null);
                data.AddRange(dialIds);
                return data;
            }

            long goalValue = ids.Max();

            // All raw UI values of the column are handed to the scheme, including the non-numeric
            // ones that were skipped when finding the maximum.
            var dialNumberList = ps.Select(x => x.UiValue).ToList();
            data = QueryMPT1343Scheme.Instance.GetNextDialId(goalValue.ToString(), dialType, count, dialNumberList);
            return data;
        }

        /// <summary>
        /// Text that is null, non-numeric or outside the long range fails here. Such rows are
        /// skipped, so the long.Parse calls that follow never see them.
        /// </summary>
        private static bool IsNumericId(string value)
        {
            long parsed;
            return long.TryParse(value, out parsed);
        }
    }
}
