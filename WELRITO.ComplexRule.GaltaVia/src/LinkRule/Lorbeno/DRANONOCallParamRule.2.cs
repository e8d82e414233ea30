/*
 * Keeps a set of linked call parameters consistent: a call-type trigger, a call number and a call
 * state, plus a broadcast SSI selector whose choice list is built from two tables.
 * AppliedPassivityParamRule is the single entry point. It looks at the event argument type and at
 * which parameter or table block changed, then calls UpdateDRANONOCallParamConfig for parameter
 * edits or UpdateDRANONOBroadcastSSIParam for table edits, and returns the parameters it touched.
 * UpdateDRANONOCallParamConfig rebuilds the broadcast SSI range before it sets that selector's
 * enabled state. Every parameter is found by its Index slot in the relation's initiative or
 * passivity collection.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

/// <summary>
/// TMO连结跟随关系：TMO呼叫号码跟随呼叫类型和呼叫状态。
/// Cover WAPI 0B26向导TMO连结跟随关系
/// </summary>
namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Relation slots used here: initiative 0 is the call type, 1 the call number, 2 the call
    /// state, 3 the broadcast SSI table block and name column, 4 the SSI column, 5 the SSI type
    /// column, 6 the call table block and its index column, 7 the SSI table's index column.
    /// Passivity 0 is the address type and 1 is the broadcast SSI.
    /// </summary>
    public class DRANONOCallParamRule : ComlpexRuleBase
    {
        /// <summary>
        /// No initializer or constructor sets this, so it keeps int's default of 0, and every
        /// comparison against it uses the string "0".
        /// </summary>
        private readonly int disableCall; //终端禁止呼叫
        /// <summary>
        /// ToString yields the decimal text "16777215", not hex, so SSI values must be stored in
        /// decimal to match.
        /// </summary>
        private readonly int allCallValue = 0xffffff;//全部组呼
        /// <summary>
        /// Also left at the default 0, so a row's SSI type matches the static case when its value
        /// is "0".
        /// </summary>
        private readonly int staticValue;//静态信息
        /// <summary>
        /// Key of the always-present "None" entry in the broadcast SSI range, and the fallback
        /// value when the current value is null or no longer listed.
        /// </summary>
        private readonly int broadcastSSINoneValue = -1;

        /// <summary>
        /// Identifies the product family this rule applies to.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            // Fixed link type number for this rule; it is a literal, not derived from any field.
            return 4021;
        }

        /// <summary>
        /// Returns null when an input is missing or on the initial load. For a recognised event it
        /// returns the parameters it changed, and an empty list when the event concerns none of
        /// this relation's parameters or blocks. Entries can be null if a lookup misses.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A template is required because the table lookups in UpdateDRANONOBroadcastSSIParam
            // resolve block data against it.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null
                || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            // With no event arguments the whole rule is applied once, and nothing is reported as
            // changed.
            if (args == null)//初始化加载或切换模板加载
            {
                UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                return null;
            }

            var result = new List<ParamBase>();
            // The type checks form one exclusive chain, so an argument of any other type falls
            // through and yields the empty list.
            if (args is ValueChangedArgs)
            {//单个参数变化
                var eventArgs = (args as ValueChangedArgs);
                // A call-type change can force both the number and the state, so both are reported
                // even though they are initiative parameters.
                if (eventArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId))
                {//“TMO呼叫类型”
                 //“TMO呼叫号码” “TMO呼叫状态”
                    UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    // Call number (slot 1) and call state (slot 2) are added in that order.
                    result.Add(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                    result.Add(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId));
                }
                else if (eventArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId))
                {//“TMO呼叫号码”
                 // “广播 SSI”
                    UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    // A call number change only alters which SSI rows are kept in the range, so
                    // only the broadcast SSI is reported.
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
                else if (eventArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId))
                {//“TMO呼叫状态”
                    // A state change moves the broadcast SSI's enabled flag. The address type is
                    // also reported although this method never sets it.
                    UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    //“TMO呼叫地址类型” “广播 SSI”
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId));
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            else if (args is RowChangedArgs)
            {//行参数修改配置事件
                var eventArgs = (args as RowChangedArgs);
                // A row edit is tracked only in the broadcast SSI table (slot 3 block); edits to
                // call table rows do not trigger a rebuild here.
                if (eventArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId))
                {//影响“广播 SSI”值
                    // Only the range is rebuilt; enabled flags stay as the last full update left
                    // them.
                    UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            else if (args is AddRowArgs)
            {//刷新行参数事件
                var eventArgs = (args as AddRowArgs);
                // Adding rows is watched only on the call table (slot 6 block), since the range is
                // built by walking call table rows.
                if (eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {//影响“广播 SSI”值
                    UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            else if (args is BatchAddRowArgs)
            {//批量刷新行参数事件
                var eventArgs = (args as BatchAddRowArgs);
                // Same check as the single-row add, applied to a batch of rows.
                if (eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {//影响“广播 SSI”值
                    UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            else if (args is DeleteRowArgs)
            {//删除行参数事件
                var eventArgs = (args as DeleteRowArgs);
                // Deleting from either table can remove a name or an SSI from the range, so both
                // blocks are checked.
                if (eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId)
                     || eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {//影响“广播 SSI”值
                    UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            else if (args is BatchDeleteRowArgs)
            {//删除行参数事件
                var eventArgs = (args as BatchDeleteRowArgs);
                // Same two-block check as the single delete, for a batch.
                if (eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId)
                     || eventArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {//影响“广播 SSI”值
                    UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    result.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            return result;
        }

        private void UpdateDRANONOCallParamConfig(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // The lookups assume slots 0, 1 and 2 exist in both the relation and the supplied
            // collection; the dereferences below do not check for null.
            var triggerParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var dranonoCallNumParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            var dranonoCallStateParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

            var broadcastSSIParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);


            // Call type "0" forces number and state to "0" and locks them. Each write is guarded,
            // so a parameter already in the target state is left as is.
            if (triggerParam.Value.Equals(disableCall.ToString()))
            {
                if (!dranonoCallNumParam.Value.Equals(disableCall.ToString()))
                {
                    dranonoCallNumParam.SetRamValue(disableCall.ToString(), false);
                }
                if (dranonoCallNumParam.Enable)
                {
                    dranonoCallNumParam.Enable = false;
                }
                if (!dranonoCallStateParam.Value.Equals(disableCall.ToString()))
                {
                    dranonoCallStateParam.SetRamValue(disableCall.ToString(), false);
                }
                if (dranonoCallStateParam.Enable)
                {
                    dranonoCallStateParam.Enable = false;
                }
            }
            else
            {
                // Any other call type only re-enables the two parameters; their values are kept.
                if (!dranonoCallNumParam.Enable)
                {
                    dranonoCallNumParam.Enable = true;
                }
                if (!dranonoCallStateParam.Enable)
                {
                    dranonoCallStateParam.Enable = true;
                }
            }
            // The range is rebuilt before the state test, so the options stay current even when
            // the selector ends up disabled.
            UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
            // This reads the state after the forcing above, so call type "0" also disables the
            // broadcast SSI.
            if (dranonoCallStateParam.Value.Equals(disableCall.ToString()))
            {
                if (broadcastSSIParam.Enable)
                {
                    broadcastSSIParam.Enable = false;
                }
            }
            else
            {
                if (!broadcastSSIParam.Enable)
                {
                    broadcastSSIParam.Enable = true;
                }
            }
        }

        /// <summary>
        /// Builds the broadcast SSI choice list by joining each call table row to the broadcast SSI
        /// row with the same index, then keeps the current value only if it is still a valid
        /// choice.
        /// </summary>
        private void UpdateDRANONOBroadcastSSIParam(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            var dranonoBroadcastSSITriggerParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // Both tables are resolved from the template through their blocks in slots 3 and 6.
            var broadcastSSIBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template, false);
            TableParam broadcastSSITable = broadcastSSIBlockData.Table;
            var dranonoCallBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 6 == e.Index).BlockId, template, false);
            TableParam dranonoCallTable = dranonoCallBlockData.Table;
            var broadcastSSIParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // The keys are SSI values as text and the values are display names. "-1" maps to the
            // localised "None" and is added first.
            var mappingDic = new Dictionary<string, string>();
            mappingDic.Add(broadcastSSINoneValue.ToString(), LanguagePackage.FindKey("None"));
            // Call rows without an index column, or with a non-integer index, are skipped.
            foreach (var item in dranonoCallTable.RowParams)
            {
                var indexParam = item.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                if (indexParam == null)
                {
                    continue;
                }
                int indexValue = 0;
                // The parse only validates the index; the match below compares the raw strings, so
                // "5" and "05" do not match.
                if (int.TryParse(indexParam.Value, out indexValue))
                {
                    // Takes the first SSI table row whose slot 7 index text equals this call row's
                    // index.
                    var broadcastSSIRow = broadcastSSITable.RowParams.FirstOrDefault(r =>
                    {
                        var index = r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId);
                        if (index != null && index.Value.Equals(indexParam.Value))
                        {
                            return true;
                        }
                        return false;
                    });
                    if (broadcastSSIRow != null)
                    {//广播SSI
                        var dranonoCallSSITypeParam = broadcastSSIRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId);
                        if (dranonoCallSSITypeParam != null)
                        {
                            // Only rows whose SSI type is static ("0") contribute an entry; other
                            // types add nothing.
                            if (dranonoCallSSITypeParam.Value.Equals(staticValue.ToString()))
                            {//SSI 呼叫 选择“静态信息”时
                                var dranonoCallSSIParam = broadcastSSIRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                                if (dranonoCallSSIParam != null)
                                {
                                    // Example: call number "0" and a row SSI of "16777215" means
                                    // that row is left out, so the selector cannot point at it.
                                    if (dranonoBroadcastSSITriggerParam.Value.Equals(disableCall.ToString()))
                                    {//主动参数 联动广播SSI；
                                     // A)被动参数广播SSI为0x 00FFFFFF时，当主动参数TMO呼叫类型为SSI呼叫、号码为0x00FFFFFF，终端为禁止呼叫，
                                     // 参数描述中“广播 SSI”需要跟随更新为“无”，参数值更新为-1
                                        if (dranonoCallSSIParam.Value.Equals(allCallValue.ToString()))
                                        {
                                            continue;
                                        }
                                    }

                                    // The display name comes from the row's slot 3 column through
                                    // UiValue, while the key is the SSI text.
                                    var broadcastSsiNameParam = broadcastSSIRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                                    if (broadcastSsiNameParam != null && dranonoCallSSIParam.Value != null
                                        && !mappingDic.ContainsKey(dranonoCallSSIParam.Value))
                                    {
                                        // Dictionary.Add throws ArgumentException on a repeated
                                        // key, so two call rows pointing at the same SSI, or an
                                        // SSI of "-1", keep only the first entry.
                                        mappingDic.Add(dranonoCallSSIParam.Value, broadcastSsiNameParam.UiValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Example: the value was "500" and the row holding 500 was deleted, so "500" is no
            // longer a key and the value becomes "-1", shown as None.
            var valueString = broadcastSSIParam.Value ?? broadcastSSINoneValue.ToString();
            if (!mappingDic.ContainsKey(valueString))
            {
                valueString = broadcastSSINoneValue.ToString();
            }
            // The range is replaced with the dictionary built above. The value written next was
            // checked against the same dictionary, so it always falls inside the new range.
            broadcastSSIParam.SetRange(mappingDic, true);
            broadcastSSIParam.SetRamValue(valueString.ToString(), false);
        }
    }
}
