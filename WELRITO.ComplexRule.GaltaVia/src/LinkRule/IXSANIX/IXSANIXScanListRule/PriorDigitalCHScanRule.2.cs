/*
 * Sets which DMO-related columns of a scan-list table can be edited. The choice rests on one RMOD
 * flag ("0" or "1") and on each row's DMO service state. The flag comes from the initiative
 * parameters, and the five column ids are read from the relation by index. With no arguments, or
 * when the flag itself changes, every row of the table is re-evaluated by the same rules; when a
 * cell changes, only that row is re-evaluated, with extra handling for the relay column. Only
 * Enable flags change, except that the relay value is reset to "0" in rows whose DMO service state
 * is not "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    /// <summary>
    /// 优先扫描TAB下数字信道中，关联"RMOD-数字信道"类型为“是”和“否”后所有参数的DMO服务状态是否允许值存在变化
    /// </summary>
    public class PriorDigitalCHScanRule : ComlpexRuleBase
    {
        /// <summary>
        /// The DMO service state value under which the relay column stays editable. Rows holding
        /// any other value get the reduced rule set.
        /// </summary>
        private readonly string _dmoState = "0";
        private readonly string _rmoState = "1";
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.E600;
        }

        public override int GetLinkType()
        {
            return (int)(LinkEnum.PriorDigitalCHScanRule);
        }

        /// <summary>
        /// Returns null when an input or the passive id list is missing or empty. Otherwise it
        /// returns the passive collection, with the changes made to row parameters in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
             ComplexLink relation, BaseSourceArgs args, TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // The RMOD flag is read once from the passed initiative parameters (index 1), so one
            // value applies to every row. Per the comments below, "0" means no and "1" means yes.
            ParamBase _paramBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            // Column ids: initiative index 0 is the row's DMO service state. Passive indexes 0 to
            // 3 are the relay state, data transfer allowed, receive state allowed and DMO transfer
            // allowed.
            int _dmoServerState = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            int _isDMOReceiveState = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            int _dmoTrasAllowState = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int _dataTrasAllowState = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            int _receStateAllowState = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            // A null argument starts a full sweep over every row of the table that holds passive
            // index 0.
            if (args == null)
            {
                var configBlockData = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault();
                var blockData = BlockDataFactory.Instance.FindBlockData(configBlockData.BlockId, template, false);
                foreach (RowItemParam columns in blockData.Table.RowParams)
                {
                    var dmoParam = columns.GetParamByParamId(_dmoServerState);
                    var isDmoReceive = columns.GetParamByParamId(_isDMOReceiveState);
                    var dmoTransValue = columns.GetParamByParamId(_dmoTrasAllowState);
                    var dataTransValue = columns.GetParamByParamId(_dataTrasAllowState);
                    var recServerStateValue = columns.GetParamByParamId(_receStateAllowState);

                    // Inside this branch the repeated state checks in the else-ifs are always
                    // true, so the case depends only on the relay value and the flag. Example:
                    // relay "1" with flag "1" skips the first two cases and enables the relay,
                    // data and receive columns.
                    if (dmoParam.Value == _dmoState)
                    {
                        //DMO中继为1且RMOD为"否"，禁止应用服务状态及数据传输允许状态修改
                        if (isDmoReceive.Value == "1" && _paramBase.Value == "0")
                        {
                            // DMO transfer is left as it was in this case, so it keeps whatever
                            // Enable value it already had.
                            dataTransValue.Enable = false;
                            recServerStateValue.Enable = false;
                        }
                        //DMO中继为0且RMOD为"否"，允许应用服务状态及数据传输允许状态修改，禁止dmo透传应用传输允许状态修改
                        else if (dmoParam.Value == _dmoState && isDmoReceive.Value == "0" && _paramBase.Value == "0")
                        {
                            dataTransValue.Enable = true;
                            recServerStateValue.Enable = true;
                            dmoTransValue.Enable = false;
                        }
                        //当RMOD为"是"，允许dmo中继服务状态，应用服务状态修改
                        else if (_paramBase.Value == "1" && dmoParam.Value == _dmoState)
                        {
                            isDmoReceive.Enable = true;
                            dataTransValue.Enable = true;
                            recServerStateValue.Enable = true;
                        }
                    }
                    //当RMOD为"是"且DMO服务状态不为0，允许应用服务状态及数据传输允许状态修改
                    else if (_paramBase.Value == "1" && dmoParam.Value != _dmoState )
                    {

                        // When the flag is "0", rows whose state is not "0" match no case and keep
                        // their earlier Enable values.
                        dataTransValue.Enable = true;
                        recServerStateValue.Enable = true;

                    }

                }
            }
            else if (args is ValueChangedArgs)
            {
                // Only a change to the flag parameter itself starts a sweep. Value changes to any
                // other parameter do nothing here.
                var arg = args as ValueChangedArgs;
                var paramId = arg.CurrentParamBase.Id;
                if (paramId == _paramBase.Id)
                {
                    var configBlockData = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault();
                    var blockData = BlockDataFactory.Instance.FindBlockData(configBlockData.BlockId, template, false);

                    // Uses the same per-row rules as the null-argument sweep above, so a change to
                    // one set of rules must be copied into the other.
                    foreach (RowItemParam columns in blockData.Table.RowParams)
                    {
                        var dmoParam = columns.GetParamByParamId(_dmoServerState);
                        var isDmoReceive = columns.GetParamByParamId(_isDMOReceiveState);
                        var dmoTransValue = columns.GetParamByParamId(_dmoTrasAllowState);
                        var dataTransValue = columns.GetParamByParamId(_dataTrasAllowState);
                        var recServerStateValue = columns.GetParamByParamId(_receStateAllowState);
                        
                        if (dmoParam.Value == _dmoState)
                        {
                            //DMO中继为1且RMOD为"否"，禁止应用服务状态及数据传输允许状态修改
                            if (isDmoReceive.Value == "1" && _paramBase.Value == "0")
                            {
                                dataTransValue.Enable = false;
                                recServerStateValue.Enable = false;
                            }
                            //DMO中继为0且RMOD为"否"，允许应用服务状态及数据传输允许状态修改，禁止DMO数据状态修改
                            else if (dmoParam.Value == _dmoState && isDmoReceive.Value == "0" && _paramBase.Value == "0")
                            {
                                dataTransValue.Enable = true;
                                recServerStateValue.Enable = true;
                                dmoTransValue.Enable = false;
                            }
                            //当RMOD为"是"时，允许dmo中继服务状态、应用服务状态及数据传输允许状态修改
                            else if (_paramBase.Value == "1" && dmoParam.Value == _dmoState)
                            {
                                isDmoReceive.Enable = true;
                                dataTransValue.Enable = true;
                                recServerStateValue.Enable = true;

                            }
                        }
                        //当RMOD为"是"且DMO服务状态不为0时，允许应用服务状态及数据传输允许状态修改
                        else if (_paramBase.Value == "1" && dmoParam.Value != _dmoState)
                        {
                            dataTransValue.Enable = true;
                            recServerStateValue.Enable = true;

                        }
                    }

                }
            }
            else if (args is RowValueChangedArgs)
            {
                // Only the edited row is evaluated here. Unlike the two sweeps, this path can
                // change a value as well as Enable flags.
                var arg = args as RowValueChangedArgs;
                var paramId = arg.ParamId;
                var currRow = arg.CurrentRow;

                ParamBase _isDMOReceiveStateParam = currRow.GetParamByParamId(_isDMOReceiveState);
                ParamBase _dataTrasAllowStateParam = currRow.GetParamByParamId(_dataTrasAllowState);
                ParamBase _receStateAllowStateParam = currRow.GetParamByParamId(_receStateAllowState);
                ParamBase _dmoTransAllowStateParam = currRow.GetParamByParamId(_dmoTrasAllowState);
                var dmoState = currRow.GetParamByParamId(_dmoServerState);

                //DMO服务状态不可用，DMO服务的数据状态参数不可用
                if (dmoState.Value != _dmoState)
                {
                    // Example: state "2" unlocks the data and receive columns, whatever the flag.
                    // It also locks the relay column and resets it to "0", and locks DMO transfer.
                    _dataTrasAllowStateParam.Enable = true;
                    _receStateAllowStateParam.Enable = true;
                    _isDMOReceiveStateParam.Enable = false;
                    _isDMOReceiveStateParam.Value = "0";
                    _dmoTransAllowStateParam.Enable = false;
                    return passivityParamBases;
                }
                // With state "0" the relay column is always editable. The cases below depend on
                // the flag and on whether the relay column was the one edited.
                _isDMOReceiveStateParam.Enable = true;
                //当RMOD为"否"且Dmo中继服务状态改为1时，禁止应用服务状态及数据传输允许状态修改
                if (_paramBase.Value == "0" && paramId == _isDMOReceiveState && _isDMOReceiveStateParam.Value == "1")
                {
                    // Relay switched to "1" while the flag is "0": the data and receive columns
                    // lock and DMO transfer opens, the reverse of the next case.
                    _dataTrasAllowStateParam.Enable = false;
                    _receStateAllowStateParam.Enable = false;
                    _dmoTransAllowStateParam.Enable = true;
                    
                }
                //当RMOD为"否"且Dmo中继服务状态改为0时，允许应用服务状态及数据传输允许状态修改
                else if(_paramBase.Value == "0" && paramId == _isDMOReceiveState && _isDMOReceiveStateParam.Value == "0")
                {
                    _dataTrasAllowStateParam.Enable = true;
                    _receStateAllowStateParam.Enable = true;
                    _dmoTransAllowStateParam.Enable = false;
                }
                //当RMOD为"是"时允许数据传输允许状态和业务状态修改
                else if(_paramBase.Value == "1")
                {
                    // With the flag at "1", the DMO transfer column keeps its current Enable
                    // state.
                    _isDMOReceiveStateParam.Enable = true;
                    _dataTrasAllowStateParam.Enable = true;
                    _receStateAllowStateParam.Enable = true;
                }
            }
            // Editing a column other than relay while the flag is "0" matches no case, so only the
            // relay Enable set above changes.
            return passivityParamBases;
        }
    }

}
