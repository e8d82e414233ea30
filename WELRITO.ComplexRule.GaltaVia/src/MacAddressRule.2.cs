/*
 * Normalises a MAC address parameter and sets up MAC input in a table block. The parameter rule
 * upper-cases the value of the initiative parameter at index 0 and returns only that parameter.
 * The block rule runs only at parse time (null args) and finds the passive block at index 0. In
 * that block's table template and in every row, the first parameter the relation lists for that
 * table becomes a text field limited to the MAC pattern, with input-method switching off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// MAC地址联动规则
    /// </summary>
    [Export(typeof(IComplexRule))]
    public class MacAddressRule : ComlpexRuleBase
    {
        /// <summary>
        /// The pattern is six colon-separated pairs of hex digits in either case, e.g.
        /// "0a:1B:2c:3D:4e:5F". It is anchored at both ends, so the whole value must match.
        /// </summary>
        private const string _regexString = "^([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}$";

        private const bool _canChangeInputMethod = false;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.小屏手机;
        }

        public override int GetLinkType()
        {
            return 1005;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (null == template)
            {
                return null;
            }

            var initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            // Lowercase hex such as "0a:1b" is stored as "0A:1B". The write happens on every call,
            // even when the value is already upper case.
            initiativeParam.SetRamValue(initiativeParam.Value.ToUpper(), false);
            return new List<ParamBase> { initiativeParam };
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityBlockDatas || null == relation || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            if (null != args)
            {
                return null;
            }

            var passivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (null != passivityBlock)
            {
                var passivityBlockData = passivityBlockDatas.Where(x => x.ID == passivityBlock.BlockId).FirstOrDefault();
                if (null != passivityBlockData && null != passivityBlockData.Table)
                {
                    // Parameter ids come from every relation entry whose BlockId equals the
                    // table's BlockID. The query is lazy and is re-run for each Contains check
                    // below.
                    var tableData = relation.PassivityBlockCollection.Where(a => a.BlockId == passivityBlockData.Table.BlockID);
                    var paramId = tableData.Select(a => a.ParamId);
                    var paramass = passivityBlockData.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id)).FirstOrDefault();
                    if (null != paramass)
                    {
                        paramass.SetUiType(ParamUiType.Text);
                        paramass.RegexString = _regexString;
                        paramass.CanChangeInputMethod = _canChangeInputMethod;
                    }

                    // Each row carries its own parameter list, so the text type, pattern and
                    // input-method setting are applied row by row. Rows with no matching id are
                    // skipped.
                    passivityBlockData.Table.RowParams.ToList().ForEach(a =>
                    {
                        var paramRow = a.GetParamList().Where(b => paramId.Contains(b.Id)).FirstOrDefault();
                        if (null != paramRow)
                        {
                            paramRow.SetUiType(ParamUiType.Text);
                            paramRow.RegexString = _regexString;
                            paramRow.CanChangeInputMethod = _canChangeInputMethod;
                        }
                    });
                }
            }

            return passivityBlockDatas;
        }
    }
}
