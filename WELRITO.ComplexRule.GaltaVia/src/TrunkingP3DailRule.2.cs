/*
 * Keeps trunking dial parameters and dial tables consistent with one controlling dial-mode
 * parameter, whose value classifies as P3 tones, flat or auto mode. CalculateRulePattern looks at
 * the old and new mode of a changed value and stores the kind of switch in the shared RulePattern
 * field, so it must run before the two Applied…Rule methods that read it. Those methods find the
 * controlling parameter, then dispatch on RulePattern to pattern methods for single parameters or
 * for table blocks. Passive parameters and blocks are found by the numeric Index of their entries
 * in the ComplexLink relation, and most table edits go through AppliedPassivityParam, which sets
 * mode defaults and clamps values. A RulePattern of 100 or more, set by CalculateTableRulePattern,
 * makes both apply methods return null without touching anything.
 */
using CommonBase.BaseDefine;
using DBService.Common.EnumsDefine;
using DBService.TrunkingService;
using DotNet.Log4Net.LogBuilder;
using DotNet.Utility;
using DotNet.Utility.ExtendHelper;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link rule for trunking products. Its only state is the field values below and RulePattern,
    /// which carries the switch kind from the Calculate… methods to the Applied… methods.
    /// </summary>
    public class TrunkingP3DailRule : ComlpexRuleBase 
    {
        /// <summary>
        /// Value written to call-ID parameters in P3 tones mode, and also the lower bound that
        /// AppliedPassivityParam clamps P3 values up to.
        /// </summary>
        private string DefaultP3Dial = "1048577";
        /// <summary>
        /// Value written to call-ID parameters in flat mode, and the lower bound used for flat-mode
        /// clamping in AppliedPassivityParam.
        /// </summary>
        private string DefaultFlatDial = "0000001";
        /// <summary>
        /// In auto mode this is both the value given to parameters whose ID type is none, device,
        /// NMSIGroupCall or P3TonesToBook, and the lower bound for those parameters.
        /// </summary>
        private string DefaultZJDialPrivate = "1048577"; //对应总机->光纤通话机设置-> 内线 默认值
        /// <summary>
        /// In auto mode this is the value given to group-ID parameters. It is also the replacement
        /// when a group value is below CallIdMin, even though it is not that minimum itself.
        /// </summary>
        private string DefaultZJDialGroup = "1060578";//对应总机->光纤通话机设置->组呼 默认值
        private string P3DefaultPSTNValue = "10 00 10 FF FF FF FF FF FF FF FF FF";
        private string P3DefaultPABXValue = "20 00 10 FF FF FF FF FF FF FF FF FF";
        private string FlatDefaultPSTNValue = "09 10 FF FF FF FF FF FF FF FF FF FF";
        private string FlatDefaultPABXValue = "08 10 FF FF FF FF FF FF FF FF FF FF";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }
        
        public override int GetLinkType()
        {
            return 3003;
        }

        /// <summary>
        /// 计算参数制约规则类型
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRulePattern(ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            // Reset first, so an early return below leaves pattern 0, which the apply methods
            // treat as "no mode switch, just reapply the current mode".
            this.RulePattern = 0;

            if (relation == null || e == null)
            {
                return;
            }
            
            // The event is handled only when the changed parameter is listed among the relation's
            // initiative parameters. Any other parameter leaves pattern 0.
            var initiativeParamConfig = relation.InitiativeParamCollection.Where(x => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault();
            if (initiativeParamConfig == null)
            {
                return;
            }

            ParamBase paramBase = e.CurrentParamBase;
            // The stored value is the mode before the edit and ChangedValue is the mode after it.
            // Pattern 2 means flat to P3 or auto. Pattern 1 means P3 to flat or auto, or auto to
            // flat or P3. Any other pair, including no change of mode, keeps 0. Example: before
            // flat, after auto gives 2.
            DialRuleType ruleTypeBefor = paramBase.Value.AnalyzingDialRuleType();
            DialRuleType ruleTypeCurrent = e.ChangedValue.AnalyzingDialRuleType();

            //用户修改只能是总机光纤通话机与P3、平坦以及自动之间的切换
            if (ruleTypeBefor == DialRuleType.FlatMode)
            {
                if (ruleTypeCurrent == DialRuleType.P3TonesMode || ruleTypeCurrent == DialRuleType.AutoMode)
                {
                    this.RulePattern = 2;
                }
                    
            }
            if (ruleTypeBefor == DialRuleType.P3TonesMode)
            {
                if (ruleTypeCurrent == DialRuleType.FlatMode || ruleTypeCurrent == DialRuleType.AutoMode)
                {
                    this.RulePattern = 1;
                }                   
            }

            if (ruleTypeBefor == DialRuleType.AutoMode)
            {
                if (ruleTypeCurrent == DialRuleType.FlatMode || ruleTypeCurrent == DialRuleType.P3TonesMode)
                {
                    this.RulePattern = 1;
                }                   
            }            
        }

        /// <summary>
        /// 计算参数制约规则类型
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateTableRulePattern(ComplexLink relation,CommonBase.BaseDefine.BaseSourceArgs args)
        {
            // Any call where either argument is non-null ends with pattern 100. Both apply methods
            // then return null at their first guard, so table-source events make no parameter or
            // block changes through this rule.
            this.RulePattern = 0;

            if (relation != null || args != null)
            {
                this.RulePattern = 100;
            }
        }

        /// <summary>
        /// 被动脉冲块参数关联关系
        /// </summary>
        /// <param name="InitiativeParamIds"></param>
        /// <param name="PassivityBlockCollection"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, with nothing changed, on null or empty inputs, or when
            // CalculateTableRulePattern set 100 or more.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any() ||  this.RulePattern >= 100)
            {
                return null;
            }

            // The controlling parameter is always the initiative entry with Index 0, matched by
            // ParamId. This differs from CalculateRulePattern, which matched the changed
            // parameter's Id.
            var initiativeParamConfig = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParamConfig == null)
            {
                return null;
            }

            var initiativeParamBase = initiativeParamBases.Where(x => x.Id == initiativeParamConfig.ParamId).FirstOrDefault();
            if (initiativeParamBase == null)
            {
                return null;
            }

            // Only relation Mode 0 dispatches. For any other mode the same collection is still
            // returned, with nothing changed.
            if (relation.Mode == 0)
            {
                if (this.RulePattern == 0)
                {
                    AppliedPassivityBlockDataRulePattern0(initiativeParamBase, passivityBlockDatas, relation, template);
                }
                else if (this.RulePattern == 1)
                {
                    AppliedPassivityBlockDataRulePattern1(initiativeParamBase, passivityBlockDatas, relation, template);
                }
                else if (this.RulePattern == 2)
                {
                    AppliedPassivityBlockDataRulePattern2(initiativeParamBase, passivityBlockDatas, relation, template);
                }
            }

            // The block data objects are changed in place, so the returned collection is the one
            // that was passed in.
            return passivityBlockDatas;
        }

        /// <summary>
        /// 被动参数关联关系
        /// </summary>
        /// <param name="InitiativeParamList"></param>
        /// <param name="PassivityParamCollection"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guard as the block rule: null or empty inputs, or a pattern of 100 or more,
            // return null before anything is changed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || this.RulePattern >= 100)
            {
                return null;
            }

            var initiativeParamConfig = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParamConfig == null)
            {
                return null;
            }

            var initiativeParamBase = initiativeParamBases.Where(x => x.Id == initiativeParamConfig.ParamId).FirstOrDefault();
            if (initiativeParamBase == null)
            {
                return null;
            }

            // Dispatch runs only for Mode 0, but the group-list synchronisation below runs for
            // every mode once the guards pass.
            if (relation.Mode == 0)
            {
                if (this.RulePattern == 0)
                {
                    AppliedPassivityParamRulePattern0(initiativeParamBase, passivityParamBases, relation);
                }
                else if (this.RulePattern == 1)
                {
                    AppliedPassivityParamRulePattern1(initiativeParamBase, passivityParamBases, relation);
                }
                else if (this.RulePattern == 2)
                {
                    AppliedPassivityParamRulePattern2(initiativeParamBase, passivityParamBases, relation);
                }
            }

            // Block entry 1002 supplies the group-call list whose first row is the source value.
            // Entries 1007 and 1008 are the two 2D scan tables that get synced to it, each in its
            // own call with the current mode.
            var passivityBlockConfig_1 = relation.PassivityBlockCollection.Where(x => x.Index == 1002).FirstOrDefault();
            var passivityBlockConfig_7 = relation.PassivityBlockCollection.Where(x => x.Index == 1007).FirstOrDefault();

            ResetGroupListConfig(template, passivityBlockConfig_1, passivityBlockConfig_7, initiativeParamBase.Value.AnalyzingDialRuleType());

            var passivityBlockConfig_8 = relation.PassivityBlockCollection.Where(x => x.Index == 1008).FirstOrDefault();
            ResetGroupListConfig(template, passivityBlockConfig_1, passivityBlockConfig_8, initiativeParamBase.Value.AnalyzingDialRuleType());

            return passivityParamBases;
        }

        /// <summary>
        /// Turns the scan-group parameter into a group-ID combo box for the given mode in every row
        /// of every sub-table and in the 2D data template. It then copies the first row of the 1D
        /// group-call list into the template, so rows added later start with that value. It stops
        /// early, skipping the copy, when the template or scan config is missing, when the block is
        /// not 2D or has no sub-tables, or when the group list is not 1D or is empty.
        /// </summary>
        private void ResetGroupListConfig(TemplateBase template,PassivityBlock groupCallListConfig, PassivityBlock scanGroupListConfig,DialRuleType ruleType)
        {
            if(template == null || scanGroupListConfig == null)
            {
                return;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(scanGroupListConfig.BlockId, template, false);
            if(blockData == null || blockData.BlockType != BlockType.Block_2D)
            {
                return ;
            }

            if(blockData.Table2D == null || !blockData.Table2D.TableParams.Any())
            {
                return;
            }

            List<RowItemParam> list = new List<RowItemParam>();
            list.AddRange(blockData.Table2D.TableParams.SelectMany(x => x.RowParams));
            // The data template is added as well, so that rows created later by the table get the
            // same UI and dial settings as the existing rows.
            list.Add(blockData.Table2D.DataTemplate);

            list.ForEach(row =>
            {
                var dataParam = row.GetParamByParamId(scanGroupListConfig.ParamId);

                if (dataParam != null)
                {
                    dataParam.SetUiType(ParamUiType.ComboBox);
                    dataParam.DialIdType = DialIdType.BWTGroupId;
                    dataParam.DialRuleType = ruleType;
                }
            });

            var groupCallListData = BlockDataFactory.Instance.FindBlockData(groupCallListConfig.BlockId, template, false);
            if (groupCallListData == null || groupCallListData.BlockType != BlockType.Block_1D)
            {
                return;
            }

            if(!groupCallListData.Table.RowParams.Any())
            {
                return;
            }

            var groupParamBase = groupCallListData.Table.RowParams[0].GetParamByParamId(groupCallListConfig.ParamId);
            if (groupParamBase == null)
            {
                return;
            }

            // Only the template is given the group value. Existing scan rows keep their own values
            // and only had their types changed above.
            var paramBase_2D = blockData.Table2D.DataTemplate.GetParamByParamId(scanGroupListConfig.ParamId);
            if (paramBase_2D != null)
            {
                paramBase_2D.Value = groupParamBase.Value;
            }
        }

        /// <summary>
        /// 关联关系0
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="PassivityParamCollection"></param>
        private void AppliedPassivityParamRulePattern0(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Any exception in the steps below is logged and the remaining steps are skipped.
            // Parameters changed before the failure stay changed.
            try
            {
                DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

                // Pattern 0 reapplies the current mode without resetting values. Entries 0, 1 and
                // 2 are group-ID call numbers and entry 11 has no ID type. All four get the mode,
                // but they become combo boxes only when the mode is P3, flat or auto.
                var callNumberParamConfig = relation.PassivityParamCollection.Where(x => x.Index == 0 || x.Index == 1 || x.Index == 2 || x.Index == 11);

                if (callNumberParamConfig != null && callNumberParamConfig.Count() > 0)
                {
                    foreach (var data in callNumberParamConfig)
                    {
                        var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                        if (passivityParamBase != null)
                        {
                            var dialIdType = DialIdType.BWTGroupId;
                            if (data.Index == 11)
                            {
                                dialIdType = DialIdType.BWTNoneId;
                            }
                            passivityParamBase.DialIdType = dialIdType;
                            passivityParamBase.DialRuleType = ruleType;
                            if ((ruleType == DialRuleType.P3TonesMode) || (ruleType == DialRuleType.FlatMode) || (ruleType == DialRuleType.AutoMode))
                            {
                                passivityParamBase.SetUiType(ParamUiType.ComboBox);
                            }
                        }
                    }
                }

                // Entry 3 always becomes a combo box with no ID type, whatever the mode.
                var shortStash = relation.PassivityParamCollection.Where(x => x.Index == 3);

                if (shortStash != null || shortStash.Count() > 0)
                {
                    foreach (var data in shortStash)
                    {
                        var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                        if (passivityParamBase != null)
                        {
                            passivityParamBase.DialIdType = DialIdType.BWTNoneId;
                            passivityParamBase.DialRuleType = ruleType;
                            passivityParamBase.SetUiType(ParamUiType.ComboBox);
                        }
                    }
                }

                // Holds the entry-7 parameter once found. It is the source for the entry-5 value
                // computed at the end of this method.
                ParamBase dailExpandCommParam = null;

                var dailExpandParams = relation.PassivityParamCollection.Where(x => x.Index == 7 || x.Index == 8);

                if (dailExpandParams != null || dailExpandParams.Count() > 0)
                {
                    foreach (var data in dailExpandParams)
                    {
                        var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                        if (passivityParamBase != null)
                        {
                            // Entries 7 and 8 are editable in P3 and auto mode and locked in flat
                            // mode. Any other mode leaves their Enable state as it was.
                            if (data.Index == 7)
                            {
                                dailExpandCommParam = passivityParamBase;
                            }

                            //拨号设置为P3与自动时，编辑有效
                            if (ruleType == DialRuleType.P3TonesMode || ruleType == DialRuleType.AutoMode)
                            {
                                passivityParamBase.Enable = true;
                            }
                            else if(ruleType == DialRuleType.FlatMode)
                            {
                                passivityParamBase.Enable = false;
                            }
                        }
                    }
                }

                {
                    // Requires an index-9 entry in the relation's passive list. If it is missing,
                    // the dereference throws and the catch below logs it. Entry 9 follows the
                    // opposite rule to entries 7 and 8: locked in P3 and auto, editable in flat.
                    var dailExpand2_1 = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 9).FirstOrDefault().ParamId).FirstOrDefault();
                    if (dailExpand2_1 != null)
                    {
                        if (ruleType == DialRuleType.P3TonesMode || ruleType == DialRuleType.AutoMode)
                        {
                            dailExpand2_1.Enable = false;
                        }
                        else if (ruleType == DialRuleType.FlatMode)
                        {
                            dailExpand2_1.Enable = true;
                        }
                    }
                }

                {
                    // Entry 10 is locked in P3 and auto. In flat mode it depends on entry 12: a
                    // value of "0" locks it, any other value unlocks it. If entry 12 is missing,
                    // the `?.` yields null, nothing matches, and entry 10 keeps its state.
                    var dailExpand2_2 = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 10).FirstOrDefault().ParamId).FirstOrDefault();
                    if (dailExpand2_2 != null)
                    {
                        if (ruleType == DialRuleType.P3TonesMode || ruleType == DialRuleType.AutoMode)
                        {
                            dailExpand2_2.Enable = false;
                        }
                        else if (ruleType == DialRuleType.FlatMode)
                        {
                            var paramBase3 = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 12).FirstOrDefault()?.ParamId).FirstOrDefault();
                            if (paramBase3 != null)
                            {
                                if (paramBase3.Value == "0")
                                {
                                    dailExpand2_2.Enable = false;
                                }
                                else
                                {
                                    dailExpand2_2.Enable = true;
                                }
                            }
                        }
                    }
                }

                //拨号设置模式下，总机光纤，P3，平坦模式转换P3参数也会跟随变化
                //拨号设置拨号模式
                var paramExpandDial = relation.PassivityParamCollection.Where(x => x.Index == 5);

                // Entry 5 is derived only when an entry-7 parameter was found. In P3 or auto mode
                // it becomes entry 7's UI value minus 296, for example 300 gives "4". In flat mode
                // it is the same number re-formatted. A non-numeric UI value makes Convert.ToInt32
                // throw, which the catch logs.
                if (dailExpandCommParam != null)
                {
                    if (paramExpandDial != null || paramExpandDial.Count() > 0)
                    {
                        foreach (var data in paramExpandDial)
                        {
                            var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                            if (passivityParamBase != null)
                            {
                                if (ruleType == DialRuleType.P3TonesMode || ruleType == DialRuleType.AutoMode)
                                {
                                    passivityParamBase.SetUIValue((Convert.ToInt32(dailExpandCommParam.UiValue) - 296).ToString(), false);
                                }
                                else if (ruleType == DialRuleType.FlatMode)
                                {
                                    passivityParamBase.SetUIValue(Convert.ToInt32(dailExpandCommParam.UiValue).ToString(), false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is passed as a format argument to a string that has no
                // placeholder.
                Logger.ErrorFormat("TrunkingP3DiaRule->AppliedPassivityParamRulePattern0", ex);
            }
        }

        /// <summary>
        /// 关联关系2
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="PassivityParamCollection"></param>
        private void AppliedPassivityParamRulePattern2(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Pattern 2 follows a switch from flat to P3 or auto. Call-number entries 100 and 101
            // get no ID type and a fresh default for the new mode. ParseRange runs after the value
            // is set and before the combo UI type is applied.
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            //申请规则2
            var callNumberParamConfig = relation.PassivityParamCollection.Where(x => x.Index == 100 || x.Index == 101);

            if (callNumberParamConfig != null && callNumberParamConfig.Count() > 0)
            {
                foreach (var data in callNumberParamConfig)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        var dialIdType = DialIdType.BWTNoneId;

                        passivityParamBase.DialIdType = dialIdType;
                        passivityParamBase.DialRuleType = ruleType;
                        if (passivityParamBase.DialRuleType == DialRuleType.P3TonesMode)
                        {
                            passivityParamBase.Value = DefaultP3Dial;
                        }
                        else if (passivityParamBase.DialRuleType == DialRuleType.FlatMode)
                        {
                            passivityParamBase.Value = DefaultFlatDial;
                        }
                        else if (passivityParamBase.DialRuleType == DialRuleType.AutoMode)
                        {
                            passivityParamBase.Value = DefaultZJDialPrivate;
                        }
                        passivityParamBase.ParseRange();
                        passivityParamBase.SetUiType(ParamUiType.ComboBox);
                    }
                }
            }

            // Entries 104 and 105 are locked in this direction. Pattern 1 unlocks them.
            var shortStash = relation.PassivityParamCollection.Where(x => x.Index == 104 || x.Index == 105);

            if (shortStash != null || shortStash.Count() > 0)
            {
                foreach (var data in shortStash)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        passivityParamBase.Enable = false;
                    }
                }
            }

            // Entry 102 is forced to "0" and locked. Entry 103 is then set back to its
            // DefaultValue and left editable.
            var passivityParam_s = relation.PassivityParamCollection.Where(x => x.Index == 102).FirstOrDefault();
            if (passivityParam_s != null)
            {
                var passivityParam = passivityParamBases.Where(x => x.Id == passivityParam_s.ParamId).FirstOrDefault();
                if (passivityParam != null)
                {
                    passivityParam.Value = "0";
                    passivityParam.Enable = false;
                }
            }

            var paramExpandDial = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (paramExpandDial != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == paramExpandDial.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = paramBase.DefaultValue;
                    paramBase.Enable = true;
                }
            }

            {
                // Requires an index-9 entry, or the dereference throws out of this method, since
                // there is no catch here. Entry 9 becomes editable.
                var dailExpand2_9 = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 9).FirstOrDefault().ParamId).FirstOrDefault();
                if (dailExpand2_9 != null)
                {
                    dailExpand2_9.Enable = true;
                }
            }

            {
                // Also requires an index-10 entry. Entry 10 becomes editable only when entry 12 is
                // present and not "0". When entry 12 is absent its Enable state is left unchanged.
                var dailExpand2_10 = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 10).FirstOrDefault().ParamId).FirstOrDefault();
                if (dailExpand2_10 != null)
                {
                    {
                        var valueParam = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 12).FirstOrDefault()?.ParamId).FirstOrDefault();
                        if (valueParam != null)
                        {
                            if (valueParam.Value == "0")
                            {
                                dailExpand2_10.Enable = false;
                            }
                            else
                            {
                                dailExpand2_10.Enable = true;
                            }
                        }
                    }
                }
            }

            // Entries 108 and 109 go back to their default values on every switch handled here.
            var paramScanParam = relation.PassivityParamCollection.Where(x => x.Index == 108 || x.Index == 109);

            if (paramScanParam != null || paramScanParam.Count() > 0)
            {
                foreach (var data in paramScanParam)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        passivityParamBase.Value = passivityParamBase.DefaultValue;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// 关联关系1
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="PassivityParamCollection"></param>
        private void AppliedPassivityParamRulePattern1(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Pattern 1 covers a switch from P3 to flat or auto, and from auto to flat or P3.
            // Entries 100 and 101 get the same defaults, range parsing and combo setup as in
            // pattern 2.
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

            var callNumberParamConfig = relation.PassivityParamCollection.Where(x => x.Index == 100 || x.Index == 101);

            if (callNumberParamConfig != null && callNumberParamConfig.Count() > 0)
            {
                foreach (var data in callNumberParamConfig)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        var dialIdType = DialIdType.BWTNoneId;

                        passivityParamBase.DialIdType = dialIdType;
                        passivityParamBase.DialRuleType = ruleType;
                        if (passivityParamBase.DialRuleType == DialRuleType.P3TonesMode)
                        {
                            passivityParamBase.Value = DefaultP3Dial;
                        }
                        else if (passivityParamBase.DialRuleType == DialRuleType.FlatMode)
                        {
                            passivityParamBase.Value = DefaultFlatDial;
                        }
                        else if (passivityParamBase.DialRuleType == DialRuleType.AutoMode)
                        {
                            passivityParamBase.Value = DefaultZJDialPrivate;
                        }
                        passivityParamBase.ParseRange();
                        passivityParamBase.SetUiType(ParamUiType.ComboBox);
                    }
                }
            }

            // Entry 103 is set to "0" here, but the later entry-103 step overwrites it with
            // DefaultValue, so after this method it holds its default and is enabled.
            var passivityParam_s = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (passivityParam_s != null)
            {
                var passivityParam = passivityParamBases.Where(x => x.Id == passivityParam_s.ParamId).FirstOrDefault();
                if (passivityParam != null)
                {
                    passivityParam.Value = "0";
                    passivityParam.Enable = true;
                }
            }

            // In pattern 1, entry 102 gets "0" and is locked, the same as in pattern 2.
            var paramExpandDial = relation.PassivityParamCollection.Where(x => x.Index == 102).FirstOrDefault();
            if (paramExpandDial != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == paramExpandDial.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = "0";
                    paramBase.Enable = false;
                }
            }

            //短掐拨号
            var shortStash = relation.PassivityParamCollection.Where(x => x.Index == 104 || x.Index == 105);

            // In pattern 1, the short-press entries 104 and 105 become editable.
            if (shortStash != null || shortStash.Count() > 0)
            {
                foreach (var data in shortStash)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        passivityParamBase.Enable = true;
                    }
                }
            }

            var paramExpandDefault = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (paramExpandDefault != null)
            {
                var defaultParam = passivityParamBases.Where(x => x.Id == paramExpandDefault.ParamId).FirstOrDefault();
                if (defaultParam != null)
                {
                    defaultParam.Value = defaultParam.DefaultValue;
                    defaultParam.Enable = true;
                }
            }

            {
                // Requires index-9 and index-10 entries, or the dereference throws. Both entries
                // are locked here whatever the new mode, and entry 10 is also cleared to "0".
                var dailExpandComm = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 9).FirstOrDefault().ParamId).FirstOrDefault();
                if (dailExpandComm != null)
                {
                    //因默认 拨号模式是私线设置，所以这里编辑无效
                    dailExpandComm.Enable = false;
                }
            }

            {
                var dailExpandShort = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.Where(x => x.Index == 10).FirstOrDefault().ParamId).FirstOrDefault();
                if (dailExpandShort != null)
                {
                    //因默认 拨号模式是私线设置，所以这里编辑无效
                    dailExpandShort.Enable = false;
                    dailExpandShort.Value = "0";
                }
            }

            // Entries 108 and 109 go back to their defaults, the same as in pattern 2.
            var paramScanParam = relation.PassivityParamCollection.Where(x => x.Index == 108 || x.Index == 109);

            if (paramScanParam != null || paramScanParam.Count() > 0)
            {
                foreach (var data in paramScanParam)
                {
                    var passivityParamBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();

                    if (passivityParamBase != null)
                    {
                        passivityParamBase.Value = passivityParamBase.DefaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// 处理被动表格参数的关联关系-》光纤通话机设置
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedPassivityBlockDataRulePattern0(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            // Pattern 0 for tables. Block 1001 has no ID type and block 1002 uses group IDs. For
            // each, the data template parameters get a reset to mode defaults. Existing rows keep
            // their values and only get the mode, ID type and combo UI type.
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            var contactBlocks = relation.PassivityBlockCollection.Where(x => x.Index == 1001 || x.Index == 1002).ToList();

            //处理本地号码和注册号码
            var tempDatas = passivityBlockDatas.Where(x => contactBlocks.Select(b => b.BlockId).Contains(x.ID)).ToList();

            // When neither contact block is present, the group-table and sub-group steps below are
            // skipped as well.
            if (!tempDatas.Any())
            {
                return;
            }

            tempDatas.ForEach(x =>
            {
                if (x != null && x.Table != null)
                {
                    var dialIdType = DialIdType.BWTGroupId;
                    var contactConfig = contactBlocks.Where(a => a.Index == 1001).FirstOrDefault();
                    if (contactConfig != null && x.ID == contactConfig.BlockId)
                    {
                        dialIdType = DialIdType.BWTNoneId;
                    }

                    // The parameters changed are those whose Ids appear in any relation entry for
                    // this block ID, not only in the 1001 or 1002 entry itself.
                    var ids = relation.PassivityBlockCollection.Where(a => a.BlockId == x.ID).Select(a => a.ParamId);
                    var dataParams = x.Table.DataTemplate.GetParamList().Where(b => ids.Contains(b.Id));

                    AppliedPassivityParam(ruleType, dialIdType, dataParams.ToList(), true);

                    x.Table.RowParams.ToList().ForEach(row =>
                    {
                        var rowParams = row.GetParamList().Where(b => ids.Contains(b.Id));
                        rowParams.ToList().ForEach(param =>
                        {
                            param.DialRuleType = ruleType;
                            param.DialIdType = dialIdType;
                            param.SetUiType(ParamUiType.ComboBox);
                        });
                    });
                }
            });


            //地址表的扫描组（带地址表）筛选
            var groupBlocks = relation.PassivityBlockCollection.Where(x => x.Index == 1003 || x.Index == 1004).ToList();
            var groupBlockData = passivityBlockDatas.Where(x => groupBlocks.Select(b => b.BlockId).Contains(x.ID)).ToList();

            // When neither block 1003 nor 1004 is present, the sub-group step that follows is
            // skipped too.
            if (!groupBlockData.Any())
            {
                return;
            }

            groupBlockData.ForEach(data =>
            {
                var dialIdType = DialIdType.BWTGroupId;
                if (data != null && data.Table != null)
                {
                    var ids = relation.PassivityBlockCollection.Where(a => a.BlockId == data.Table.BlockID).Select(a => a.ParamId);
                    var templateParams = data.Table.DataTemplate.GetParamList().Where(b => ids.Contains(b.Id));

                    // All three branches make the same call. The template parameters always get
                    // group IDs and values reset for the current mode.
                    if (ruleType == DialRuleType.P3TonesMode)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                    }
                    else if (ruleType == DialRuleType.AutoMode)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                    }
                    else
                    {
                        AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                    }

                    data.Table.RowParams.ToList().ForEach(row =>
                    {
                        var dataParams = row.GetParamList().Where(b => ids.Contains(b.Id));
                        dataParams.ToList().ForEach(x =>
                        {
                            x.SetUiType(ParamUiType.ComboBox);
                            x.DialIdType = DialIdType.BWTGroupId;
                            x.DialRuleType = ruleType;
                        });
                    });

                    // Once a table is updated, a virtual-update link is raised for it, so any
                    // other rules bound to that table run against the new settings.
                    ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(data.Table));
                }
            });

            //处理扫描组（不带地址表）的子选项设置
            var subGroupBlock = relation.PassivityBlockCollection.Where(x => x.Index == 1005).FirstOrDefault();

            // Block 1005 is a 2D scan-group table. Its outer template and each sub-table template
            // are reset to group-ID mode defaults. Each row is then set up from its own call-type
            // cell, found through entry 1006.
            if (subGroupBlock != null)
            {
                var subGroupBlockData = passivityBlockDatas.Where(x => x.ID == subGroupBlock.BlockId).FirstOrDefault();
                if (subGroupBlockData != null && subGroupBlockData.Table2D != null)
                {
                    var ids = relation.PassivityBlockCollection.Where(a => a.BlockId == subGroupBlockData.ID && a.Index == 1005).Select(a => a.ParamId);
                    var params_1 = subGroupBlockData.Table2D.DataTemplate.GetParamList().Where(b => ids.Contains(b.Id));

                    AppliedPassivityParam(ruleType, DialIdType.BWTGroupId, params_1.ToList(), true);

                    subGroupBlockData.Table2D.TableParams.ToList().ForEach(x =>
                    {
                        var templateParams = x.DataTemplate.GetParamList().Where(b => ids.Contains(b.Id));
                        var dialIdType = DialIdType.BWTGroupId;

                        if (ruleType == DialRuleType.P3TonesMode)
                        {
                            AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        }
                        else if (ruleType == DialRuleType.AutoMode)
                        {
                            AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        }
                        else
                        {
                            AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        }

                        x.RowParams.ToList().ForEach(row =>
                        {
                            var callIdParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == subGroupBlockData.Table2D.BlockID && u.Index == 1005).Select(u => u.ParamId);
                            var callIdParam = row.GetParamList().Where(b => callIdParamId.Contains(b.Id)).FirstOrDefault();

                            var callTypeParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == subGroupBlockData.Table2D.BlockID && u.Index == 1006).Select(u => u.ParamId);
                            var callTypeDataParam = row.GetParamList().Where(b => callTypeParamId.Contains(b.Id)).FirstOrDefault();

                            // Rows whose call type is user, tone, P3Dial, P3Dial50 or P3Dial75 get
                            // an ID type derived from that call type. Their call ID is clamped
                            // without a value reset. The TextBox UI type applies only outside P3,
                            // flat and auto, because those modes set a combo box in
                            // AppliedPassivityParam.
                            if (callTypeDataParam != null)
                            {
                                if (callTypeDataParam.Value.Equals(((int)CallType.CallType_User).ToString())
                                   || callTypeDataParam.Value.Equals(((int)CallType.CallType_Tone).ToString()) || callTypeDataParam.Value.Equals(((int)CallType.CallType_P3Dial).ToString())
                                   || callTypeDataParam.Value.Equals(((int)CallType.CallType_P3Dial50).ToString()) || callTypeDataParam.Value.Equals(((int)CallType.CallType_P3Dial75).ToString()))
                                {
                                    var rowDialIdType = DialIdType.BWTGroupId;

                                    rowDialIdType = TrunkingDialExtend.AnalyzingDialIdType(callTypeDataParam.Value);

                                    var dataParams2 = row.GetParamList().Where(b => callIdParamId.Contains(b.Id));

                                    AppliedPassivityParam(ruleType, rowDialIdType, dataParams2.ToList(), false, true, ParamUiType.TextBox);
                                }

                                //对扫描组中的“呼叫类型” 来控制“ 呼叫ID ”
                                if (callTypeDataParam.Value.Equals(((int)CallType.CallType_Virtual).ToString()))
                                {
                                    callIdParam.DialRuleType = ruleType;
                                    callIdParam.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template), true);
                                    callIdParam.DialIdType = DialIdType.BWTVirtualId;
                                }
                            }
                        });
                    });

                    // A single link is raised, using the first sub-table, to refresh the 2D list
                    // after all sub-tables have been changed.
                    if (subGroupBlockData.Table2D.TableParams.Any())
                    {
                        ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(subGroupBlockData.Table2D.TableParams.FirstOrDefault()));
                    }
                }
            }
        }

        /// <summary>
        /// 重置P3【通话设备表】只需要【呼叫ID】与【扫描组中私线的呼叫ID】保持一致即可
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void ResetP3DailTableData(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            // Rebuilds the dial tables after a mode switch. Blocks 1001 to 1004 are emptied and
            // their templates reset to mode defaults, and block 1002 gets one fresh default row.
            // That row's call-ID parameter then becomes the single seed row of every sub-table in
            // scan groups 1005 and 1007.
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            //只当 建立拨号模式
            var dialIdType = DialIdType.BWTGroupId;

            var userModuleBlocks = relation.PassivityBlockCollection.Where(x => x.Index >= 1001 && x.Index <= 1004);

            if (userModuleBlocks != null || passivityBlockDatas.Count > 0)
            {
                foreach (var config in userModuleBlocks)
                {
                    var blockData = passivityBlockDatas.Where(x => x.ID == config.BlockId).FirstOrDefault();
                    if (blockData != null && blockData.Table != null)
                    {
                        // All rows are deleted before the template reset, so no row keeps a value
                        // from the previous mode. Only block 1002 is refilled below.
                        blockData.Table.DeleteAllRows();

                        var ids = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData.Table.BlockID).Select(a => a.ParamId);

                        if (ids != null)
                        {
                            var dataParams = blockData.Table.DataTemplate.GetParamList().Where(b => ids.Contains(b.Id));

                            if (dataParams != null)
                            {
                                var blockDialIdType = dialIdType;
                                if (config.Index == 1001)
                                {
                                    blockDialIdType = DialIdType.BWTNoneId;
                                }

                                // Block 1001 gets no ID type and the others get group IDs. Values
                                // are reset to the new mode's default and clamped.
                                AppliedPassivityParam(ruleType, blockDialIdType, dataParams.ToList(), true);

                                if (config.Index == 1002)
                                {
                                    // This row of block 1002 is the source that the scan-group
                                    // rows below copy their UI type, ID types and value from.
                                    blockData.Table.AddDefaultRow(true);
                                }
                            }
                        }
                    }
                }
            }

            //找到扫描组，有地址表的参数缩条件
            var groupBlockConfig = relation.PassivityBlockCollection.Where(x => x.Index == 1005).FirstOrDefault();

            //找到通话设备表
            var defaultData = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().BlockId).FirstOrDefault();

            if (groupBlockConfig != null && defaultData != null)
            {
                var groupBlockData = passivityBlockDatas.Where(x => x.ID == groupBlockConfig.BlockId).FirstOrDefault();
                if (groupBlockData != null && groupBlockData.Table2D != null)
                {
                    //清除扫描组中的数据
                    groupBlockData.Table2D.TableParams.ToList().ForEach(x => x.DeleteAllRows());

                    // Assumes block 1002 has a row, as added above. The source parameter is the
                    // one named by the 1002 entry.
                    var paramBlockList = defaultData.Table.RowParams.FirstOrDefault().GetParamList();

                    var defaultParam = paramBlockList.FirstOrDefault(a => a.Id == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().ParamId);

                    foreach (var item in groupBlockData.Table2D.TableParams)
                    {
                        // Each sub-table gets one default row that mirrors the source parameter.
                        // Its call-type cell, entry 1006, is set with SetRamValue("1").
                        var paramRow = item.AddDefaultRow(true);

                        var paramBase_unfor1 = paramRow.GetParamByParamId(groupBlockConfig.ParamId);
                        //参数设置
                        paramBase_unfor1.SetUiType(defaultParam.UiType);
                        paramBase_unfor1.DialIdType = defaultParam.DialIdType;
                        paramBase_unfor1.DialRuleType = defaultParam.DialRuleType;
                        paramBase_unfor1.Value = defaultParam.Value;

                        var paramBase_2 = paramRow.GetParamByParamId(relation.PassivityBlockCollection.Where(p => p.Index == 1006).FirstOrDefault().ParamId);
                        paramBase_2.SetRamValue("1");
                    }
                }
            }

            //找到搜索组表，地址表的参数联动
            var scanGroupBlock = relation.PassivityBlockCollection.Where(x => x.Index == 1007).FirstOrDefault();

            // Scan group 1007 is rebuilt the same way, without the call-type cell. After that, a
            // single link is raised for its first sub-table so the 2D list refreshes.
            if (scanGroupBlock != null && defaultData != null)
            {
                var scanGroupBlockData = passivityBlockDatas.Where(x => x.ID == scanGroupBlock.BlockId).FirstOrDefault();

                if (scanGroupBlockData != null && scanGroupBlockData.Table2D != null)
                {
                    //清除扫描组中的数据
                    scanGroupBlockData.Table2D.TableParams.ToList().ForEach(x => x.DeleteAllRows());

                    var defaultParams = defaultData.Table.RowParams.FirstOrDefault();

                    var paramList = defaultParams.GetParamList();

                    var defaultParam = paramList.FirstOrDefault(u => u.Id == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().ParamId);

                    foreach (var item in scanGroupBlockData.Table2D.TableParams)
                    {
                        var paramRow = item.AddDefaultRow(true);

                        var paramBase = paramRow.GetParamByParamId(scanGroupBlock.ParamId);
                        //参数设置
                        paramBase.SetUiType(defaultParam.UiType);
                        paramBase.DialIdType = defaultParam.DialIdType;
                        paramBase.DialRuleType = defaultParam.DialRuleType;
                        paramBase.Value = defaultParam.Value;
                    }

                    var subGroupBlock2D = scanGroupBlockData.Table2D.TableParams.FirstOrDefault();

                    if (subGroupBlock2D != null)
                    {
                        //发送参数关联命令，使其2维列表刷新
                        var args = new UpdateVirtualArgs(subGroupBlock2D);

                        ComplexLinkService.Instance.TryAppliedLink(template, args);
                    }
                }
            }
        }

        /// <summary>
        /// 处理被动表格参数的关联关系-》拨号设置
        /// </summary>
        /// <param name="initiativeParamBase"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedPassivityBlockDataRulePattern1(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

            // Mode switches in either direction rebuild the tables through ResetP3DailTableData.
            // Patterns 1 and 2 differ only in how single parameters are handled.
            ResetP3DailTableData(p3DialParamBase, passivityBlockDatas, relation, template);
        }

        /// <summary>
        /// 处理被动表格参数的关联关系-》拨号设置
        /// </summary>
        /// <param name="initiativeParamBase"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        void AppliedPassivityBlockDataRulePattern2(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            DialRuleType ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

            // Same rebuild as pattern 1.
            ResetP3DailTableData(p3DialParamBase, passivityBlockDatas, relation, template);
        }

        /// <summary>
        /// Applies one mode and ID type to each parameter. When IsResetValue is set it writes the
        /// mode default. When isResetUIType is set it records the mode and, for P3, flat and auto,
        /// sets a combo box and clamps the value. Any other mode gets uiType and no clamping. Each
        /// parameter value must parse as an integer, or Convert.ToInt32 throws.
        /// </summary>
        void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, bool isResetUIType = true, ParamUiType uiType = ParamUiType.CheckBox)
        {
            passivityParamBases.ToList().ForEach(x =>
            {

                // The helper is built from the value before any change below. Its CallIdMin and
                // CallIdMax are the bounds used when clamping.
                P3InnerTableParam p3Valid = new P3InnerTableParam(1, x, Convert.ToInt32(x.Value), (int)dialIdType, null);

                // Incoming ID types are reduced to three: none (from none, NMSIGroupCall or
                // P3TonesToBook), device, and group for everything else.
                if (dialIdType == DialIdType.BWTNoneId || dialIdType == DialIdType.NMSIGroupCall || dialIdType == DialIdType.P3TonesToBook)
                {
                    x.DialIdType = DialIdType.BWTNoneId;
                }
                else if (dialIdType == DialIdType.BWTDeviceId)
                {
                    x.DialIdType = DialIdType.BWTDeviceId;
                }
                else
                {
                    x.DialIdType = DialIdType.BWTGroupId;
                }

                if (IsResetValue)
                {
                    // The reset uses the incoming dialIdType, not the reduced one. In auto mode,
                    // device, none, NMSIGroupCall and P3TonesToBook get the private default and
                    // every other type gets the group default. Other modes keep the current value.
                    if (ruleType == DialRuleType.P3TonesMode)
                    {
                        x.Value = DefaultP3Dial.ToString();
                    }
                    else if (ruleType == DialRuleType.AutoMode)
                    {
                        //光纤所对应的值有 PrivateToneID 即内线和 WorkingTimeToneID 即 组呼
                        if (dialIdType == DialIdType.BWTNoneId || dialIdType == DialIdType.NMSIGroupCall || dialIdType == DialIdType.P3TonesToBook || dialIdType == DialIdType.BWTDeviceId)
                        {
                            x.Value = DefaultZJDialPrivate.ToString();
                        }
                        else
                        {
                            x.Value = DefaultZJDialGroup.ToString();
                        }
                    }
                    else if (ruleType == DialRuleType.FlatMode)
                    {
                        x.Value = DefaultFlatDial.ToString();
                    }
                }

                if (isResetUIType)
                {
                    x.DialRuleType = ruleType;
                    // Example for P3: a value of "12" is below DefaultP3Dial and becomes
                    // "1048577". A value above CallIdMax becomes CallIdMax. Values in between are
                    // kept.
                    if (ruleType == DialRuleType.P3TonesMode)
                    {
                        x.SetUiType(ParamUiType.ComboBox);
                        if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultP3Dial))
                        {
                            x.Value = DefaultP3Dial.ToString();
                        }
                        else if (Convert.ToInt32(x.Value) > p3Valid.CallIdMax)
                        {
                            x.Value = p3Valid.CallIdMax.ToString();
                        }
                    }
                    else if (ruleType == DialRuleType.AutoMode)
                    {
                        x.SetUiType(ParamUiType.ComboBox);
                        // In auto mode, private-type values are clamped between the private
                        // default and CallIdMax. Group values below CallIdMin are replaced with
                        // the group default. Any other ID type, such as a virtual ID, gets the
                        // combo box but no clamping.
                        if (dialIdType == DialIdType.BWTNoneId || dialIdType == DialIdType.NMSIGroupCall || dialIdType == DialIdType.P3TonesToBook || dialIdType == DialIdType.BWTDeviceId)
                        {
                            if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultZJDialPrivate))
                            {
                                x.Value = DefaultZJDialPrivate.ToString();
                            }
                            else if (Convert.ToInt32(x.Value) > p3Valid.CallIdMax)
                            {
                                x.Value = p3Valid.CallIdMax.ToString();
                            }
                        }
                        else if (dialIdType == DialIdType.BWTGroupId)
                        {
                            if (Convert.ToInt32(x.Value) < p3Valid.CallIdMin)
                            {
                                x.Value = DefaultZJDialGroup.ToString();
                            }
                            else if (Convert.ToInt32(x.Value) > p3Valid.CallIdMax)
                            {
                                x.Value = p3Valid.CallIdMax.ToString();
                            }
                        }
                    }
                    else if (ruleType == DialRuleType.FlatMode)
                    {
                        // Flat mode clamps between DefaultFlatDial and CallIdMax, in the same way
                        // as P3.
                        x.SetUiType(ParamUiType.ComboBox);
                        if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultFlatDial))
                        {
                            x.Value = DefaultFlatDial.ToString();
                        }
                        else if (Convert.ToInt32(x.Value) > p3Valid.CallIdMax)
                        {
                            x.Value = p3Valid.CallIdMax.ToString();
                        }
                    }
                    else
                    {
                        // Only modes other than P3, auto and flat reach this branch, which sets
                        // the caller's UI type and checks no range.
                        x.SetUiType(uiType);
                    }
                }
            });
        }
    }
}
