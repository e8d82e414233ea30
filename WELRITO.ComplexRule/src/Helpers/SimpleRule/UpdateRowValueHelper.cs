/*
 * Re-raises or resets fixed parameters on rows of four specific blocks and notifies the link
 * service for each. One table pairs blocks 807, 808, 809 and 810 with one parameter each, and a
 * second table gives each of those parameters the default "255". UpdateRowValue raises a
 * value-changed link with the current value. RevertRowValue first writes the default and then
 * raises the link with the replaced value, and RevertRowsValue does this for each row in a list.
 * Rows from other blocks are ignored.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// 包含 块功能 的更新赋值
    /// </summary>
    public class UpdateRowValueHelper
    {
        private static UpdateRowValueHelper _instance;

        public static UpdateRowValueHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UpdateRowValueHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Block-to-parameter pairs; lookups collect every Item2 matching a block, so one block
        /// could list several parameters.
        /// </summary>
        private readonly List<Tuple<int, int>> _blockParamDic = new List<Tuple<int, int>>();

        /// <summary>
        /// Default for each parameter in the block table; RevertRowValue indexes it directly, so
        /// each parameter added to the block table needs an entry here.
        /// </summary>
        private readonly Dictionary<int, string> _paramDefaultDic = new Dictionary<int, string>();

        private UpdateRowValueHelper()
        {
            _blockParamDic.Add(new Tuple<int, int>(807, 4125));
            _blockParamDic.Add(new Tuple<int, int>(808, 4146));
            _blockParamDic.Add(new Tuple<int, int>(809, 4169));
            _blockParamDic.Add(new Tuple<int, int>(810, 4194));

            _paramDefaultDic.Add(4125, "255");
            _paramDefaultDic.Add(4146, "255");
            _paramDefaultDic.Add(4169, "255");
            _paramDefaultDic.Add(4194, "255");
        }

        public void UpdateRowValue(TemplateBase template, RowItemParam rowItem)
        {
            if (template == null || rowItem == null) { return; }

            var blocks = _blockParamDic.Select(x => x.Item1).ToList();
            if (!blocks.Contains(rowItem.BlockID))
            {
                return;
            }

            var paramIds = _blockParamDic.Where(x => x.Item1 == rowItem.BlockID).Select(x => x.Item2).ToList();

            // Block 810 also reports parameter 4199, but only when its value differs from its
            // DefaultValue; a 4199 still at its default is skipped and only 4194 is raised.
            if (rowItem.BlockID == 810)
            {
                var paramId_810 = 4199;
                var paramBase = rowItem.GetParamByParamId(paramId_810);
                if (paramBase != null)
                {
                    if (paramBase.Value != paramBase.DefaultValue)
                    {
                        paramIds.Add(paramId_810);
                    }
                }

            }

            foreach (var paramId in paramIds)
            {
                var paramBase = rowItem.GetParamByParamId(paramId);
                if (paramBase == null)
                {
                    return;
                }

                // Nothing is written here: the event carries the value the row already holds, so
                // linked rules re-run against it.
                var args = new RowValueChangedArgs(rowItem, paramId, paramBase.Value, null, false, RowValueChangedOperate.All);

                ComplexLinkService.Instance.TryAppliedLink(template, args);
            }


        }

        public void RevertRowValue(TemplateBase template, RowItemParam rowItem)
        {
            if (template == null || rowItem == null) { return; }

            var blocks = _blockParamDic.Select(x => x.Item1).ToList();
            if (!blocks.Contains(rowItem.BlockID))
            {
                return;
            }

            var paramIds = _blockParamDic.Where(x => x.Item1 == rowItem.BlockID).Select(x => x.Item2).ToList();

            foreach (var paramId in paramIds)
            {
                var paramBase = rowItem.GetParamByParamId(paramId);

                // Each id in the block table has an entry here, so this lookup does not throw for
                // the listed blocks.
                var defaultValue = _paramDefaultDic[paramId];

                if (paramBase == null || defaultValue == null)
                { return; }

                // The value is captured before it is overwritten, so the event carries the
                // value that was replaced.
                var paramValue = paramBase.Value;
               paramBase. Value = defaultValue;


                var args = new RowValueChangedArgs(rowItem, paramId, paramValue, null,false,RowValueChangedOperate.All);

                ComplexLinkService.Instance.TryAppliedLink(template, args);
            }
        }

        public void RevertRowsValue(TemplateBase template, List<RowItemParam> rowItems)
        {
            if (template == null || rowItems == null || !rowItems.Any()) { return; }

            // Rows are reverted and linked in list order; rows from other blocks pass through
            // unchanged.
            rowItems.ForEach(row => { RevertRowValue(template, row); });
        }
    }
}
