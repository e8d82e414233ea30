/*
 * Picks a default dial ID for an MPT1343 call parameter (link type 8005) whenever the related
 * call-type or dial-strategy inputs change. The initiative parameter gives the call type (PSTN or
 * PABX), and a passivity parameter gives the dial strategy, which selects either the MPT1343
 * numbering scheme or the CPSX scheme. For PSTN, the default is taken from the next free ID after
 * the highest numeric ID already in the group-call table, rather than the scheme's first ID. An
 * edit to the group-call-type parameter itself is handled only when the new value falls in a
 * background group: the user gets an info message and the value is replaced with a fresh ID.
 */
using System;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Special;
using DotNet.Language;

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
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        /// <summary>
        /// Returns the passivity collection after writing the new ID into its index-0 parameter, or
        /// null when nothing was changed.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null)
            {
                return null;
            }

            // Clearing a row must not trigger a new default ID being written back into it.
            if (args != null && args.Source == UpdateSource.ClearRow)
            {
                return null;
            }


            // Initiative index 0 gives the call type; passivity index 0 is the parameter that
            // receives the ID, and passivity index 10 holds the dial strategy.
            var initiativePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var passivityPbCallType = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            var passivityPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 10);
            if (initiativePb == null || passivityPbCallType == null || passivityPb == null)
            {
                return null;
            }

            //dialStrategy（呼号策略）
            DialRuleType dialStrategy = MPTDialExtend.AnalyzingDialRuleType(passivityPb.Value);

            //callType（呼号类型）：PSTN/PABX
            DialIdType callType = MPTDialExtend.AnalyzingDialIdType(initiativePb.Value);

            //Default Id
            string DefualtId = string.Empty;

            // Initiative index 1 identifies the group-call-type parameter whose edits are checked,
            // and index 2 identifies the block and column scanned for existing IDs.
            var GroupCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var GroupCallIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            if (GroupCallTypeConfig == null || GroupCallIDConfig == null)
            {
                return null;
            }
            var valueChangedArgs = args as ValueChangedArgs;
            // A direct edit of the group-call-type parameter goes down this path, while any other
            // trigger, such as a change to the call type or strategy, goes to the else branch.
            if (valueChangedArgs != null && valueChangedArgs.CurrentParamBase.Id == GroupCallTypeConfig.ParamId)
            {
                // Only a PSTN value that lies inside a background group is overridden; any other
                // edit of this parameter is left as typed and the method returns null.
                if (callType == DialIdType.PSTN && MPT_IdIsInBackGroup.IsInBackGroup(valueChangedArgs.CurrentParamBase.UiValue, template))
                {
                    var cannotEdit = new MessageEventArgs(LanguagePackage.FindKey("GroupIdCannotEdit"), MessageTypeEnum.Info);
                    base.OnMessageHandler(cannotEdit);
                    // If the strategy is neither ListCpsgro nor ListCpsx, DefualtId stays empty
                    // and the parameter is cleared.
                    if (dialStrategy == DialRuleType.ListCpsgro)
                    {
                        var defaultIds = GetNextIdsMPT1314(template, GroupCallIDConfig.BlockId, GroupCallIDConfig.ParamId, 1, callType);
                        if (defaultIds.Any())
                        {
                            DefualtId = defaultIds.FirstOrDefault();
                        }                        
                    }
                    else if (dialStrategy == DialRuleType.ListCpsx)
                    {
                        var defaultIds = GetNextIdsMPTCPSX(template, GroupCallIDConfig.BlockId, GroupCallIDConfig.ParamId, 1, callType);
                        if (defaultIds.Any())
                        {
                            DefualtId = defaultIds.FirstOrDefault();
                        }   
                    }


                    //设置fixtype,mode...
                    MPTRuleHelper.Instance.SetDialParamAidedInfo(dialStrategy, callType, passivityPbCallType);
                    // The aided info (fix type, mode) is set before the value so that the value is
                    // stored against the matching dial settings.
                    passivityPbCallType.SetUIValue(DefualtId, false);
                    return passivityParamBases;
                }
                return null;
            }
            else
            {
                // For PABX the scheme's first ID is used as it is; for PSTN it is replaced by the
                // next free ID when the helper returns one.
                if (dialStrategy == DialRuleType.ListCpsgro)
                {
                    DefualtId = QueryMPT1343Scheme.Instance.GetFirstDialId(callType);
                    if (callType == DialIdType.PSTN)
                    {
                        var defaultIds = GetNextIdsMPT1314(template, GroupCallIDConfig.BlockId, GroupCallIDConfig.ParamId, 1, callType);
                        if (defaultIds.Any())
                        {
                            DefualtId = defaultIds.FirstOrDefault();
                        }
                    }

                }
                else
                {
                    // Any strategy other than ListCpsgro falls back to the CPSX scheme here.
                    DefualtId = QueryCPSXScheme.Instance.GetFirstDialId(callType);
                    if (callType == DialIdType.PSTN)
                    {
                        var defaultIds = GetNextIdsMPTCPSX(template, GroupCallIDConfig.BlockId, GroupCallIDConfig.ParamId, 1, callType);
                        if (defaultIds.Any())
                        {
                            DefualtId = defaultIds.FirstOrDefault();
                        }
                    }
                }
            }

            //设置fixtype,mode...
            MPTRuleHelper.Instance.SetDialParamAidedInfo(dialStrategy, callType, passivityPbCallType);
            // Shared tail for the else branch; the background-group path above runs the same two
            // steps and returns early.
            passivityPbCallType.SetUIValue(DefualtId, false);
            return passivityParamBases;
        }

        /// <summary>
        /// Produces count IDs above the highest numeric ID in the given column, keeping only those
        /// the CPSX scheme accepts for the dial type; it returns an empty list if the block or its
        /// table is missing.
        /// </summary>
        private List<string> GetNextIdsMPTCPSX(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            var ids = new List<string>();
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);



            if (block == null || block.Table == null)
            {
                return ids;
            }
            var idParams = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));
            // Existing IDs that do not parse as a long are skipped.
            long parsedId;
            var idUis = idParams.Where(x => long.TryParse(x.UiValue, out parsedId)).Select(x => long.Parse(x.UiValue));

            long lastId = 0;
            if (idUis == null || !idUis.Any())
            {
                long defaultId = 0;
                // With no numeric IDs, counting starts from the scheme's first ID, or from
                // 20020901 if that ID does not parse.
                if (!long.TryParse(QueryCPSXScheme.Instance.GetFirstDialId(dialIdType), out defaultId))
                {
                    defaultId = 20020901;
                }
                lastId = defaultId;
            }
            else
            {
                lastId = idUis.Max();
            }

            // The start value is never returned, because it is incremented before it is tested;
            // for example, with a maximum of 20020905 the first candidate is 20020906, and
            // rejected numbers are simply skipped.
            while (ids.Count < count)
            {
                lastId++;
                var newId = lastId.ToString();
                if (QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(newId, dialIdType))
                {
                    ids.Add(newId);
                }

            }
            return ids;
        }

        /// <summary>
        /// Same contract as the CPSX helper, but the MPT1343 scheme's GetNextDialId chooses the
        /// following IDs itself.
        /// </summary>
        private List<string> GetNextIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            var ids = new List<string>();
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null || block.Table == null)
            {
                return ids;
            }
            var idParams = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));
            long parsedId;
            var idUis = idParams.Where(x => long.TryParse(x.UiValue, out parsedId)).Select(x => long.Parse(x.UiValue));
            // Any dial type other than PSTN is treated as PABX by the scheme call.
            var dialType = dialIdType == DialIdType.PSTN ? CallType.PSTN : CallType.PABX;


            long dialId;
            List<string> dialIds;

            // With no numeric IDs, the scheme continues from its own first ID and is given no list
            // of existing IDs.
            if (idUis == null || !idUis.Any())
            {
                var lastDefaultId = QueryMPT1343Scheme.Instance.GetFirstDialId(dialIdType);
                var defaultValues = QueryMPT1343Scheme.Instance.GetNextDialId(lastDefaultId, dialType, count, null);
                ids.AddRange(defaultValues);
            }
            else
            {
                dialId = idUis.Max();
                dialIds = idParams.Select(x => x.UiValue).ToList();
                // The highest numeric ID is the starting point, and every existing UI value,
                // numeric or not, is passed as the list argument.
                ids = QueryMPT1343Scheme.Instance.GetNextDialId(dialId.ToString(), dialType, count, dialIds);
            }

            return ids;
        }
    }
}
