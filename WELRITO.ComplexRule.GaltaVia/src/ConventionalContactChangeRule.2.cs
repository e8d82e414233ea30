/*
 * Keeps a contact table and the rows that point to it consistent when a contact cell is edited. It
 * does this as a complex rule of link type 2015 for conventional products.
 * AppliedPassivityParamRule looks up the contact's rule type, call type, call id and alias
 * parameters by index. It then branches on which of them the row event changed. A call-type change
 * re-types and re-values the call id through ResetUIType and ResetParamValue. An id or alias
 * change on a non-default row is first checked for duplicates, then carried into receive-group
 * rows and one-touch-call rows. All changes are made in place on the params reached through the
 * event and through BlockDataFactory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using WELRITO.Data.DialService;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class ConventionalContactChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// Floor and reset value for the call id under ConvP3, and under SpecialRule for non-group
        /// ids. ResetUIType raises smaller values to it, and it is turned into a string wherever it
        /// is stored.
        /// </summary>
        private const int DefaultP3Value = 1048577;
        /// <summary>
        /// Used only for group ids under SpecialRule, as both the reset value and the floor. It is
        /// kept as a string so it can be assigned to Value directly, and parsed only for
        /// comparison.
        /// </summary>
        private const string DefaultZJDialGroup = "1060578";//座机呼叫 主叫呼叫操作默认1060578

        #region ComlpexRuleBase

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Conventional;
        }

        public override int GetLinkType()
        {
            return 2015;
        }

        /// <summary>
        /// RulePattern is 1 only when both the relation and the event are present; otherwise it
        /// stays 0.
        /// </summary>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            this.RulePattern = 0;
            if (relation != null && e != null)
            {
                this.RulePattern = 1;
            }
        }

        /// <summary>
        /// Returns null when any required parameter is missing, and also after an id or alias edit
        /// on a non-default row has been handled. A call-type edit, a default-row edit or an edit
        /// to any other param returns passivityParamBases unchanged.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            if (rowArgs == null)
            {
                return null;
            }

            // Initiative params are addressed by Index: 0 rule type, 1 call type, 2 call id, 3
            // alias. Each entry is found in the relation, then matched by Id among the supplied
            // params, and any miss ends the rule with null.
            var changedType = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (changedType == null)
            {
                return null;
            }
            var changedTypeParam = initiativeParamBases.Where(x => x.Id == changedType.ParamId).FirstOrDefault();
            if (changedTypeParam == null)
            {
                return null;
            }

            // The rule type comes from the index-0 value and is only used when the call type
            // (index 1) is the edited param.
            DialRuleType newRuleType = changedTypeParam.Value.AnalyzingDialRuleType();

            //根据主交互参数获取1号被交互参数以及被交互参数的值.
            var changedCallType = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (changedCallType == null)
            {
                return null;
            }
            var changedCallTypeParam = initiativeParamBases.Where(x => x.Id == changedCallType.ParamId).FirstOrDefault();
            if (changedCallTypeParam == null)
            {
                return null;
            }

            var changedCallId = relation.InitiativeParamCollection.Where(x => x.Index == 2).FirstOrDefault();
            if (changedCallId == null)
            {
                return null;
            }
            var changedCallIdParam = initiativeParamBases.Where(x => x.Id == changedCallId.ParamId).FirstOrDefault();
            if (changedCallIdParam == null)
            {
                return null;
            }

            //主交互的呼叫别名
            var changedCgalsaRexs = relation.InitiativeParamCollection.Where(x => x.Index == 3).FirstOrDefault();
            if (changedCgalsaRexs == null)
            {
                return null;
            }
            var changedCgalsaRexsParam = initiativeParamBases.Where(x => x.Id == changedCgalsaRexs.ParamId).FirstOrDefault();
            if (changedCgalsaRexsParam == null)
            {
                return null;
            }

            //获取半双工联系人表 prBlockId.
            var relationInital = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            // This is the same index-1 entry as changedCallType; its BlockId selects the contact
            // block that ChangedIslegal scans for duplicates.
            int currentBlockId = relationInital.BlockId;
            var currentBlock = BlockDataFactory.Instance.FindBlockData(currentBlockId, template);//注意：是主关联参数的blockId而不是参数的blockId. 以电台联系人为例：是电台呼叫的blockId而不是电台关联参数的blockId.

            //获取半双工呼叫列表中的必要参数以及必要的block数据.
            int contactRxListDefGroup = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault().ParamId;
            var contactRxIdDefGroup = relation.PassivityParamCollection.Where(x => x.Index == 1).FirstOrDefault().ParamId;
            int contactType = relation.PassivityParamCollection.Where(x => x.Index == 2).FirstOrDefault().ParamId;

            int contactRxGroupListBlockId = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault().BlockId;
            var contactRxGroupListBlock = BlockDataFactory.Instance.FindBlockData(contactRxGroupListBlockId, template);

            // The rows are copied into a new list so that the filters below build new lists
            // without touching the block's own row collection.
            var otherTouchCallRows = new List<RowItemParam>(contactRxGroupListBlock.Table.RowParams);

            int contactRxCallIdId = relation.PassivityParamCollection.Where(x => x.Index == 3).FirstOrDefault().ParamId;
            int rxGroupListBlock_contactRxBlockId = relation.PassivityParamCollection.Where(x => x.Index == 3).FirstOrDefault().BlockId;
            var rxGroupListBlock_contactRxBlock = BlockDataFactory.Instance.FindBlockData(rxGroupListBlock_contactRxBlockId, template);//接收组列表关联block 用于改变.

            int rxGroupListBlockId = args.GetBlockId();
            var rxGroupListBlock = BlockDataFactory.Instance.FindBlockData(rxGroupListBlockId, template);

            // Only one branch runs, chosen by the param id of the edited cell: call type, call id
            // or alias.
            if (rowArgs.ParamId == changedCallTypeParam.Id)
            {
                //改变主交互参数处理.
                this.AppliedTypeChanged(rowArgs, newRuleType, changedCallIdParam.Id, changedCgalsaRexsParam.Id);
            }
            else if (rowArgs.ParamId == changedCallIdParam.Id)
            {
                //**对半双工电台ID修改的时候更新接收组参数中的ID**
                if (!rowArgs.IsDefaultRow)
                {
                    // On a duplicate, ChangedIslegal has already restored the cell and raised the
                    // prompt, so nothing is propagated.
                    if (!this.ChangedIslegal(rowArgs, currentBlock, changedCallType.ParamId, changedCgalsaRexsParam.Id))
                    {
                        return null;
                    }

                    //接收组ID.
                    this.SetReceiveGroupCallIdValue(rowArgs, rxGroupListBlock_contactRxBlock, contactRxCallIdId, changedCallType.ParamId, changedCgalsaRexsParam.Id);
                    // Picks the one-touch rows whose index-2 param equals the current contact's
                    // call type; only these get their list range rebuilt.
                    var otherTouchCallRows_de = otherTouchCallRows.Where(x => x.GetParamByParamId(contactType).Value == rowArgs.CurrentRow.GetParamByParamId(changedCallType.ParamId).Value).ToList();
                    if (otherTouchCallRows_de != null && otherTouchCallRows_de.Count > 0)
                    {
                       // Receive-group rows are updated before the one-touch ranges, but the two
                       // updates do not depend on each other.
                       this.SetOneTouchCallParamByCallId(otherTouchCallRows_de, contactRxListDefGroup, changedCgalsaRexsParam.Id, changedCallType.ParamId, rowArgs);
                    }

                    return null;
                }
               
            }
            else if (rowArgs.ParamId == changedCgalsaRexsParam.Id)
            {
                if (!rowArgs.IsDefaultRow)
                {
                    //**对半双工电台呼号修改的时候更新接收组参数中的Alias**
                    this.SetReceiveGroupCgalsaRexsValue(rowArgs, rxGroupListBlock_contactRxBlock, changedCallType.ParamId);
                    // Same row selection as the id branch, but here the range is rebuilt for a
                    // renamed alias.
                    var otherTouchCallRows_dealias = otherTouchCallRows.Where(x => x.GetParamByParamId(contactType).Value == rowArgs.CurrentRow.GetParamByParamId(changedCallType.ParamId).Value).ToList();
                    if (otherTouchCallRows_dealias != null && otherTouchCallRows_dealias.Count > 0)
                    {
                        this.SetOneTouchCallParamByCgalsaRexs(otherTouchCallRows_dealias, contactRxListDefGroup, changedCallType.ParamId, changedCallIdParam.Id, rowArgs);
                    }

                    return null;
                }
               
            }

            return passivityParamBases;
        }

        /// <summary>
        /// 改变电台类型(数字or模拟).
        /// </summary>
        /// <param name="args"></param>
        /// <param name="ruleType"></param>
        /// <param name="contactCallIdId">关联id</param>
        /// <param name="cgalsaRexsId">联系人别名id</param>
        private void AppliedTypeChanged(RowValueChangedArgs args, DialRuleType ruleType, int contactCallIdId, int cgalsaRexsId)
        {
            // The new id type is parsed from the edited call-type value. ResetUIType runs first so
            // the call id carries the new types and UI type. ResetParamValue then assigns the
            // final value, which can overwrite any clamping ResetUIType did.
            DialIdType dialIdType = args.CurrentParamBase.Value.AnalyzingDialIdType();
            ParamBase changedCallId = args.CurrentRow.GetParamByParamId(contactCallIdId);
            if (changedCallId != null)
            {
                this.ResetUIType(ruleType, dialIdType, changedCallId);
                this.ResetParamValue(ruleType, dialIdType, changedCallId, args, cgalsaRexsId);
            }
        }

        /// <summary>
        /// 改变电台ID.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rxGroupListBlock"></param>
        /// <param name="rxCallIdId"></param>
        /// <param name="contactCallTypeId"></param>
        /// <param name="contactCgalsaRexsId"></param>
        private void SetReceiveGroupCallIdValue(RowValueChangedArgs args, BlockData rxGroupListBlock, int rxCallIdId, int contactCallTypeId, int contactCgalsaRexsId)
        {
            ParamBase param = args.CurrentRow.GetParamByParamId(contactCallTypeId);
            if (param == null)
            {
                return;
            }

            // Only group contacts are referenced from receive groups, so other id types leave
            // those rows alone.
            DialIdType dialIdType = param.Value.AnalyzingDialIdType();
            if (dialIdType != DialIdType.Group)
            {
                return;
            }

            if (rxGroupListBlock == null || rxGroupListBlock.Table2D == null || rxGroupListBlock.Table2D.TableParams == null)
            {
                return;
            }

            // Rows from every table are flattened and the DataTemplate row is added. This way the
            // template gets the same id rewrite as the existing rows.
            var rxRows = new System.Collections.Generic.List<RowItemParam>(rxGroupListBlock.Table2D.TableParams.SelectMany(x => x.RowParams).ToList());

            rxRows.Add(rxGroupListBlock.Table2D.DataTemplate);
            // A row matches when its id equals ChangedValue and its first virtual param equals the
            // contact's alias. For example, if group "G1" changes id from 5 to 7, receive rows
            // holding 5 with alias "G1" become 7, and rows for another alias that share 5 are left
            // alone.
            rxRows = rxRows.Where(x => x.GetParamByParamId(rxCallIdId).Value == args.ChangedValue &&
                ((VirtualParam)x.VirtualParams.FirstOrDefault()).Value == args.CurrentRow.GetParamByParamId(contactCgalsaRexsId).Value
                ).ToList();
            rxRows.ForEach(x =>
            {
                var virtualId = x.GetParamByParamId(rxCallIdId);
                if (virtualId != null)
                {
                    virtualId.SetRamValue(args.CurrentParamBase.Value);
                }
                return;
            });
        }

        /// <summary>
        /// 改变电台呼叫别名.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rxGroupListBlock"></param>
        private void SetReceiveGroupCgalsaRexsValue(RowValueChangedArgs args, BlockData rxGroupListBlock, int contactCallTypeId)
        {
            ParamBase param = args.CurrentRow.GetParamByParamId(contactCallTypeId);
            if (param == null)
            {
                return;
            }

            DialIdType dialIdType = param.Value.AnalyzingDialIdType();
            if (dialIdType != DialIdType.Group)
            {
                return;
            }

            if (rxGroupListBlock == null || rxGroupListBlock.Table2D == null || rxGroupListBlock.Table2D.TableParams == null)
            {
                return;
            }

            // Takes the virtual param with Id -1 from each row. Unlike the id update, the
            // DataTemplate is not included here.
            var rxRows = rxGroupListBlock.Table2D.TableParams.SelectMany(x => x.RowParams.Select(m => m.VirtualParams.FirstOrDefault(n => n.Id == -1))).ToList();

            // Every such virtual param still holding the replaced alias (ChangedValue) gets the
            // new alias.
            rxRows = rxRows.Where(x => x.Value == args.ChangedValue).ToList();
            rxRows.ForEach(x =>
            {
                x.Value = args.CurrentParamBase.Value;
                return;
            });
        }

        /// <summary>
        /// 重设交互参数的值.
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <param name="parambase">交互参数.</param>
        /// <param name="args"></param>
        private void ResetParamValue(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase, RowValueChangedArgs args, int cgalsaRexsId)
        {
            // Mobile/Maintain ids get "1048577" under ConvP3 or SpecialRule. Group ids get
            // "1048577" under ConvP3 and "1060578" under SpecialRule. Every other rule picks a
            // free id through GetParamValue. Dealy becomes "16777215" and Null becomes "0". Any id
            // type not listed keeps its value.
            switch (dialIdType)
            {
                case DialIdType.Mobile:
                case DialIdType.Maintain:
                    //规则.
                    if (ruleType == DialRuleType.ConvP3 || ruleType == DialRuleType.SpecialRule)
                    {
                        parambase.Value = DefaultP3Value.ToString();
                    }
                    else
                    {
                        parambase.Value = this.GetParamValue(args, parambase.Id, cgalsaRexsId);
                    }
                    break;
                case DialIdType.Group:
                    //规则.
                    if (ruleType == DialRuleType.ConvP3)
                    {
                        parambase.Value = DefaultP3Value.ToString();
                    }
                    else if (ruleType == DialRuleType.SpecialRule)
                    {
                        parambase.Value = DefaultZJDialGroup;
                    }
                    else
                    {
                        parambase.Value = this.GetParamValue(args, parambase.Id, cgalsaRexsId);
                    }
                    break;
                case DialIdType.Dealy:
                    parambase.Value = 0xFFFFFF.ToString();
                    break;
                case DialIdType.Null:
                    parambase.Value = 0.ToString();
                    break;
            }
        }

        /// <summary>
        /// 获取数据值.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="callIdId"></param>
        /// <param name="cgalsaRexsId"></param>
        /// <returns></returns>
        private string GetParamValue(RowValueChangedArgs args, int callIdId, int cgalsaRexsId)
        {
            // Here args.ParamId is the edited call-type param. row is another contact with the
            // same call type, a different alias and the same call id, meaning the current id
            // collides.
            var paramBase = args.CurrentRow.GetParamByParamId(callIdId);
            var row = args.CurrentTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(args.ParamId).Value == args.CurrentParamBase.Value &&
              x.GetParamByParamId(cgalsaRexsId).Value != args.CurrentRow.GetParamByParamId(cgalsaRexsId).Value && x.GetParamByParamId(callIdId).Value == args.CurrentRow.GetParamByParamId(callIdId).Value);
            int result = -1;//默认返回值
            int min = Convert.ToInt32(paramBase.Min);
            int max = Convert.ToInt32(paramBase.Max);

            //不进行数据重复性校验的情况.
            if (row == null && min <= Convert.ToInt32(paramBase.Value) && Convert.ToInt32(paramBase.Value) <= max)
            {
                return paramBase.Value;
            }

            // Collects the ids used by same-type contacts with other aliases, then scans from min
            // upward for the first unused one. For example, with min 1, max 5 and used {1,2,4},
            // the result is "3".
            var values = args.CurrentTable.RowParams.Where(x => x.GetParamByParamId(args.ParamId).Value == args.CurrentParamBase.Value && x.GetParamByParamId(cgalsaRexsId).Value != args.CurrentRow.GetParamByParamId(cgalsaRexsId).Value).
                Select(x => Convert.ToInt32(x.GetParamByParamId(callIdId).Value)).ToList();
            for (int i = min; i <= max; i++)
            {
                if (!values.Contains(i))
                {
                    result = i;
                    break;
                }
            }

            if (result != -1)
            {
                return result.ToString();
            }
            // If every id in the range is used, null is returned and assigned to the call id.
            return null;
        }

        /// <summary>
        /// 重设参数的ui类型.
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <param name="parambase"></param>
        private void ResetUIType(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase)
        {
            // The id type and rule type are stored on the param before its UI type and floor are
            // set.
            parambase.DialIdType = dialIdType;
            parambase.DialRuleType = ruleType;
            if (ruleType == DialRuleType.ConvP3)
            {
                parambase.SetUiType(ParamUiType.IntAndLetter);
                // Under ConvP3 a smaller value is raised to 1048577 through SetRamValue. Under
                // SpecialRule the floor depends on the id type and is assigned through Value
                // instead.
                if (Convert.ToInt32(parambase.Value) < DefaultP3Value)
                {
                    parambase.SetRamValue(DefaultP3Value.ToString());
                }

            }
            else if (ruleType == DialRuleType.SpecialRule)
            {
                parambase.SetUiType(ParamUiType.IntAndLetter);
                string minValue = dialIdType == DialIdType.Group ? DefaultZJDialGroup : DefaultP3Value.ToString();
                if (Convert.ToInt32(parambase.Value) < Convert.ToInt32(minValue))
                {
                    parambase.Value = minValue;
                }
            }
            else
            {
                // Dealy and Null ids hold fixed values, so they are shown as strings; other ids
                // get an integer editor.
                if (dialIdType == DialIdType.Dealy || dialIdType == DialIdType.Null)
                {
                    parambase.SetUiType(ParamUiType.String);
                }
                else
                {
                    parambase.SetUiType(ParamUiType.Int);
                }
            }

            // Dealy and Null ids are disabled whatever the rule type, so their fixed value cannot
            // be edited.
            if (dialIdType == DialIdType.Dealy || dialIdType == DialIdType.Null)
            {
                parambase.Enable = false;
            }
            else
            {
                parambase.Enable = true;
            }
        }

        private bool ChangedIslegal(RowValueChangedArgs rowArgs, BlockData blockData, int callTypeParamId, int cgalsaRexsParamId)
        {
            // A duplicate is another row with the same call type and the same new value in the
            // edited param, but a different alias. Rows sharing the current alias are not counted
            // as duplicates.
            var invalidRows = blockData.Table.RowParams.Where(x => x.GetParamByParamId(callTypeParamId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeParamId).Value &&
                                                    x.GetParamByParamId(rowArgs.ParamId).Value == rowArgs.CurrentParamBase.Value && x.GetParamByParamId(cgalsaRexsParamId).Value != rowArgs.CurrentRow.GetParamByParamId(cgalsaRexsParamId).Value).ToList();
            if (invalidRows != null && invalidRows.Count() > 0)
            {
                // The cell is restored to ChangedValue, and a prompt built from the param's alias
                // and a localized message is raised.
                rowArgs.CurrentParamBase.SetRamValue(rowArgs.ChangedValue, false);
                String msg = rowArgs.CurrentParamBase.Alias + LanguagePackage.FindKey("DataDuplicateAndReenterValue");
                MessageEventArgs e = new MessageEventArgs(msg, MessageTypeEnum.Prompt);
                this.OnMessageHandler(e);
                return false;
            }
            return true;
        }

        private void SetOneTouchCallParamByCallId(List<RowItemParam> oneTouchCallRows, int callListId, int cgalsaRexsId, int callTypeId, RowValueChangedArgs rowArgs)
        {
            // The range maps each same-type contact's id to its alias, with "0" mapped to the
            // localized "None". A repeated id would make Dictionary.Add throw.
            var groupRows = rowArgs.CurrentTable.RowParams.Where(x => x.GetParamByParamId(callTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeId).Value);
            Dictionary<string, string> dicRange = new Dictionary<string, string>
            {
                { "0", LanguagePackage.FindKey("None")}
            };
            foreach (var item in groupRows)
            {
                dicRange.Add(item.GetParamByParamId(rowArgs.ParamId).Value, item.GetParamByParamId(cgalsaRexsId).Value);
            }
            ParamBase grouplistid;
            foreach (var item in oneTouchCallRows)
            {
                 grouplistid = item.GetParamByParamId(callListId);
                // The displayed alias is read before SetRange replaces the range. Value is then
                // set to the key whose text matches it, so a selection follows its alias to the
                // new id. For example, a one-touch row showing "G1" gets "7" after G1's id moves
                // from 5 to 7.
                string uiValue = grouplistid.UiValue;
                grouplistid.SetRange(dicRange, true);
                grouplistid.Value = dicRange.FirstOrDefault(x => x.Value == uiValue).Key;
                // When the old text is not in the new range, FirstOrDefault has given a null key,
                // so Value falls back to the edited cell's new value.
                if (!dicRange.ContainsValue(uiValue))
                {
                    grouplistid.Value = rowArgs.CurrentParamBase.Value;
                }
            }
        }

        private void SetOneTouchCallParamByCgalsaRexs(List<RowItemParam> oneTouchCallRows, int callListId, int callTypeId, int callId, RowValueChangedArgs rowArgs)
        {
            var groupRows = rowArgs.CurrentTable.RowParams.Where(x => x.GetParamByParamId(callTypeId).Value == rowArgs.CurrentRow.GetParamByParamId(callTypeId).Value);
            Dictionary<string, string> dicRange = new Dictionary<string, string>
            {
                { "0", LanguagePackage.FindKey("None")}
            };
            foreach (var item in groupRows)
            {
                // This maps id to the edited alias column, so the range already shows the new
                // alias. The indexer keeps the last row for a repeated id instead of throwing.
                dicRange[item.GetParamByParamId(callId).Value] = item.GetParamByParamId(rowArgs.ParamId).Value;
            }
            ParamBase grouplistid;
            foreach (var item in oneTouchCallRows)
            {
                grouplistid = item.GetParamByParamId(callListId);
                string uiValue = grouplistid.UiValue;
                grouplistid.SetRange(dicRange, true);
                // Only a row whose displayed alias has disappeared from the range (the renamed
                // one) is pointed at the key of the new alias; all other rows keep their Value.
                if (!dicRange.ContainsValue(uiValue))
                {
                    grouplistid.Value = dicRange.FirstOrDefault(x => x.Value == rowArgs.CurrentParamBase.Value).Key;
                }
            }
        }

        #endregion
    }
}
