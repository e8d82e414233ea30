/*
 * Keeps a TDMA switch and two dependent fields, a color code and a TX timeout, consistent within
 * each row of one block table. The entry point resolves the three parameter configs by index and
 * finds the TDMA block. With no event, it refreshes every row plus the table's data template. On a
 * row-value change it refreshes only the edited row. In each row the TDMA value picks one of two
 * sets of ranges, and current values outside the narrower set are clamped.
 */
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule.LinkRule.PDC
{
    class TDMAColorCodeTXTimeoutRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9022;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases is null || passivityParamBases is null || relation is null || (!initiativeParamBases.Any()) || (!passivityParamBases.Any()))
                return null;
            //如果事件非空且不为行值更改类型，返回null
            if (!(args is null) && !(args is CommonBase.BaseDefine.RowValueChangedArgs))
                return null;
            // Initiative index 0 is the TDMA switch; passive indexes 0 and 1 are the color code
            // and the TX timeout, the order UpdataRowData expects.
            InitiativeParam TDMAConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam ColorCodeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam TXTimeoutConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            #region 配置错误
            BlockData dataTDMA = TDMAConfig is null ? null : BlockDataFactory.Instance.FindBlockData(TDMAConfig.BlockId, template);

            //当出现这些情况时，说明配置文件错误或者空间分配错误。
            if ((TDMAConfig is null) || (ColorCodeConfig is null) || (TXTimeoutConfig is null) || (dataTDMA is null) || (dataTDMA.Table is null)
                || (dataTDMA.Table.DataTemplate is null))
                return null;
            #endregion

            if (args is null)
            {
                // The data template is updated along with the existing rows, so it carries the
                // same ranges they do.
                new List<RowItemParam>(dataTDMA.Table.RowParams) { dataTDMA.Table.DataTemplate }.ForEach(x => UpdataRowData(x, TDMAConfig, ColorCodeConfig, TXTimeoutConfig));
            }
            if (args is CommonBase.BaseDefine.RowValueChangedArgs)
            {
                UpdataRowData((args as CommonBase.BaseDefine.RowValueChangedArgs).CurrentRow,
                  TDMAConfig, ColorCodeConfig, TXTimeoutConfig);
            }


            // The passive collection is returned as passed in; all changes are made directly on
            // the row parameters.
            return passivityParamBases;
        }

        private void UpdataRowData(RowItemParam row, InitiativeParam TDMAConfig, PassivityParam ColorCodeConfig, PassivityParam TXTimeoutConfig)
        {
            ParamBase TDMA = row.GetParamByParamId(TDMAConfig.ParamId);
            ParamBase ColorCode = row.GetParamByParamId(ColorCodeConfig.ParamId);
            ParamBase TxTimeout = row.GetParamByParamId(TXTimeoutConfig.ParamId);
            // A row lacking any of the three parameters is left unchanged.
            if ((TDMA is null) || (ColorCode is null) || (TxTimeout is null))
            {
                return;
            }
            // TDMA value "0" selects the wide ranges: color code 0 to 15, and a timeout stored as
            // 3 to 99 and shown as 15 to 495. Stored 0 is also offered as an unlimited option,
            // labelled in the current language.
            if (TDMA.Value == "0")
            {
                ColorCode.SetRange(new List<string>() { "RAM:[0,15],UI:[0,15], Step:1" }, true);
                string[] range;
                if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                {
                    range = new string[] { "RAM:[3,99],UI:[15,495],Step:1", "RAM:0,UI:无限制" };
                }
                else
                {
                    range = new string[] { "RAM:[3,99],UI:[15,495],Step:1", "RAM:0,UI:Infinite" };
                }
                TxTimeout.SetRange(range, false);
                TxTimeout.SetUiType(ParamUiType.RangeOrMinus);
            }
            else
            {
                // Any other TDMA value narrows the color code to 0 to 14, so a stored 15 is pulled
                // down to 14.
                ColorCode.SetRange(new List<string>() { "RAM:[0,14],UI:[0,14], Step:1" }, true);
                if (ColorCode.Value == "15")
                {
                    ColorCode.Value = "14";
                }
                string[] range;
                if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                {
                    range = new string[] { "RAM:[3,12],UI:[15,60],Step:1", "RAM:0,UI:无限制" };
                }
                else
                {
                    range = new string[] { "RAM:[3,12],UI:[15,60],Step:1", "RAM:0,UI:Infinite" };
                }
                // The timeout narrows to stored 3 to 12, shown as 15 to 60, and 0 still means
                // unlimited.
                TxTimeout.SetRange(range, true);
                TxTimeout.SetUiType(ParamUiType.RangeOrMinus);
                // The value must be integer text for int.Parse. Only values above 12 change, e.g.
                // stored 40 becomes 12, while 0 (unlimited) and 3 to 12 are kept.
                if (int.Parse(TxTimeout.Value) > 12)
                {
                    TxTimeout.Value = "12";
                }
            }
        }
    }
}
