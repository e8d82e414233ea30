/*
 * Reacts to an edit in one row of a conventional contact table and keeps dependent parameters
 * consistent with it. AppliedPassivityParamRule resolves the relation's initiative and passivity
 * entries by Index and then branches on which column was edited. A call-type edit goes through
 * AppliedTypeChanged, which first resets the call-ID parameter's UI type and enabled state
 * (ResetUIType) and then its value (ResetParamValue, which may use GetParamValue to find a free
 * ID). A call-ID or cgalsaRexs edit on a non-default row is pushed into matching receive-group
 * rows and into the value range and selection of the one-touch call rows of the same type. All
 * changes are written directly onto the shared row parameter objects fetched through
 * BlockDataFactory.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.MiddleLayer;
using System.Collections;
using WELRITO.Data.DialService;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class ConventionalContactChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// Written as the call ID and enforced as its lower bound under InformalDialModel, and for
        /// private IDs under ZJWJDialModel.
        /// </summary>
        private const int DefaultP3Value = 0x100001;   //1048577
        /// <summary>
        /// Default and lower bound for group call IDs under ZJWJDialModel; ResetUIType parses it
        /// with Convert.ToInt32 before comparing.
        /// </summary>
        private const string DefaultZJDialGroup = "1060578";
        public override int GetLinkType()
        {
            return 0x7df;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LethalWeapon;
        }

        /// <summary>
        /// RulePattern becomes 1 only when both the relation and the event args are supplied,
        /// otherwise 0; the row content itself is not examined.
        /// </summary>
        public override void CalculateRowItemRulePattern(WELRITO.Config.ComplexLink relation, RowValueChangedArgs e)
        {
            RulePattern = 0;
            if ((relation != null) && (e != null))
            {
                RulePattern = 1;
            }
        }
        /// <summary>
        /// 进入联动应用。
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty input returns null before any block lookup is made.
            if (((initiativeParamBases == null) || (passivityParamBases == null)) ||
                ((relation == null) || (!initiativeParamBases.Any<ParamBase>() || !passivityParamBases.Any<ParamBase>())))
            {
                return null;
            }
            // Only row-value edits are handled; any other kind of source args ends the rule with
            // null.
            if (!(args is RowValueChangedArgs))
            {
                return null;
            }
            // Initiative entries are matched by Index: 0 holds the rule type, 1 the call type, 2
            // the call ID and 3 the cgalsaRexs column, which the code's own comments call the
            // alias.
            InitiativeParam ruleTypeParam = relation.InitiativeParamCollection.Where<InitiativeParam>(x =>
            {
                return x.Index == 0;
            }).FirstOrDefault<InitiativeParam>();
            if (ruleTypeParam == null)
            {
                return null;
            }
            ParamBase ruleTypeParamBase = initiativeParamBases.Where<ParamBase>(x =>
            {
                return x.Id == ruleTypeParam.ParamId;
            }).FirstOrDefault<ParamBase>();
            if (ruleTypeParamBase == null)
            {
                return null;
            }
            // The parsed rule type later chooses the fixed values and UI types that
            // ResetParamValue and ResetUIType apply.
            DialRuleType ruleType = ConventionalDialExtend.AnalyzingDialRuleType(ruleTypeParamBase.Value);
            InitiativeParam callTypeParam = relation.InitiativeParamCollection.Where<InitiativeParam>(x =>
            {
                return x.Index == 1;
            }).FirstOrDefault<InitiativeParam>();
            if (callTypeParam == null)
            {
                return null;
            }
            // Each of the call-type, call-ID and cgalsaRexs entries must also be present among the
            // supplied initiative params, otherwise the rule returns null.
            if (initiativeParamBases.Where<ParamBase>(x =>
            {
                return x.Id == callTypeParam.ParamId;
            }).FirstOrDefault<ParamBase>() == null)
            {
                return null;
            }
            InitiativeParam callIdParam = relation.InitiativeParamCollection.Where<InitiativeParam>(x =>
            {
                return x.Index == 2;
            }).FirstOrDefault<InitiativeParam>();
            if (callIdParam == null)
            {
                return null;
            }
            if (initiativeParamBases.Where<ParamBase>(x =>
            {
                return x.Id == callIdParam.ParamId;
            }).FirstOrDefault<ParamBase>() == null)
            {
                return null;
            }
            InitiativeParam cgalsaRexsParam = relation.InitiativeParamCollection.Where<InitiativeParam>(x =>
            {
                return x.Index == 3;
            }).FirstOrDefault<InitiativeParam>();
            if (cgalsaRexsParam == null)
            {
                return null;
            }
            if (initiativeParamBases.Where<ParamBase>(x =>
            {
                return x.Id == cgalsaRexsParam.ParamId;
            }).FirstOrDefault<ParamBase>() == null)
            {
                return null;
            }
            // The Index 1 entry was found above, so this FirstOrDefault cannot return null here.
            int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x =>
            {
                return x.Index == 1;
            }).BlockId;
            BlockData initiativeProductParamBlock = DataManager.BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template, false);
            // Passivity entries are read without null checks, so the relation must define Index 0
            // to 3: 0 gives the one-touch call-list column and its block, 2 the contact-type
            // column, and 3 the receive-group call-ID column and its block.
            int index = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 0;
            }).ParamId;
            int passivityCallTypeId = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 1;
            }).ParamId;
            int contactTypeId = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 2;
            }).ParamId;
            int blockId = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 0;
            }).BlockId;
            // A new list over the same row objects, so changes made through these rows land in the
            // block's own rows.
            List<RowItemParam> list = new List<RowItemParam>(DataManager.BlockDataFactory.Instance.FindBlockData(blockId, template, false).Table.RowParams);
            int rxCallIdId = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 3;
            }).ParamId;
            int rxGroupBlockId = relation.PassivityParamCollection.FirstOrDefault<PassivityParam>(x =>
            {
                return x.Index == 3;
            }).BlockId;
            BlockData contactBlock = DataManager.BlockDataFactory.Instance.FindBlockData(rxGroupBlockId, template, false);
            DataManager.BlockDataFactory.Instance.FindBlockData(args.GetBlockId(), template, false);
            // Cannot be null: the type was checked above.
            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            // Branches on the edited column. A call-type edit falls through and returns
            // passivityParamBases. Call-ID and cgalsaRexs edits on non-default rows return null
            // after updating their dependants. Default-row edits and edits to other columns return
            // passivityParamBases unchanged.
            if (rowArgs.ParamId == callTypeParam.ParamId)
            {
                //自动分DialType
                AppliedTypeChanged(rowArgs, ruleType, callIdParam.ParamId, cgalsaRexsParam.ParamId);
            }
            else if (rowArgs.ParamId == callIdParam.ParamId)
            {
                if (!rowArgs.IsDefaultRow)
                {
                    if (!ChangedIslegal(rowArgs, initiativeProductParamBlock, callTypeParam.ParamId, cgalsaRexsParam.ParamId))
                        return null;
                    //修改1v1主叫ID
                    SetReceiveGroupCallIdValue(rowArgs, contactBlock, rxCallIdId, callTypeParam.ParamId, cgalsaRexsParam.ParamId);
                    // One-touch rows are those whose contact-type value equals the edited row's
                    // call type, so only entries of that type are given a new range.
                    List<RowItemParam> oneTouchCallRows = list.Where(x => { return x.GetParamByParamId(contactTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeParam.ParamId).Value; }).ToList();
                    //修改1键呼叫
                    if (oneTouchCallRows != null && oneTouchCallRows.Count > 0)
                        SetOneTouchCallParamByCallId(oneTouchCallRows, index, cgalsaRexsParam.ParamId, callTypeParam.ParamId, rowArgs);
                    return null;
                }
            }
            else if (rowArgs.ParamId == cgalsaRexsParam.ParamId)
            {
                // Like the call-ID branch, but the receive-group rows are matched on the
                // cgalsaRexs value and the one-touch selection is recovered by name.
                if (!rowArgs.IsDefaultRow)
                {
                    //修改1v1主叫别名
                    SetReceiveGroupCgalsaRexsValue(rowArgs, contactBlock, callTypeParam.ParamId);
                    //修改1键呼叫
                    List<RowItemParam> oneTouchCallRows = list.Where(x => { return x.GetParamByParamId(contactTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeParam.ParamId).Value; }).ToList();
                    if (oneTouchCallRows != null && oneTouchCallRows.Count > 0)
                        SetOneTouchCallParamByCgalsaRexs(oneTouchCallRows, index, callTypeParam.ParamId, callIdParam.ParamId, rowArgs);
                    return null;
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// 判断这次修改是否合法。
        /// </summary>
        /// <param name="rowArgs"></param>
        /// <returns></returns>
        private bool ChangedIslegal(RowValueChangedArgs rowArgs, BlockData blockData, int callTypeParamId, int cgalsaRexsParamId)
        {
            List<RowItemParam> list = blockData.Table.RowParams.Where(x =>
            {
                return x.GetParamByParamId(callTypeParamId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeParamId).Value
                && x.GetParamByParamId(rowArgs.ParamId).Value == rowArgs.CurrentParamBase.Value
                && x.GetParamByParamId(cgalsaRexsParamId).Value != rowArgs.CurrentRow.GetParamByParamId(cgalsaRexsParamId).Value;
            }).ToList();
            if (list != null)
            {
                int count = list.Count<RowItemParam>();
            }
            return true;

        }

        /// <summary>
        /// 根据个呼ID设置1键呼叫参数值
        /// </summary>
        /// <param name="oneTouchCallRows"></param>
        /// <param name="callListId"></param>
        /// <param name="cgalsaRexsId"></param>
        /// <param name="callTypeId"></param>
        /// <param name="rowArgs"></param>
        private void SetOneTouchCallParamByCallId(List<RowItemParam> oneTouchCallRows, int callListId, int cgalsaRexsId, int callTypeId, RowValueChangedArgs rowArgs)
        {
            // Builds the one-touch range as call ID mapped to cgalsaRexs text, with the localized
            // "None" entry under key "0". The IDs come from every row in the current table that
            // has the edited row's call type.
            Dictionary<string, string> source = new Dictionary<string, string>{
                { "0", LanguagePackage.FindKey("None") }
            };
            foreach (RowItemParam param in rowArgs.CurrentTable.RowParams.Where<RowItemParam>(x =>
            {
                return x.GetParamByParamId(callTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeId).Value;
            }))
            {
                // Dictionary.Add throws ArgumentException when two such rows share a call ID, or
                // when one of them has ID "0".
                source.Add(param.GetParamByParamId(rowArgs.ParamId).Value, param.GetParamByParamId(cgalsaRexsId).Value);
            }
            foreach (RowItemParam param in oneTouchCallRows)
            {
                ParamBase callListParam = param.GetParamByParamId(callListId);
                // The displayed text is captured before SetRange replaces the range, because the
                // new key is found by matching this text.
                string uiValue = callListParam.UiValue;
                callListParam.SetRange(source, true);
                // Re-selects by name. For example, with rows {101:"A", 102:"B"}, editing A's ID to
                // 105 gives a source of {0:None, 105:A, 102:B}, so a one-touch row showing "A" now
                // gets Value "105". If several IDs share the text, the first match wins.
                callListParam.Value = source.FirstOrDefault(x => { return x.Value == uiValue; }).Key;
                // When the displayed text is no longer in the range, the row is pointed at the
                // newly entered call ID instead.
                if (!source.ContainsValue(uiValue))
                {
                    callListParam.Value = rowArgs.CurrentParamBase.Value;
                }
            }
        }
        /// <summary>
        /// 根据1键呼叫别名设置1键呼叫参数值
        /// </summary>
        /// <param name="oneTouchCallRows"></param>
        /// <param name="callListId"></param>
        /// <param name="callTypeId"></param>
        /// <param name="callId"></param>
        /// <param name="rowArgs"></param>
        private void SetOneTouchCallParamByCgalsaRexs(List<RowItemParam> oneTouchCallRows, int callListId, int callTypeId, int callId, RowValueChangedArgs rowArgs)
        {
            // Same mapping as the call-ID case, but built with the indexer, so a duplicate call ID
            // overwrites the earlier entry and the last row wins instead of throwing.
            Dictionary<string, string> source = new Dictionary<string, string>{
                { "0", LanguagePackage.FindKey("None") }
            };
            foreach (RowItemParam param in rowArgs.CurrentTable.RowParams.Where<RowItemParam>(x =>
            {
                return x.GetParamByParamId(callTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeId).Value;
            }))
            {
                source[param.GetParamByParamId(callId).Value] = param.GetParamByParamId(rowArgs.ParamId).Value;
            }
            foreach (RowItemParam param in oneTouchCallRows)
            {
                ParamBase callListParam = param.GetParamByParamId(callListId);
                string uiValue = callListParam.UiValue;
                callListParam.SetRange(source, true);
               
                // A one-touch row whose old text still exists keeps its key. Otherwise it is moved
                // to the ID whose text equals the new value. For example, renaming 101 from "A" to
                // "C" leaves "A" missing, so the row takes the key of "C", which is "101". Key is
                // null if no entry matches.
                if (!source.ContainsValue(uiValue))
                {
                    callListParam.Value = source.FirstOrDefault<KeyValuePair<string, string>>(x =>
                    {
                        return x.Value == rowArgs.CurrentParamBase.Value;
                    }).Key;
                }
            }
        }
        /// <summary>
        /// 接收组列表主叫ID，联动到常规呼叫表，实时修改的值。
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rxGroupListBlock"></param>
        /// <param name="rxCallIdId"></param>
        /// <param name="contactCallTypeId"></param>
        /// <param name="contactCgalsaRexsId"></param>
        private void SetReceiveGroupCallIdValue(RowValueChangedArgs args, BlockData rxGroupListBlock, int rxCallIdId, int contactCallTypeId, int contactCgalsaRexsId)
        {
            ParamBase param = args.CurrentRow.GetParamByParamId(contactCallTypeId);
            //是否常规呼叫
            if (param == null)
                return;
            // Receive-group rows are only updated when the edited contact's call type is
            // GroupConventionalID.
            if (ConventionalDialExtend.AnalyzingDialIdType(param.Value) != DialIdType.GroupConventionalID)
            {
                return;
            }
            if (rxGroupListBlock == null || rxGroupListBlock.Table2D == null || rxGroupListBlock.Table2D.TableParams == null)
                return;
            // Flattens all rows of every table in the 2D block and appends the DataTemplate row,
            // so the template is updated along with the data rows.
            new List<RowItemParam>(rxGroupListBlock.Table2D.TableParams.SelectMany(x => { return x.RowParams; }).ToList()) { rxGroupListBlock.Table2D.DataTemplate }.Where(x =>
            {
                // A row matches when its call ID still equals ChangedValue and its first virtual
                // param equals the edited contact's cgalsaRexs value. Matched rows receive the
                // current value through SetRamValue.
                return x.GetParamByParamId(rxCallIdId).Value == args.ChangedValue
                && x.VirtualParams.FirstOrDefault().Value == args.CurrentRow.GetParamByParamId(contactCgalsaRexsId).Value;
            }).ToList().ForEach(x =>
            {
                ParamBase temp = x.GetParamByParamId(rxCallIdId);
                if (temp != null)
                    temp.SetRamValue(args.CurrentParamBase.Value, false);
            });
        }

        /// <summary>
        /// 接收组列表主叫别名，联动到常规呼叫表，实时修改的值。
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rxGroupListBlock"></param>
        /// <param name="contactCallTypeId"></param>
        private void SetReceiveGroupCgalsaRexsValue(RowValueChangedArgs args, BlockData rxGroupListBlock, int contactCallTypeId)
        {
            ParamBase param = args.CurrentRow.GetParamByParamId(contactCallTypeId);
            //是否常规呼叫
            if (param == null)
                return;
            if (ConventionalDialExtend.AnalyzingDialIdType(param.Value) != DialIdType.GroupConventionalID)
            {
                return;
            }
            if (rxGroupListBlock == null || rxGroupListBlock.Table2D == null || rxGroupListBlock.Table2D.TableParams == null)
                return;

            // Takes, from each receive-group row, the virtual param whose Id is -1. Unlike the
            // call-ID update, neither the call ID nor the DataTemplate row is considered here.
            rxGroupListBlock.Table2D.TableParams.SelectMany(x => { return x.RowParams.Select(m => { return m.VirtualParams.FirstOrDefault(n => { return n.Id == -1; }); }); }).ToList().Where(x =>
            {
                // Every such param still holding ChangedValue is overwritten with the new text,
                // wherever it appears in the block.
                return ((ParamBase)x).Value == args.ChangedValue;
            }).ToList().ForEach(x =>
            {
                ((ParamBase)x).Value = args.CurrentParamBase.Value;
            });
        }

        private void AppliedTypeChanged(RowValueChangedArgs args, DialRuleType ruleType, int contactCallIdId, int cgalsaRexsId)
        {
            // The dial ID type is read from the new call-type value. The call-ID param in the same
            // row receives its UI settings first and its value second.
            DialIdType dialIdType = ConventionalDialExtend.AnalyzingDialIdType(args.CurrentParamBase.Value);
            ParamBase parambase = args.CurrentRow.GetParamByParamId(contactCallIdId);
            if (parambase != null)
            {
                ResetUIType(ruleType, dialIdType, parambase);
                ResetParamValue(ruleType, dialIdType, parambase, args, cgalsaRexsId);
            }
        }

        private void ResetParamValue(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase, RowValueChangedArgs args, int cgalsaRexsId)
        {
            // Maps the dial ID type and rule type to the call ID's new value. Custom types, and
            // any type not listed, leave the value untouched; Other falls through to "0".
            switch (dialIdType)
            {
                case DialIdType.PrivateConventionalID:
                case DialIdType.PrivateImmediateID:
                    // Private IDs use the fixed default under both InformalDialModel and
                    // ZJWJDialModel; any other rule type gets the first free ID.
                    if ((ruleType == DialRuleType.InformalDialModel) || (ruleType == DialRuleType.ZJWJDialModel))
                    {
                        parambase.Value = DefaultP3Value.ToString();
                        return;
                    }
                    // GetParamValue returns null when no free ID exists, and that null is then
                    // stored as the value.
                    parambase.Value = GetParamValue(args, parambase.Id, cgalsaRexsId);
                    return;

                case DialIdType.GroupConventionalID:
                    // Group IDs use the Informal default, the ZJ group default, or otherwise the
                    // first free ID.
                    if (ruleType == DialRuleType.InformalDialModel)
                    {
                        parambase.Value = DefaultP3Value.ToString();
                        return;
                    }
                    if (ruleType == DialRuleType.ZJWJDialModel)
                    {
                        parambase.Value = DefaultZJDialGroup;
                        return;
                    }
                    parambase.Value = GetParamValue(args, parambase.Id, cgalsaRexsId);
                    return;

                case DialIdType.BroadCastID:
                    parambase.Value = "16777215";
                    return;

                case DialIdType.Other:
                    break;

                case DialIdType.CustomPrivate:
                case DialIdType.CustomGroup:
                    return;

                default:
                    return;
            }
            parambase.Value = "0";
        }

        /// <summary>
        /// Finds the lowest call ID in the parameter's Min..Max range that is not used by any other
        /// row of the same call type. Rows sharing the edited row's cgalsaRexs value, including the
        /// edited row itself, do not count as using an ID.
        /// </summary>
        private string GetParamValue(RowValueChangedArgs args, int callIdId, int cgalsaRexsId)
        {
            ParamBase callIdParamBase = args.CurrentRow.GetParamByParamId(callIdId);
            args.CurrentTable.RowParams.FirstOrDefault<RowItemParam>(x =>
            {
                return (((x.GetParamByParamId(args.ParamId).Value == args.CurrentParamBase.Value) && (x.GetParamByParamId(cgalsaRexsId).Value != args.CurrentRow.GetParamByParamId(cgalsaRexsId).Value)) && (x.GetParamByParamId(callIdId).Value == args.CurrentRow.GetParamByParamId(callIdId).Value));
            });
            int freeId = -1;
            // Min, Max and every compared call ID must convert to Int32, or Convert.ToInt32
            // throws.
            int min = Convert.ToInt32(callIdParamBase.Min);
            int max = Convert.ToInt32(callIdParamBase.Max);
            // args.ParamId is the call-type column here, because this method is only reached from
            // the call-type branch.
            List<int> source = args.CurrentTable.RowParams.Where<RowItemParam>(x =>
            {
                return ((x.GetParamByParamId(args.ParamId).Value == args.CurrentParamBase.Value) && (x.GetParamByParamId(cgalsaRexsId).Value != args.CurrentRow.GetParamByParamId(cgalsaRexsId).Value));
            }).Select<RowItemParam, int>(x =>
            {
                return Convert.ToInt32(x.GetParamByParamId(callIdId).Value);
            }).ToList<int>();
            // Linear scan. For example, with Min 1 and used IDs {1, 2, 4}, the result is "3". If
            // every value in the range is taken, the result stays -1 and null is returned.
            for (int i = min; i <= max; i++)
            {
                if (!source.Contains(i))
                {
                    freeId = i;
                    break;
                }
            }
            if (freeId != -1)
            {
                return freeId.ToString();
            }
            return null;
        }

        /// <summary>
        /// Stores the dial ID type and rule type on the parameter, chooses its editor and enables
        /// it. Under the two PTT rule types it also raises a value that is too low to that type's
        /// minimum.
        /// </summary>
        private void ResetUIType(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase)
        {
            parambase.DialIdType = dialIdType;
            parambase.DialRuleType = ruleType;
            if (ruleType == DialRuleType.InformalDialModel)
            {
                parambase.SetUiType(ParamUiType.LinkPtt);
                // Convert.ToInt32 turns a null value into 0, which is then raised to the default.
                // Non-numeric text throws.
                if (Convert.ToInt32(parambase.Value) < DefaultP3Value)
                {
                    parambase.SetRamValue(DefaultP3Value.ToString(), false);
                }
            }
            else if (ruleType == DialRuleType.ZJWJDialModel)
            {
                parambase.SetUiType(ParamUiType.LinkPtt);
                // The ZJWJ minimum depends on the ID type: group IDs use the ZJ group default, and
                // all other types use DefaultP3Value. For example, a group value of "1050000" is
                // raised to "1060578".
                string str = (dialIdType == DialIdType.GroupConventionalID) ? DefaultZJDialGroup : DefaultP3Value.ToString();
                if (Convert.ToInt32(parambase.Value) < Convert.ToInt32(str))
                {
                    parambase.Value = str;
                }
            }
            else if ((dialIdType == DialIdType.BroadCastID) || (dialIdType == DialIdType.Other))
            {
                parambase.SetUiType(ParamUiType.LinkCheckEdit);
            }
            else
            {
                parambase.SetUiType(ParamUiType.LinkLookUpEdit);
            }
            // Broadcast and Other IDs are disabled whatever the rule type; all other types are
            // enabled. This holds even when a PTT editor was chosen above.
            if ((dialIdType == DialIdType.BroadCastID) || (dialIdType == DialIdType.Other))
            {
                parambase.Enable = false;
            }
            else
            {
                parambase.Enable = true;
            }
        }
    }
}
