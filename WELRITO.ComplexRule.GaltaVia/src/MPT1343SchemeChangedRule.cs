/*
 * Keeps the rows of an MPT1343 fleet scheme table consistent when a user edits, adds, inserts or
 * deletes rows, and pushes the results into dependent blocks of the same template. Each row holds
 * a fleet number, an even base, a length, a call type, a fleet size and a start number. The fleet
 * number and base are tied by number = base / 2 + 2000, and the handlers trim each row so that
 * base plus length ends at or before the next row's base, or at or before 8100 for the last row.
 * Cell edits arrive through AppliedPassivityParamRule, which dispatches by parameter Id to one
 * handler per column; each handler reads the neighbouring rows, then reverts or clamps the edited
 * row and writes through SetRamValue. Row additions, insertions and deletions arrive through
 * AppliedPassivityBlockRule, which fills new rows from their neighbours, reloads the scheme table
 * and hands dependent updates to MPTRuleHelper, with extra steps for the Old_Calviria dial type on
 * deletion.
 */
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link rule for the MPT1343Scheme product. The two AppliedPassivity overrides are the entry
    /// points; every other method below is private and is reached only from them, working on the
    /// arguments and template passed in.
    /// </summary>
    public class MPT1343SchemeChangedRule : ComlpexRuleBase
    {
        #region 各个对象属性值默认常量
        private string _defaultCpsxRaidoId = "20020200";
        private string _defaultCpsxPrivateContactId = "20020201";
        private string _defaultNpUiValue = "200";
        private string _defaultCpsxGroupContactId = "20020901";
        #endregion

        #region 相关常量

        //合法的FN值
        private const int _minFnValue = 2001;
        /// <summary>
        /// Fleet number range: 2001 and 6050 are what base 2 and base 8100 map to under number =
        /// base / 2 + 2000, the formula the handlers use.
        /// </summary>
        private const int _maxFnValue = 6050;
        private const int _minNpValue = 200;
        private const int _maxNpValue = 327;
        /// <summary>
        /// Bounds for the base column; when a row has no successor, the handlers also cap base +
        /// length at the upper bound.
        /// </summary>
        private const int _minBaseValue = 1;
        private const int _maxBaseValue = 8100;

        /// <summary>
        /// GetStartNum returns the Min of the matching pair: 20 for small private, 90 for small
        /// group, 200 for big private and 900 for big group.
        /// </summary>
        private const int _smallPrivateStartNumMin = 20;
        private const int _smallPrivateStartNumMax = 89;
        private const int _bigPrivateStartNumMin = 200;
        private const int _bigPrivateStartNumMax = 899;
        private const int _smallGroupStartNumMin = 90;
        private const int _smalGroupStartNumMax = 99;
        private const int _bigGroupStartNumMin = 900;
        private const int _bigGroupStartNumMax = 999;

        /// <summary>
        /// Maximum fleet lengths returned by GetFleetLengthMax. All four are even, so rounding an
        /// odd accepted length up by one never exceeds the maximum.
        /// </summary>
        private const int _smallPrivateFleetLengthMax = 70;
        private const int _smallGroupFleetLengthMax = 10;
        private const int _bigPrivateFleetLengthMax = 700;
        private const int _bigGroupFleetLengthMax = 100;

        //运行表中的参数Id
        private const int _MPT1343SchemeBlockId = 732;
        /// <summary>
        /// Column parameter Ids of the scheme table rows. AppliedValueChangedRule dispatches on
        /// these, and the start number column has no edit handler of its own.
        /// </summary>
        private const int _MPT1343Scheme_FleetNumber = 3033;
        private const int _MPT1343Scheme_BaseID = 3034;
        private const int _MPT1343Scheme_StartNumber = 3035;
        private const int _MPT1343Scheme_FleetLength = 3036;
        private const int _MPT1343Scheme_CallType = 3037;
        private const int _MPT1343Scheme_FleetSize = 3039;

        /// <summary>
        /// Passed to UpdateEmergencyCallId, but only on deletions under the Old_Calviria dial type.
        /// </summary>
        private const int _MPTEmergencyId = 3848;
        private const int _MPTGatewayId = 3597;
        /// <summary>
        /// The four block/param pairs below are passed to UpdateGroupCallTemplate, one call each,
        /// in UpdateTempalte.
        /// </summary>
        private const int _MptGroupCallBlockId = 724;
        private const int _MptGroupCallId = 2974;
        private const int _MptAckGroupBlockId = 725;
        private const int _MptAckGroupCallId = 2975;
        private const int _MptBgGroupBlockId = 726;
        private const int _MptBgGroupCallId = 2976;
        private const int _MptSafeguardBlockId = 727;
        private const int _MptSafeguardGroupCallId = 2977;

        #endregion

        #region 基类 API 的具体实现

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343Scheme;
        }

        /// <summary>
        /// 用于确定一些特定的联动关系的类型值【非唯一性】
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 8008;
        }

        /// <summary>
        /// link关系的passivity param 规则实现
        /// </summary>
        /// <param name="initiativeParamBases">联动参数所在的template 的所有param的集合</param>
        /// <param name="passivityParamBases">被联动参数所在的template 的所有param的集合</param>
        /// <param name="relation">link Rule 的具体配置类</param>
        /// <param name="args">联动类型</param>
        /// <param name="template">联动的tamplate</param>
        /// <returns>返回当前link规则联动修改后的parambase</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input, including a null template despite its default value, ends the
            // rule with null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
                return null;
            // The scheme block is the block of relation entry 0; events raised in any other block
            // are ignored and return null.
            BlockData schemeBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (schemeBlock == null)
                return null;
            if (args.GetBlockId() != schemeBlock.ID)
                return null;
            // Only cell-value edits are handled here; any other event returns the passivity params
            // unchanged.
            if (!(args is RowValueChangedArgs))
                return passivityParamBases;
            // Before an edit is applied, the table must still have at least one Private row and
            // one Group row with a positive length. Otherwise the localized "CannotDelete" message
            // is raised, the edited param is given args.ChangedValue, and only that param is
            // returned, so none of the column handlers run.
            if (!IsValidRow(schemeBlock))
            {
                string str = DotNet.Language.LanguagePackage.FindKey("CannotDelete");
                RowValueChangedArgs a = args as RowValueChangedArgs;
                ParamBase pb = a.CurrentRow.GetParamByParamId(a.ParamId);
                this.OnMessageHandler(new MessageEventArgs(str, MessageTypeEnum.Message));
                if (pb == null)
                    return null;
                pb.Value = a.ChangedValue;
                return new List<ParamBase>() { pb };
            }
            AppliedValueChangedRule((RowValueChangedArgs)args, schemeBlock);
            // After the handlers have written the row, the param whose Id matches the edited
            // ParamId is taken out of the returned collection.
            passivityParamBases.Remove(passivityParamBases.FirstOrDefault(x => (args as RowValueChangedArgs) != null && x.Id == ((RowValueChangedArgs)args).ParamId));
            return passivityParamBases;
        }

        /// <summary>
        /// link关系的passivity block 规则实现
        /// </summary>
        /// <param name="initiativeParamBases">联动参数所在的template 的所有param的集合</param>
        /// <param name="passivityBlockDatas">被联动参数所在的template 的所有block的集合</param>
        /// <param name="relation">link Rule 的具体配置类</param>
        /// <param name="args">联动类型</param>
        /// <param name="template">联动的tamplate</param>
        /// <returns>返回当前link规则联动修改后的blocks集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || args == null || template == null)
                return null;

            //获取目前调度机使用的拨号方式
            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null)
                return null;
            var dialConfigParam = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            if (dialConfigParam == null)
                return null;

            DialRuleType currentDialRule = MPTDialExtend.AnalyzingDialRuleType(dialConfigParam.Value);


            BlockData schemeBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (schemeBlock == null)
                return null;
            // The distinct param Ids of all passivity block entries are resolved once and shared
            // by every MPTRuleHelper update below.
            var passivityParams = template.FindParamBase(relation.PassivityBlockCollection.Select(x => x.ParamId).Distinct().ToList());
            if (args.GetBlockId() != schemeBlock.ID)
                return null;
            // For add, insert and batch add, the new rows are filled from their neighbours first.
            // The scheme table is then reloaded, and the own-fleet group numbers are refreshed
            // last, so the reload runs on the already filled rows.
            if (args is AddRowArgs)
            {
                AppliedAddRowRule((AddRowArgs)args);
                InitMPT1343(template);
                MPTRuleHelper.Instance.UpdateOwnFleetGroupNumber(passivityParams);
            }
            else if (args is InsertRowArgs)
            {
                AppliedInsertRowRule((InsertRowArgs)args);
                InitMPT1343(template);
                MPTRuleHelper.Instance.UpdateOwnFleetGroupNumber(passivityParams);
            }
            else if (args is BatchAddRowArgs)
            {
                AppliedBatchAddRowRule((BatchAddRowArgs)args);
                InitMPT1343(template);
                MPTRuleHelper.Instance.UpdateOwnFleetGroupNumber(passivityParams);
            }
            else if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                InitMPT1343(template);
                UpdateTempalte(currentDialRule, template);
                AppliedDeleteRowRule(initiativeParamBases, relation, template);
                MPTRuleHelper.Instance.UpdateOwnFleetGroupNumber(passivityParams);
                // Radio ID, emergency call ID and gateway ID are refreshed only for the
                // Old_Calviria dial type. The other dial types stop after the template and fleet
                // group updates.
                if (currentDialRule != DialRuleType.Old_Calviria)
                    return passivityBlockDatas;
                MPTRuleHelper.Instance.UpdateRadioId(passivityParams, currentDialRule);
                MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParams, currentDialRule, _MPTEmergencyId);
                MPTRuleHelper.Instance.UpdateGreateId(passivityParams, currentDialRule);
            }
            // Event types not matched above fall through and return the blocks unchanged.
            return passivityBlockDatas;
        }

        #endregion

        #region 更新模版
        /// <summary>
        /// 主要用于初始化或者更新清除，free，冲突，错误模版行
        /// </summary>
        /// <param name="currentDialRule">当前拨号方式</param>
        /// <param name="template">操作的模版</param>
        private void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            // The private call template is updated first, then the four group call block/param
            // pairs defined above, then the subgroups.
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptGroupCallBlockId, _MptGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptAckGroupBlockId, _MptAckGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptBgGroupBlockId, _MptBgGroupCallId);
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptSafeguardBlockId, _MptSafeguardGroupCallId);
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
        }
        #endregion

        #region 单元值改变规则
        /// <summary>
        /// 单元值改变规则
        /// </summary>
        private void AppliedValueChangedRule(RowValueChangedArgs args, BlockData schemeBlock)
        {
            // Dispatch by edited column. An edit to the start number column matches no case and
            // changes nothing here.
            switch (args.ParamId)
            {
                case _MPT1343Scheme_FleetNumber:
                    FleetNumChanged(args, schemeBlock);
                    break;
                case _MPT1343Scheme_BaseID:
                    FleetBaseChanged(args, schemeBlock);
                    break;
                case _MPT1343Scheme_FleetSize:
                    FleetSizeChanged(args, schemeBlock);
                    break;
                case _MPT1343Scheme_FleetLength:
                    FleetLengthChanged(args, schemeBlock);
                    break;
                case _MPT1343Scheme_CallType:
                    FleetTypeChanged(args, schemeBlock);
                    break;
            }
            DotNet.Language.LanguagePackage.FindKey("3005");
        }

        /// <summary>
        /// True when the block has at least one Group row and at least one Private row whose length
        /// is above zero; a null block counts as valid. The call type is compared as the enum's
        /// integer text, and Convert.ToInt32 reads a null length as 0 and throws on non-numeric
        /// text.
        /// </summary>
        private bool IsValidRow(BlockData schemeBlock)
        {
            if (schemeBlock == null)
                return true;
            var catiiRows = schemeBlock.Table.RowParams.Count(x => x.GetParamByParamId(_MPT1343Scheme_CallType).Value == ((int)Special.CallType.Group).ToString() && Convert.ToInt32(x.GetParamByParamId(_MPT1343Scheme_FleetLength).Value) > 0);
            var gherRows = schemeBlock.Table.RowParams.Count(x => x.GetParamByParamId(_MPT1343Scheme_CallType).Value == ((int)Special.CallType.Private).ToString() && Convert.ToInt32(x.GetParamByParamId(_MPT1343Scheme_FleetLength).Value) > 0);
            if (gherRows <= 0 || catiiRows <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the row before currentRow, or null when currentRow is the first row or GetIndex
        /// gives a negative index.
        /// </summary>
        private RowItemParam GetPreRow(BlockData schemeBlock, RowItemParam currentRow)
        {
            int index = schemeBlock.Table.GetIndex(currentRow);
            if (index <= 0)
                return null;

            return schemeBlock.Table.RowParams[index - 1];
        }

        /// <summary>
        /// Returns the row after currentRow, or null for the last row or a negative index; with 3
        /// rows, index 2 gives null.
        /// </summary>
        private RowItemParam GetNextRow(BlockData schemeBlock, RowItemParam currentRow)
        {
            int index = schemeBlock.Table.GetIndex(currentRow);
            int rowCount = schemeBlock.Table.RowParams.Count;
            if (index < 0 || index >= (rowCount - 1))
                return null;

            return schemeBlock.Table.RowParams[index + 1];
        }

        /// <summary>
        /// Inclusive range check on the param's numeric value. A null param is invalid, and
        /// non-numeric text throws from Convert.ToInt32 rather than returning false.
        /// </summary>
        private bool IsValidValue(ParamBase sourcePb, int min, int max)
        {
            if (sourcePb == null)
                return false;
            int sourceValue = Convert.ToInt32(sourcePb.Value);
            if (min <= sourceValue && sourceValue <= max)
                return true;

            return false;
        }

        /// <summary>
        /// Handles an edited fleet number. It checks the number against the global range, then
        /// against the gap left by the neighbouring rows, then derives the base from it and shrinks
        /// the length to fit.
        /// </summary>
        private void FleetNumChanged(RowValueChangedArgs args, BlockData schemeBlock)
        {
            if (args == null || args.CurrentRow == null || schemeBlock == null || schemeBlock.Table == null)
                return;
            ParamBase fleetNumberPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            string originalValue = args.ChangedValue;
            // Outside 2001..6050, the cell gets args.ChangedValue and nothing else in the row
            // changes.
            if (!IsValidValue(fleetNumberPb, _minFnValue, _maxFnValue))
            {
                fleetNumberPb.SetRamValue(originalValue, false);
                return;
            }
            RowItemParam preRow = GetPreRow(schemeBlock, args.CurrentRow);
            RowItemParam nextRow = GetNextRow(schemeBlock, args.CurrentRow);
            MPT1343SchemeData preData = GetMPT1343SchemeData(preRow);
            MPT1343SchemeData nextData = GetMPT1343SchemeData(nextRow);
            // Without neighbours, the allowed base span is 1..8100. A previous row raises the
            // floor to its base + length, and a next row lowers the ceiling to its base.
            int minFn = _minBaseValue;
            int maxFn = _maxBaseValue;
            if (preData != null)
                minFn = (Convert.ToInt32(preData.FleetBase) + Convert.ToInt32(preData.FleetLength));
            if (nextData != null)
                maxFn = (Convert.ToInt32(nextData.FleetBase));
            // The span is mapped to fleet numbers with the same base / 2 + 2000 formula. Example:
            // a previous base of 100 with length 20 gives a floor of 120, so the number must be at
            // least 2060; a next base of 300 gives a ceiling of 2150.
            if (!IsValidValue(fleetNumberPb, minFn / 2 + 2000, maxFn / 2 + 2000))
            {
                fleetNumberPb.SetRamValue(originalValue, false);
                return;
            }
            // This inverse mapping always gives an even base: number 2075 gives base 150.
            int baseVaue = 2 * (Convert.ToInt32(fleetNumberPb.Value) - 2000);
            fleetBasePb.SetRamValue(baseVaue.ToString(), false);
            string lenght = fleetLengthPb.Value;
            // The length is cut so that base + length ends at the next row's base, or at 8100 for
            // the last row: base 8060 with length 70 becomes length 40. The length is only
            // shortened here, never lengthened.
            if (nextData == null)
            {
                if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(lenght)) > _maxBaseValue)
                {
                    int temp = (_maxBaseValue - Convert.ToInt32(fleetBasePb.Value));
                    lenght = temp.ToString();
                }
            }
            else if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(lenght)) > Convert.ToInt32(nextData.FleetBase))
            {
                lenght = (Convert.ToInt32(nextData.FleetBase) - Convert.ToInt32(fleetBasePb.Value)).ToString();
            }
            fleetLengthPb.SetRamValue(lenght, false);
        }

        /// <summary>
        /// Handles an edited base. The base must lie in 1..8100 and is rounded up to even before
        /// the neighbour checks, the fleet number is derived from it, and the length is trimmed.
        /// </summary>
        private void FleetBaseChanged(RowValueChangedArgs args, BlockData schemeBlock)
        {
            if (args == null || args.CurrentRow == null || schemeBlock == null || schemeBlock.Table == null)
                return;
            ParamBase fleetNumberPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            string originalValue = args.ChangedValue;

            if (!IsValidValue(fleetBasePb, _minBaseValue, _maxBaseValue))
            {
                fleetBasePb.SetRamValue(originalValue, false);
                return;
            }
            // Odd bases are rounded up, so 7 becomes 8. Because 8100 is even, a valid odd base
            // stays in range after rounding, and the neighbour checks below see the rounded value.
            if (Convert.ToInt32(fleetBasePb.Value) % 2 != 0)
                fleetBasePb.SetRamValue((Convert.ToInt32(fleetBasePb.Value) + 1).ToString(), false);
            RowItemParam preRow = GetPreRow(schemeBlock, args.CurrentRow);
            RowItemParam nextRow = GetNextRow(schemeBlock, args.CurrentRow);
            MPT1343SchemeData preData = GetMPT1343SchemeData(preRow);
            MPT1343SchemeData nextData = GetMPT1343SchemeData(nextRow);
            // The base may not start inside the previous row's span (below its base + length) and
            // may not be greater than the next row's base; a base equal to the next row's base is
            // accepted. Either failure writes args.ChangedValue back and stops.
            if (preData != null && (Convert.ToInt32(fleetBasePb.Value) < (Convert.ToInt32(preData.FleetBase) + Convert.ToInt32(preData.FleetLength))))
            {
                fleetBasePb.SetRamValue(originalValue, false);
                return;
            }
            if (nextData != null && Convert.ToInt32(fleetBasePb.Value) > Convert.ToInt32(nextData.FleetBase))
            {
                fleetBasePb.SetRamValue(originalValue, false);
                return;
            }
            // The fleet number follows from the base: 8 gives 2004, and 8100 gives 6050.
            int fleetNum = Convert.ToInt32(fleetBasePb.Value) / 2 + 2000;
            fleetNumberPb.SetRamValue(fleetNum.ToString(), false);
            string lenght = fleetLengthPb.Value;
            // Same length trimming as in FleetNumChanged, done here against the rounded base.
            if (nextData == null)
            {
                if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(lenght)) > _maxBaseValue)
                {
                    int berockLeng = (_maxBaseValue - Convert.ToInt32(fleetBasePb.Value));
                    lenght = berockLeng.ToString();
                }
            }
            else if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(lenght)) > Convert.ToInt32(nextData.FleetBase))
            {
                lenght = (Convert.ToInt32(nextData.FleetBase) - Convert.ToInt32(fleetBasePb.Value)).ToString();
            }
            fleetLengthPb.SetRamValue(lenght, false);
        }

        /// <summary>
        /// Handles an edited fleet size, which must be 0 or 1. The length is capped at the maximum
        /// for the new size and call type, then trimmed to the next row's base or to 8100, and the
        /// start number is reset.
        /// </summary>
        private void FleetSizeChanged(RowValueChangedArgs args, BlockData schemeBlock)
        {
            if (args == null || args.CurrentRow == null || schemeBlock == null || schemeBlock.Table == null)
                return;
            ParamBase fleetNumberPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            string originalValue = args.ChangedValue;

            if (!IsValidValue(fleetSizePb, 0, 1))
            {
                fleetSizePb.SetRamValue(originalValue, false);
                return;
            }
            int lenghyMax = GetFleetLengthMax(fleetSizePb, callTypePb);
            RowItemParam preRow = GetPreRow(schemeBlock, args.CurrentRow);
            RowItemParam nextRow = GetNextRow(schemeBlock, args.CurrentRow);
            MPT1343SchemeData preData = GetMPT1343SchemeData(preRow);
            MPT1343SchemeData nextData = GetMPT1343SchemeData(nextRow);
            // Example: a private row switched to small fleet with length 120 drops to 70; if its
            // base is 8060, the 8100 limit then cuts the length to 40.
            int lengthTemp = Convert.ToInt32(fleetLengthPb.Value) > lenghyMax ? lenghyMax : Convert.ToInt32(fleetLengthPb.Value);
            if (nextData == null)
            {
                if ((Convert.ToInt32(fleetBasePb.Value) + lengthTemp) > _maxBaseValue)
                {
                    lengthTemp = (_maxBaseValue - Convert.ToInt32(fleetBasePb.Value));
                }
            }
            else if ((Convert.ToInt32(fleetBasePb.Value) + lengthTemp) > Convert.ToInt32(nextData.FleetBase))
            {
                lengthTemp = Convert.ToInt32(nextData.FleetBase) - Convert.ToInt32(fleetBasePb.Value);
            }

            fleetLengthPb.SetRamValue((lengthTemp).ToString(), false);
            // The start number is overwritten from the size and call type alone, so small private
            // gives 20 whatever was there before.
            int startNum = GetStartNum(fleetSizePb, callTypePb);
            startNumPb.SetRamValue(startNum.ToString(), false);
        }

        /// <summary>
        /// Handles an edited length. It checks the length against the maximum for the row's size
        /// and call type, rounds it up to even, and trims it to the next row's base or to 8100.
        /// </summary>
        private void FleetLengthChanged(RowValueChangedArgs args, BlockData schemeBlock)
        {
            if (args == null || args.CurrentRow == null || schemeBlock == null || schemeBlock.Table == null)
                return;
            ParamBase fleetNumberPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase currentTypePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            string originalValue = args.ChangedValue;
            int lenghyMax = GetFleetLengthMax(fleetSizePb, currentTypePb);
            //如果总长为0，为了允许总能改变长度，需要判断是否是第一条记录
            if (fleetLengthPb.Value == "0")
            {
                int count = schemeBlock.Table.RowParams.Count(x => x.GetParamByParamId(_MPT1343Scheme_CallType).Value == currentTypePb.Value && Convert.ToInt32(x.GetParamByParamId(_MPT1343Scheme_FleetLength).Value) > 0);
                if (count <= 0)
                    return;
            }

            // Lengths outside 0..max get args.ChangedValue back, and nothing else changes.
            if (!IsValidValue(fleetLengthPb, 0, lenghyMax))
            {
                fleetLengthPb.SetRamValue(originalValue, false);
                return;
            }
            // Odd lengths round up, so 69 becomes 70. Each maximum is even, so the result stays
            // within it.
            if (Convert.ToInt32(fleetLengthPb.Value) % 2 != 0)
                fleetLengthPb.SetRamValue((Convert.ToInt32(fleetLengthPb.Value) + 1).ToString(), false);
            RowItemParam preRow = GetPreRow(schemeBlock, args.CurrentRow);
            RowItemParam nextRow = GetNextRow(schemeBlock, args.CurrentRow);
            MPT1343SchemeData preData = GetMPT1343SchemeData(preRow);
            MPT1343SchemeData nextData = GetMPT1343SchemeData(nextRow);
            string length = fleetLengthPb.Value;
            // Example: with a next row at base 300, a row at base 250 with length 70 is cut to 50.
            // The value is written back even when it is unchanged.
            if (nextData == null)
            {
                if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(length)) > _maxBaseValue)
                {
                    int temp = (_maxBaseValue - Convert.ToInt32(fleetBasePb.Value));
                    length = temp.ToString();
                }
            }
            else if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(length)) > Convert.ToInt32(nextData.FleetBase))
            {
                length = (Convert.ToInt32(nextData.FleetBase) - Convert.ToInt32(fleetBasePb.Value)).ToString();
            }
            fleetLengthPb.SetRamValue(length, false);
        }

        /// <summary>
        /// Handles an edited call type, which is also limited to 0 or 1. The length is re-capped
        /// for the new type and the start number reset, exactly as in FleetSizeChanged; for
        /// example, a big-fleet row with length 400 changed to Group gets length 100.
        /// </summary>
        private void FleetTypeChanged(RowValueChangedArgs args, BlockData schemeBlock)
        {
            if (args == null || args.CurrentRow == null || schemeBlock == null || schemeBlock.Table == null)
                return;
            ParamBase fleetNumberPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = args.CurrentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            string originalValue = args.ChangedValue;

            if (!IsValidValue(callTypePb, 0, 1))
            {
                callTypePb.SetRamValue(originalValue, false);
                return;
            }
            RowItemParam preRow = GetPreRow(schemeBlock, args.CurrentRow);
            RowItemParam nextRow = GetNextRow(schemeBlock, args.CurrentRow);
            MPT1343SchemeData preData = GetMPT1343SchemeData(preRow);
            MPT1343SchemeData nextData = GetMPT1343SchemeData(nextRow);
            int lenghyMax = GetFleetLengthMax(fleetSizePb, callTypePb);
            int lengthTemp = Convert.ToInt32(fleetLengthPb.Value) > lenghyMax ? lenghyMax : Convert.ToInt32(fleetLengthPb.Value);
            if (nextData == null)
            {
                if ((Convert.ToInt32(fleetBasePb.Value) + lengthTemp) > _maxBaseValue)
                {
                    lengthTemp = (_maxBaseValue - Convert.ToInt32(fleetBasePb.Value));
                }
            }
            else if ((Convert.ToInt32(fleetBasePb.Value) + lengthTemp) > Convert.ToInt32(nextData.FleetBase))
            {
                lengthTemp = Convert.ToInt32(nextData.FleetBase) - Convert.ToInt32(fleetBasePb.Value);
            }
            fleetLengthPb.SetRamValue((lengthTemp).ToString(), false);

            int startNum = GetStartNum(fleetSizePb, callTypePb);
            startNumPb.SetRamValue(startNum.ToString(), false);
        }

        #endregion

        #region 非单元值改变规则
        /// <summary>
        /// A newly added row is filled from the row just before it through UpdateRowData. A row at
        /// index 0, or one that GetIndex places at a negative index, is left untouched.
        /// </summary>
        private void AppliedAddRowRule(AddRowArgs args)
        {
            RowItemParam currentRow = args.CurrentRow;
            int currentIndex = args.CurrentTable.GetIndex(currentRow);
            if (currentIndex <= 0)
                return;
            RowItemParam preRow = args.CurrentTable.RowParams[currentIndex - 1];
            UpdateRowData(currentRow, preRow);
        }

        /// <summary>
        /// Fills a row inserted at InsertIndex. The row at InsertIndex + 1 is read into the pre*
        /// variables, and a missing column in either row stops the rule without any change.
        /// </summary>
        private void AppliedInsertRowRule(InsertRowArgs args)
        {
            RowItemParam currentRow = args.InsertRow;
            int currentIndex = args.InsertIndex;
            RowItemParam nextRow = args.CurrentTable.RowParams[currentIndex + 1];
            ParamBase fleetNumberPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = currentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = currentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypPb = currentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            if (fleetNumberPb == null || fleetBasePb == null || startNumPb == null || fleetLengthPb == null || callTypPb == null || fleetSizePb == null)
                return;
            ParamBase preFleetNumberPb = nextRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase preFleetBasePb = nextRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase preStartNumPb = nextRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase preFleetLengthPb = nextRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase preCallTypPb = nextRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase preFleetSizePb = nextRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            if (preFleetNumberPb == null || preFleetBasePb == null || preStartNumPb == null || preFleetLengthPb == null || preCallTypPb == null || preFleetSizePb == null)
                return;
            // When the row is inserted at the top, it copies base, fleet number, call type, start
            // number and fleet size from the following row, so both rows start at the same base.
            if (currentIndex == 0)
            {
                fleetBasePb.Value = preFleetBasePb.Value;
                fleetNumberPb.SetRamValue(preFleetNumberPb.Value, false);
                callTypPb.SetRamValue(preCallTypPb.Value, false);
                startNumPb.SetRamValue(preStartNumPb.Value, false);
                fleetSizePb.SetRamValue(preFleetSizePb.Value, false);
            }
            else
            {
                // Otherwise the values come from the row at InsertIndex - 1 (nexRow): the new base
                // starts where that row ends, capped at 8100, and the other columns are copied.
                RowItemParam nexRow = args.CurrentTable.RowParams[currentIndex - 1];
                ParamBase nexFleetBasePb = nexRow.GetParamByParamId(_MPT1343Scheme_BaseID);
                ParamBase nexStartNumPb = nexRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
                ParamBase nexFleetLengthPb = nexRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
                ParamBase nexCallTypPb = nexRow.GetParamByParamId(_MPT1343Scheme_CallType);
                ParamBase nexFleetSizePb = nexRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
                if (nexFleetSizePb == null || nexFleetBasePb == null || nexFleetLengthPb == null || nexStartNumPb == null || nexCallTypPb == null)
                    return;
                // Example: a previous base of 100 with length 40 gives base 140 and fleet number
                // 2070. A previous base of 8080 with length 20 reaches 8100, so the new base is
                // 8100.
                if ((Convert.ToInt32(nexFleetBasePb.Value) + Convert.ToInt32(nexFleetLengthPb.Value)) >= _maxBaseValue)
                    fleetBasePb.SetRamValue(_maxBaseValue.ToString(), false);
                else
                    fleetBasePb.Value = (Convert.ToInt32(nexFleetBasePb.Value) + Convert.ToInt32(nexFleetLengthPb.Value)).ToString();
                int fleetNum = Convert.ToInt32(fleetBasePb.Value) / 2 + 2000;
                fleetNumberPb.SetRamValue(fleetNum.ToString(), false);
                callTypPb.SetRamValue(nexCallTypPb.Value, false);
                startNumPb.SetRamValue(nexStartNumPb.Value, false);
                fleetSizePb.SetRamValue(nexFleetSizePb.Value, false);
            }
            // Every inserted row starts with length 0, so its span covers no base values.
            fleetLengthPb.SetRamValue("0", false);
        }

        /// <summary>
        /// Fills the last AddCount rows in table order, each from the row before it, so each new
        /// row continues from the one just filled. Example: with 5 rows and AddCount 2, row 3 is
        /// filled from row 2, then row 4 from row 3.
        /// </summary>
        private void AppliedBatchAddRowRule(BatchAddRowArgs args)
        {
            if (args.CurrentTable == null)
                return;

            int rowCount = args.CurrentTable.RowParams.Count;

            for (int i = args.AddCount; i > 0; i--)
            {
                // The condition rowCount > i keeps the previous index at 0 or above; when every
                // row in the table is new, the first row has no predecessor and is skipped.
                if (rowCount > i)
                {
                    RowItemParam currentRow = args.CurrentTable.RowParams[rowCount - i];
                    RowItemParam preRow = args.CurrentTable.RowParams[rowCount - i - 1];
                    UpdateRowData(currentRow, preRow);
                }
            }
        }

        /// <summary>
        /// This runs only for the Old_Calviria dial type and when the fleet size parameter
        /// (relation index 10) is present and not "1". Contact and subgroup tables are rebuilt from
        /// the relation entries with index 0, 2, 3 and 4.
        /// </summary>
        private void AppliedDeleteRowRule(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template = null)
        {
            PassivityBlock ownFleetCountGroupPb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock availablePb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            PassivityBlock routableFleetPb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock routableFleetLenPb = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            ParamBase currentFleetSizePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 10);
            ParamBase dialTypePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 11);/*拨号类型*/
            // The dial type is read again here from relation entry 11, separately from the value
            // parsed by the caller.
            if (dialTypePb == null || MPTDialExtend.AnalyzingDialRuleType(dialTypePb.Value) != DialRuleType.Old_Calviria)
                return;
            if (currentFleetSizePb == null || currentFleetSizePb.Value == "1")
                return;
            if (ownFleetCountGroupPb != null)
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, ownFleetCountGroupPb.BlockId, ownFleetCountGroupPb.ParamId);
            if (availablePb != null)
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, availablePb.BlockId, availablePb.ParamId);
            // The subgroup rebuild also uses the available block (entry 2) as a source, so all
            // three entries must be present.
            if (routableFleetPb != null && routableFleetLenPb != null && availablePb != null)
                MPTRuleHelper.Instance.UpdateSubGroup(template, routableFleetPb.BlockId, routableFleetPb.ParamId, routableFleetLenPb.ParamId, DialRuleType.Old_Calviria, availablePb.BlockId, availablePb.ParamId);
        }

        #endregion
        /// <summary>
        /// Reloads the template's scheme plan table through QueryMPT1343Scheme. It is called after
        /// every row add, insert, batch add or delete, before the dependent MPTRuleHelper updates.
        /// </summary>
        private void InitMPT1343(TemplateBase template)
        {
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);
        }

        /// <summary>
        /// Makes currentRow continue where preRow ends: base = previous base + previous length, and
        /// the length is copied from the previous row, both capped so the row ends by 8100. The
        /// fleet number is derived from the new base, and start number, call type and size are
        /// copied. A missing column in either row leaves currentRow as it was.
        /// </summary>
        private void UpdateRowData(RowItemParam currentRow, RowItemParam preRow)
        {
            if (currentRow == null || preRow == null)
                return;
            ParamBase fleetNumberPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = currentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = currentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypPb = currentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            ParamBase preFleetBasePb = preRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase preStartNumPb = preRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase preFleetLengthPb = preRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase preCallTypPb = preRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase preFleetSizePb = preRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            if (preFleetSizePb == null || preFleetBasePb == null || preFleetLengthPb == null || preStartNumPb == null || preCallTypPb == null)
                return;
            if (fleetNumberPb == null || fleetBasePb == null || startNumPb == null || fleetLengthPb == null || callTypPb == null || fleetSizePb == null)
                return;
            // If the previous row already reaches 8100, the new row is placed at 8100 with length
            // 0.
            if ((Convert.ToInt32(preFleetBasePb.Value) + Convert.ToInt32(preFleetLengthPb.Value)) >= _maxBaseValue)
            {
                fleetBasePb.SetRamValue(_maxBaseValue.ToString(), false);
                fleetLengthPb.SetRamValue("0", false);
            }
            else
            {
                fleetBasePb.Value = (Convert.ToInt32(preFleetBasePb.Value) + Convert.ToInt32(preFleetLengthPb.Value)).ToString();

                // Example: a previous base of 8000 with length 60 gives base 8060; since 8060 + 60
                // is at least 8100, the length becomes 40. A previous base of 100 with length 60
                // gives base 160 and length 60.
                if ((Convert.ToInt32(fleetBasePb.Value) + Convert.ToInt32(preFleetLengthPb.Value)) >= _maxBaseValue)
                {
                    fleetLengthPb.SetRamValue((_maxBaseValue - Convert.ToInt32(fleetBasePb.Value)).ToString(), false);
                }
                else
                {
                    fleetLengthPb.Value = preFleetLengthPb.Value;
                }
            }

            // Base 8060, for example, gives fleet number 6030.
            int fleetNum = Convert.ToInt32(fleetBasePb.Value) / 2 + 2000;
            fleetNumberPb.SetRamValue(fleetNum.ToString(), false);
            startNumPb.SetRamValue(preStartNumPb.Value, false);
            callTypPb.SetRamValue(preCallTypPb.Value, false);
            fleetSizePb.SetRamValue(preFleetSizePb.Value, false);
        }

        /// <summary>
        /// Snapshot of a row's six column values as strings, which the handlers use to read the
        /// neighbouring rows. It is null when the row is null or lacks any column, and the handlers
        /// then treat that side as having no neighbour.
        /// </summary>
        private MPT1343SchemeData GetMPT1343SchemeData(RowItemParam currentRow)
        {
            if (currentRow == null)
                return null;
            ParamBase fleetNumberPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetNumber);
            ParamBase fleetBasePb = currentRow.GetParamByParamId(_MPT1343Scheme_BaseID);
            ParamBase startNumPb = currentRow.GetParamByParamId(_MPT1343Scheme_StartNumber);
            ParamBase fleetLengthPb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetLength);
            ParamBase callTypPb = currentRow.GetParamByParamId(_MPT1343Scheme_CallType);
            ParamBase fleetSizePb = currentRow.GetParamByParamId(_MPT1343Scheme_FleetSize);
            if (fleetNumberPb == null || fleetBasePb == null || startNumPb == null || fleetLengthPb == null || callTypPb == null || fleetSizePb == null)
                return null;
            return new MPT1343SchemeData()
            {
                FleetNum = fleetNumberPb.Value,
                FleetBase = fleetBasePb.Value,
                FleetLength = fleetLengthPb.Value,
                FleetSize = fleetSizePb.Value,
                CallType = callTypPb.Value,
                StartNum = startNumPb.Value,
            };
        }

        /// <summary>
        /// 根据车队大小和呼叫类型返回最大车队总长度
        /// </summary>
        /// <param name="fleetSizePb">小车队还是大车队</param>
        /// <param name="fleetTypePb">单呼or 组呼</param>
        /// <returns>车队总长度</returns>
        private int GetFleetLengthMax(ParamBase fleetSizePb, ParamBase fleetTypePb)
        {
            // The default of 700 is returned when either param is null or the call type text
            // matches neither Private nor Group. Any size value other than BigFleet's text is
            // treated as small.
            int ret = _bigPrivateFleetLengthMax;
            if (fleetSizePb == null || fleetTypePb == null)
                return ret;
            if (fleetSizePb.Value == ((int)Special.FleetType.BigFleet).ToString())
            {
                if (fleetTypePb.Value == ((int)Special.CallType.Private).ToString())
                    ret = _bigPrivateFleetLengthMax;
                else if (fleetTypePb.Value == ((int)Special.CallType.Group).ToString())
                    ret = _bigGroupFleetLengthMax;
            }
            else
            {
                if (fleetTypePb.Value == ((int)Special.CallType.Private).ToString())
                    ret = _smallPrivateFleetLengthMax;
                else if (fleetTypePb.Value == ((int)Special.CallType.Group).ToString())
                    ret = _smallGroupFleetLengthMax;
            }
            return ret;
        }

        /// <summary>
        /// 根据车队大小和呼叫类型返回对应的起始号
        /// </summary>
        /// <param name="fleetSizePb">小车队还是大车队</param>
        /// <param name="fleetTypePb">单呼or 组呼</param>
        /// <returns>起始号</returns>
        private int GetStartNum(ParamBase fleetSizePb, ParamBase fleetTypePb)
        {
            // Same selection as in GetFleetLengthMax, with a default of 200 for a null param or an
            // unmatched call type; any size other than BigFleet counts as small.
            int ret = _bigPrivateStartNumMin;
            if (fleetTypePb == null || fleetSizePb == null)
                return ret;
            MPTDialExtend.AnalyzingDialIdType(fleetTypePb.Value);
            if (fleetSizePb.Value == ((int)Special.FleetType.BigFleet).ToString())
            {
                if (fleetTypePb.Value == ((int)Special.CallType.Private).ToString())
                    ret = _bigPrivateStartNumMin;
                else if (fleetTypePb.Value == ((int)Special.CallType.Group).ToString())
                    ret = _bigGroupStartNumMin;
            }
            else
            {
                if (fleetTypePb.Value == ((int)Special.CallType.Private).ToString())
                    ret = _smallPrivateStartNumMin;
                else if (fleetTypePb.Value == ((int)Special.CallType.Group).ToString())
                    ret = _smallGroupStartNumMin;
            }
            return ret;
        }
    }
}
