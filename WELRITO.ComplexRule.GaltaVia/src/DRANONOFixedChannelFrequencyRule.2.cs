/*
 * Keeps a fixed-channel frequency and its related parameters consistent when one of them is edited
 * in a table row. Each parameter's role is found by its Index in the relation's
 * InitiativeParamCollection (0 frequency, 1 direction, 2 duplex spacing, 3 to 5 the split
 * frequency parts, 6 and 7 channel number and step). AppliedPassivityParamRule dispatches on that
 * Index. An edit to the frequency goes to FrequencyChangedRule, which splits the value into parts
 * and writes them back. Any other edit goes to ParamBaseValueChangedRule, which derives the paired
 * frequency and range-checks it; a non-null result means the edit is rejected and gets reverted or
 * reset with a warning. AppliedPassivityBlockRule sets the UI type on first load and disables the
 * passive block's parameters until CalculateRulePattern stores a relation.
 */
using System;
using WELRITO.Config;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class DRANONOFixedChannelFrequencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set by CalculateRulePattern; once non-null, AppliedPassivityBlockRule returns null right
        /// after its first-load step and disables nothing.
        /// </summary>
        ComplexLink _relation;
        /// <summary>
        /// Parameter of the current row last seen changing by CalculateRowItemRulePattern; kept as
        /// is when the args or row are null.
        /// </summary>
        ParamBase changedPb;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BsDranono;
        }

        public override int GetLinkType()
        {
            return 4014;
        }

        public override void CalculateRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            _relation = relation;
        }

        public override void CalculateRowItemRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.RowValueChangedArgs e)
        {
            if (e == null || e.CurrentRow == null)
            {
                return;
            }
            changedPb = e.CurrentRow.GetParamByParamId(e.ParamId);
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {

            // A template is required because the range checks read template.ModelNumber.
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
                passivityParamBases == null || !passivityParamBases.Any() ||
                relation == null || template == null)
            {
                return null;
            }

            // Only row edits are handled; any other kind of args yields null.
            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;

            // The changed parameter's relation entry gives its role Index, which selects the
            // branch below.
            var inItiateParam = relation.InitiativeParamCollection.FirstOrDefault(p => p.ParamId == rowValueChangedArgs.ParamId);
            if (inItiateParam == null)
                return null;

            var changedParamBases = rowValueChangedArgs.CurrentRow.GetParamByParamId(rowValueChangedArgs.ParamId);

            if (changedParamBases == null)
                return null;

            ICollection<ParamBase> _passivityParamBases = null;
            if (inItiateParam.Index == 0)
            {
                _passivityParamBases = FrequencyChangedRule(initiativeParamBases, relation, rowValueChangedArgs, template);
            }
            else if (inItiateParam.Index > 0)
            {
                _passivityParamBases = ParamBaseValueChangedRule(initiativeParamBases, relation, inItiateParam.Index, template);

                // A non-null result means the derived frequency failed the range or same-band
                // check, so the edit is undone or reset according to which parameter changed.
                if (_passivityParamBases != null)
                {
                    switch (inItiateParam.Index)
                    {
                        case 1:
                            // Reverts the direction toggle: "1" becomes "0", and any other value
                            // becomes "1".
                            changedParamBases.Value = changedParamBases.Value == "1" ? "0" : "1";
                            OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("InSameFreqBand"), MessageTypeEnum.Warning));
                            break;
                        case 2:
                            // The duplex spacing is forced to the fixed value "2", which is then
                            // checked again on a later edit.
                            changedParamBases.Value = "2";
                            initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId).SetValidateResult(ErrorTypeEnum.Normal);//必须同步iniatateParam中的参数，不然为red
                            break;
                        case 6://超出范围
                        case 7://超出范围
                            // Channel number or step is reset to its default, and a warning
                            // reports the frequency parameter as out of range.
                            changedParamBases.Value = changedParamBases.DefaultValue;
                            int fre = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                            var freInitiateParam = initiativeParamBases.FirstOrDefault(x => x.Id == fre);
                            ValidateResult validateResult = new ValidateResult();
                            validateResult.ErrorType = ErrorTypeEnum.OutOfRange;

                            // The alias is chosen by LanguageSetting.CurrentLanguage, where 0
                            // picks AliasCn; FrequencyChangedRule uses
                            // LanguagePackage.CurrentLanguageType instead.
                            var errorString = validateResult.ErrorTypeString;

                            //发布错误
                            string message = string.Format("{0} {1}", LanguageSetting.CurrentLanguage == 0 ? freInitiateParam.AliasCn : freInitiateParam.AliasEn, errorString);

                            OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Warning));
                            break;
                    }


                }
            }

            // Only reached for a non-zero Index that passed the checks, because
            // FrequencyChangedRule always returns a list; the edit then stands alone.
            if (_passivityParamBases == null)
            {
                _passivityParamBases = new List<ParamBase>();
                _passivityParamBases.Add(changedParamBases);
                // On AutoSync the row's frequency parameter has both its validate result and UI
                // error cleared.
                if (args != null && args.Source == UpdateSource.AutoSync)
                {
                    RowValueChangedArgs arg = args as RowValueChangedArgs;
                    var freqParam = arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
                    freqParam.SetValidateResult(ErrorTypeEnum.Normal);
                    freqParam.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
                }
            }
            return _passivityParamBases;
        }

        /// <summary>
        /// Validates a new frequency, then splits its UiValue into a 100-unit base, a count of
        /// 0.025 steps and one of four sub-offsets. It writes these to the parameters with Index 4,
        /// 3 and 5, or reverts the frequency and returns just it.
        /// </summary>
        private ICollection<ParamBase> FrequencyChangedRule(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, RowValueChangedArgs rowValueChangedArgs, TemplateBase template)
        {

            // The frequency is taken from the current row, not from initiativeParamBases.
            var proParam = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);

            double proParamValue = double.Parse(proParam.Value);
            // Index 0 enables the out-of-range check on the derived frequency as well as the
            // same-band check.
            var proParamRange = ParamBaseValueChangedRule(initiativeParamBases, relation, 0, template);
            
            if (proParamRange != null)
            {
                OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("OutOfRange"), MessageTypeEnum.Warning));
                // The frequency Value is replaced with the args' ChangedValue, and only that
                // parameter is returned.
                proParam.Value = rowValueChangedArgs.ChangedValue;
                return new List<ParamBase>() { proParam };
            }

            double upValue = double.Parse(proParam.UiValue);

            // Truncates to whole hundreds: 1825.00625 gives 18.
            int integerBase = (int)(upValue / 100);//E.g. 1825 ==》18 （100M为一个段）

            int offsetBase = -1;
            double ramValue = -1;
            // Each sub-offset is tried in turn, and the first one that leaves the remainder on the
            // 0.025 grid wins. ramValue keeps that offset because the loop breaks right after
            // GetOffset sets it.
            for (int index = 0; index <= 3; index++)
            {
                //RAM:0对应Offset：0；1对应Offset：0.00625；2对应Offset：-0.00625；3对应Offset：0.0125
                //计算的值必须是0.025的倍数

                //计算小于100M的值，如 1825计算后等于 25
                double offsetBaseVal = (upValue - integerBase * 100 - GetOffset(index, out ramValue)) / 0.025;

                // Comparing at 6 decimals absorbs floating error. For 1825.00625, index 0 gives
                // 1000.25 (rejected) and index 1 gives (25.00625 - 0.00625) / 0.025 = 1000
                // (accepted).
                if (Math.Round(offsetBaseVal, 6) == Convert.ToInt32(Math.Round(offsetBaseVal)))
                {
                    offsetBase = index;
                    break;
                }
            }

            ParamBase offsetBaseParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);

            // No sub-offset fits, for example at 1825.01: the four tries give 1000.4, 1000.15,
            // 1000.65 and 999.9. The frequency is then reverted with an OverMax warning naming the
            // Index 5 parameter.
            if (offsetBase < 0)
            {

                string errorString = string.Format("{0}{1}", LanguagePackage.CurrentLanguageType == "zh-CN" ? offsetBaseParam.AliasCn : offsetBaseParam.AliasEn, LanguagePackage.FindKey("OverMax"));

                //发布错误
                OnMessageHandler(new MessageEventArgs(errorString, MessageTypeEnum.Warning));
                proParam.Value = rowValueChangedArgs.ChangedValue;
                return new List<ParamBase>() { proParam };
            }

            else
            {
                ParamBase ramParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);

                ParamBase dpxParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);

                // Snaps to the nearest step. For 1825.00625 this gives 1000 steps, and Value
                // becomes (1800 + 25 + 0.00625) * 10^6 = 1825006250, so Value is UiValue scaled by
                // 10^6.
                int spacingOffset = (int)Math.Round((upValue - integerBase * 100 - ramValue) / 0.025);
                proParam.Value = ((integerBase * 100 + spacingOffset * 0.025 + ramValue) * Math.Pow(10, 6)).ToString();

                // The duplex spacing range is recomputed through DuplexSpacingRule only when the
                // base differs from the stored one.
                if (integerBase.ToString() != dpxParamBase.Value)
                {
                    DuplexSpacingRule duplexSpacingRule = new DuplexSpacingRule();
                    var range = duplexSpacingRule.GetUIValue(integerBase);

                    var duplexSpacingParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
                    if (duplexSpacingParamId != null)
                    {
                        var duplexSpacingParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == duplexSpacingParamId.ParamId);
                        duplexSpacingParamBase.SetRange(range);
                    }
                }
                // The base is written only after the comparison above, so that comparison sees the
                // old value.
                dpxParamBase.SetUIValue(integerBase.ToString());

                // The Index 3 parameter gets the step count, and the Index 5 parameter gets the
                // chosen sub-offset index from 0 to 3.
                ramParamBase.Value = spacingOffset.ToString();
                offsetBaseParam.Value = offsetBase.ToString();

                // The whole initiative collection is returned so that every rewritten part is
                // applied.
                return initiativeParamBases;
            }
        }

        /// <summary>
        /// Derives the paired frequency from the current frequency, direction and duplex spacing,
        /// with an optional channel shift, and range-checks it. Returns null when it passes or when
        /// the Index 0, 1 or 2 entries or their parameters are missing. Otherwise returns a list
        /// holding the parameter at the given index.
        /// </summary>
        private ICollection<ParamBase> ParamBaseValueChangedRule(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, int index, TemplateBase template = null)
        {
            var freqParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            if (freqParamId == null)
                return null;

            var freqParam = initiativeParamBases.FirstOrDefault(x => x.Id == freqParamId.ParamId);
            if (freqParam == null)
                return null;

            // Value is in the same scale as the Min and Max * 10^6 limits used by IsCorrectRange.
            var curfreqValue = double.Parse(freqParam.Value);

            var reverseParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1);
            if (reverseParamId == null)
                return null;

            var reverseParam = initiativeParamBases.FirstOrDefault(x => x.Id == reverseParamId.ParamId);
            if (reverseParam == null)
                return null;

            var duplexSpacingParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
            if (duplexSpacingParamId == null)
                return null;

            //双工间隔单位：MHz
            var duplexSpacingParam = initiativeParamBases.FirstOrDefault(x => x.Id == duplexSpacingParamId.ParamId);

            int spaceValue = 0;

            // Spacing value "7" takes the spacing from parameter 52 of block 35 instead of from
            // UiValue.
            if (duplexSpacingParam.Value == "7")
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(35, template);
                var bwParam = blockData.Params.FirstOrDefault(x => x.Id == 52);

                if (bwParam != null)
                {
                    spaceValue = int.Parse(bwParam.Value) * 1000;//转为KHz
                }

            }
            else
            {
                // UiValue is scaled by 10^6 and truncated to int; for example 190 gives 190000000.
                spaceValue = (int)(Convert.ToDouble(duplexSpacingParam.UiValue) * Math.Pow(10, 6));
            }

            double recFre = 0;
            // Direction "1" puts the paired frequency above the current one; any other value puts
            // it below.
            recFre = reverseParam.Value == "1" ? curfreqValue + spaceValue : curfreqValue - spaceValue;

            //通过信道计算出频率
            var channelNumParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6);
            ParamBase channelNumParamBase = null;
            if (channelNumParamId != null)
            {
                channelNumParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == channelNumParamId.ParamId);
            }

            var channelStepParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7);
            ParamBase channelStepParamBase = null;
            if (channelStepParamId != null)
            {
                channelStepParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == channelStepParamId.ParamId);
            }

            // The channel shift is (number - 1) * step * 0.025 * 10^6, applied to the current
            // frequency for direction "0" and to the paired one otherwise. Number 3 with step 2
            // adds 100000, and channel 1 adds nothing.
            if (channelNumParamBase != null && channelStepParamBase != null)
            {
                if (reverseParam.Value == "0")
                {
                    curfreqValue = curfreqValue + (double.Parse(channelNumParamBase.Value) - 1) * double.Parse(channelStepParamBase.Value) * 0.025 * Math.Pow(10, 6);
                }
                else
                {
                    double v = recFre + (double.Parse(channelNumParamBase.Value) - 1) * double.Parse(channelStepParamBase.Value) * 0.025 * Math.Pow(10, 6);
                    recFre = v;
                }
            }

            // The range check runs for every call, but it only decides the result when the
            // frequency itself (index 0) changed.
            if (!IsCorrectRange(template.ModelNumber, recFre, freqParam) && index == 0)
            {
                var param = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == index).ParamId);
                if (param != null)
                {
                    param.UIValidateResult.ErrorType = ErrorTypeEnum.OutOfRange;
                    return new List<ParamBase>() { param };
                }

                
            }

            //判断频点是否在同一个频带内
            if (!IsInSameFreqBand(template.ModelNumber, recFre, curfreqValue, freqParam))
            {
                // Both the paired and the current frequency must pass IsCorrectRange. Otherwise
                // the parameter at the given index is returned, which may be null if no parameter
                // has that id.
                List<ParamBase> passibity = new List<ParamBase>();
                passibity.Add(initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == index).ParamId));
                return passibity;
            }
            return null;
        }

        /// <summary>
        /// On first load (null args with a template) the frequency parameter gets the fixed-channel
        /// UI type. Afterwards every parameter listed in PassivityBlockCollection is disabled in
        /// the first passive block's template and in all its rows.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {

            if (args == null && template != null)//首先加载
            {
                var inItiateParam = relation.InitiativeParamCollection.FirstOrDefault();
                var blockData = BlockDataFactory.Instance.FindBlockData(inItiateParam.BlockId, template);
                // Only compound and log tables get the UI type, in their data template and in each
                // existing row.
                if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.CompoundTable || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.LogTable)
                {
                    blockData.Table.DataTemplate.GetParamByParamId(inItiateParam.ParamId).SetUiType(ParamUiType.DRANONOFixedChannelFrequency);

                    foreach (RowItemParam item in blockData.Table.RowParams)
                    {
                        item.GetParamByParamId(inItiateParam.ParamId).SetUiType(ParamUiType.DRANONOFixedChannelFrequency);
                    }
                }
            }

            // A relation stored by CalculateRulePattern skips the disabling.
            if (_relation != null ||
              initiativeParamBases == null || passivityBlockDatas == null ||
              relation == null || !initiativeParamBases.Any() ||
              !passivityBlockDatas.Any())
            {
                return null;
            }
            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault();
            if (passivityBlockData == null || passivityBlockData.Table == null)
            {
                return null;
            }

            List<int> list = new List<int>();
            // Entries are looked up by Index 0 to Count-1. A missing index makes FirstOrDefault
            // return null, and reading ParamId on it throws.
            for (int i = 0; i < relation.PassivityBlockCollection.Count; i++)
            {
                list.Add(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == i).ParamId);
            }

            // Parameters shared by the whole table are disabled first, then the same ids in each
            // row.
            List<ParamBase> pbList = passivityBlockData.Table.DataTemplate.GetParamList();//公参
            pbList.ForEach(x => { if (list.Contains(x.Id)) { x.Enable = false; } });
            if (passivityBlockData.Table.RowParams != null && passivityBlockData.Table.RowParams.Count > 0)
            {
                passivityBlockData.Table.RowParams.ToList().ForEach(x => { list.ForEach(y => x.GetParamByParamId(y).Enable = false); });
            }
            return passivityBlockDatas;
        }

        /// <summary>
        ///检查发射频点是否在同一个频带内
        /// </summary>
        /// <param name="modelNumber">3151,3151E,3155E</param>
        /// <param name="upFreq">发射</param>
        /// <param name="downFreq">接收</param>
        /// <returns>发射和接收频点都在范围内 true</returns>
        private bool IsInSameFreqBand(string modelNumber, double upFreq, double downFreq, ParamBase Fre)
        {
            // A blank model number always yields false, so every non-frequency edit is rejected
            // for such templates.
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                bool a = IsCorrectRange(modelNumber, upFreq, Fre);
                bool b = IsCorrectRange(modelNumber, downFreq, Fre);

                if (a)
                {
                    if (b)
                        return true;
                }

            }
            return false;
        }
        private bool IsCorrectRange(string modelNumber, double freqValue, ParamBase freParam)
        {
            int maxH, minH;
            maxH = 0;
            minH = 0;
            bool isCorrect = true;
            bool isCorrectFlag = false;

            // Above 800 in UiValue, the frequency must fall inside at least one of the extra
            // ranges from GetRamRanges, compared without scaling. Otherwise isCorrect starts as
            // false.
            if (freParam.IncreaseRangeDatas != null && double.Parse(freParam.UiValue) > 800)//4G加范围
            {
                List<IncreaseRangeBase> rangelist = freParam.IncreaseRangeDatas.GetRamRanges();
                foreach (var item in rangelist)
                {
                    maxH = int.Parse(item.Max.Value.ToString());
                    minH = int.Parse(item.Min.Value.ToString());
                    if (IsCorrectFre(freqValue, maxH, minH))
                    {
                        isCorrectFlag = true;
                        break;
                    }
                }
                if (isCorrectFlag)
                {
                    isCorrect = true;
                }
                else
                {
                    isCorrect = false;
                }
            }

            // The model's band limits in MHz are checked, then the parameter's own Min and Max in
            // MHz, scaled to Hz. Each check can only clear isCorrect, never set it.
            if (ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref minH, ref maxH)
                && (freqValue < minH * 1000000.0 || freqValue > maxH * 1000000.0))
            {
                isCorrect = false;
            }
            // The parameter limits are int products, so Max times 10^6 must fit in an int.
            maxH = Convert.ToInt32(freParam.Max.ToString()) * 1000000;
            minH = Convert.ToInt32(freParam.Min.ToString()) * 1000000;
            if (freqValue < minH || freqValue > maxH)
            {
                isCorrect = false;
            }
            return isCorrect;
        }
        private bool IsCorrectFre(double freqValue, int max, int min)
        {
            if (freqValue < min || freqValue > max)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps indexes 0 to 3 to the offsets 0, 0.00625, -0.00625 and 0.0125; any other index
        /// gives -1. The out value always equals the return value.
        /// </summary>
        private double GetOffset(int val, out double ramValue)
        {
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return 0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
                default:
                    ramValue = -1;
                    return -1;
            }
        }
    }
}
