using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers.SimpleRule;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// 更新作用参数值
    /// </summary>
    public class UpdateRowValueHelper
    {
        #region singleton

        private static UpdateRowValueHelper _instance;
        public static UpdateRowValueHelper Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new UpdateRowValueHelper();
                }
                return _instance;
            }
        }

        private UpdateRowValueHelper()
        {
            // Each block maps to one parameter, for example 807 to 4125. A repeated pair would
            // push that parameter twice.
            _blockParamDic.Add(new System.Tuple<int, int>(807, 4125));
            _blockParamDic.Add(new System.Tuple<int, int>(808, 4146));
            _blockParamDic.Add(new System.Tuple<int, int>(809, 4169));
            _blockParamDic.Add(new System.Tuple<int, int>(810, 4194));

            _paramDefaultDic.Add(4125, "255");
            _paramDefaultDic.Add(4146, "255");
            _paramDefaultDic.Add(4169, "255");
            _paramDefaultDic.Add(4194, "255");
        }

        #endregion
        #region 字段

        //记录块与起作用参数的对应关系，Item1为块ID，Item2为参数ID
        private readonly List<System.Tuple<int, int>> _blockParamDic = new List<System.Tuple<int, int>>();
        private readonly Dictionary<int, string> _paramDefaultDic = new Dictionary<int, string>();

        #endregion

        #region 验证规则

        /// <summary>
        /// 当上游更新作用参数值【行内上游参数】
        /// </summary>
        /// <param name="template"></param>
        /// <param name="rowItem"></param>
        public void UpdateRowValue(TemplateBase template, RowItemParam rowItem)
        {
            if(template == null || rowItem == null) return;
            var relBlocks = _blockParamDic.Select(x => x.Item1).ToList();
            if(!relBlocks.Contains(rowItem.BlockID)) return;

            var result = _blockParamDic.Where(x => x.Item1 == rowItem.BlockID).Select(x => x.Item2).ToList();
            //发生改变的参数
            if(rowItem.BlockID == 810)
            {
                // For block 810, 4199 is pushed only when it differs from its default. It is added
                // after 4194, so it goes out second, and revert never resets it.
                var bradykineticValueParamId = 4199;
                var bradykineticValueParam = rowItem.GetParamByParamId(bradykineticValueParamId);
                if(bradykineticValueParam != null && bradykineticValueParam.Value != bradykineticValueParam.DefaultValue)
                {
                    result.Add(bradykineticValueParamId);
                }
            }

            foreach(var paramId in result)
            {
                var param = rowItem.GetParamByParamId(paramId);
                // A missing parameter ends the whole pass, so any ids after it in the list are not
                // pushed.
                if(param == null) return;
                // Update carries the parameter's current value.
                var targetArg = new RowValueChangedArgs(rowItem, paramId, param.Value, (TableParam)null, false, RowValueChangedOperate.Update);
                ComplexLinkService.Instance.TryAppliedLink(template, targetArg);
            }
        }

        /// <summary>
        /// 还原【行内上游参数】值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="rowItem"></param>
        public void RevertRowValue(TemplateBase template, RowItemParam rowItem)
        {
            if(template == null || rowItem == null) return;
            var relBlocks = _blockParamDic.Select(x => x.Item1).ToList();
            if(!relBlocks.Contains(rowItem.BlockID)) return;

            var result = _blockParamDic.Where(x => x.Item1 == rowItem.BlockID).Select(x => x.Item2).ToList();
            foreach(var paramId in result)
            {
                var param = rowItem.GetParamByParamId(paramId);
                // The indexer throws for an id with no default, so every parameter id in the block
                // list needs an entry here.
                var defaultValue = _paramDefaultDic[paramId];
                if(param == null || defaultValue == null) return;
                var oldValue = param.Value;
                // The old value is captured first so the Revert args carry the value being
                // replaced, not the default.
                param.Value = defaultValue;
                var targetArg = new RowValueChangedArgs(rowItem, paramId, oldValue, (TableParam)null, false, RowValueChangedOperate.Revert);
                ComplexLinkService.Instance.TryAppliedLink(template, targetArg);
            }
        }

        public void RevertRowsValue(TemplateBase template, List<RowItemParam> rowItems)
        {
            if(template == null || rowItems == null || !rowItems.Any()) return;
            // Each row is reverted on its own. A null row or one from another block is skipped
            // inside.
            rowItems.ForEach(row => RevertRowValue(template, row));
        }

        #endregion

    }
}
