/*
 * Lazily creates one shared instance under a lock and collects the distinct type names shown in a
 * table's rows.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ParamControls.Helpers
{
    public class QueryFilterHelp
    {
        private static QueryFilterHelp _instance = null;
        private static object _thisLock = new object();

        public static QueryFilterHelp Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new QueryFilterHelp();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Appends to TypeNameList the UiValue of the rule's type parameter from each row, skipping
        /// values already present and keeping first-seen order: rows "A", "B", "A" into an empty
        /// list give ["A", "B"]. Nothing is added when the block has no complex rule or its
        /// TypeParamId is below 1.
        /// </summary>
        public void SetFilterType
            (
            int CurrentTableParamBlockID,
            List<string> TypeNameList,
            System.Collections.ObjectModel.ObservableCollection<RowItemParam> rowItems
            )
        {
            var complexRule = ComplexRelateAdapter.Instance.FindComplexRule(CurrentTableParamBlockID);
            if (complexRule == null) return;
            if (complexRule.TypeParamId < 1) return;
            foreach (RowItemParam callData in rowItems)
            {
                ParamBase paramBase = callData.GetParamByParamId(complexRule.TypeParamId);
                if (paramBase != null)
                {
                    if (!TypeNameList.Contains(paramBase.UiValue))
                        TypeNameList.Add(paramBase.UiValue);
                }
            }
        }
    }
}
