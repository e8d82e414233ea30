/*
 * Before a row is added, checks whether the template's values for parameters flagged IsDuplication
 * already occur in existing rows, and if so asks the user whether to continue.
 */
using DotNet.Language;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WELRITO.ParamControls.Helpers
{
    public class SpecialHelper
    {
        /// <summary>
        /// Returns false for a null table or a declined prompt. Returns true when there are no
        /// rows, no flagged parameters, no clash, or the user presses OK.
        /// </summary>
        public static bool CheckDuplicateWhenAddRow(WELRITO.Data.BusinessData.TableParam table)
        {
            if (table == null) return false;
            if (!table.RowParams.Any()) return true;
            var specialParams = table.DataTemplate.GetParamList().Where(p => p.IsDuplication).ToList();
            if (specialParams == null || !specialParams.Any()) return true;
            // One sorted set per distinct flagged parameter Id holds every value seen for it
            // across the existing rows.
            Dictionary<int, SortedSet<string>> values = new Dictionary<int, SortedSet<string>>();
            var paramIds = specialParams.Select(p => p.Id).Distinct().ToList();
            paramIds.ForEach(p => values.Add(p, new SortedSet<string>()));
            foreach(var row in table.RowParams)
            {
                foreach(var paramId in paramIds)
                {
                    var param = row.GetParamByParamId(paramId);
                    if (param != null)
                    {
                        if (!values[paramId].Contains(param.Value))
                        {
                            values[paramId].Add(param.Value);
                        }
                    }
                }
            }
            List<string> rownames = new List<string>();
            foreach (var p in specialParams)
            {
                // The template's own current Value is the candidate: if it is "7" and any row
                // already holds "7" for that Id, the alias is listed.
                if (values.ContainsKey(p.Id) && values[p.Id].Contains(p.Value))
                {
                    if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                    {
                        rownames.Add(p.AliasCn);
                    }
                    else
                    {
                        rownames.Add(p.AliasEn);
                    }
                }
            }
            if (!rownames.Any()) return true;
            string msg = string.Empty;
            // Each alias is prefixed by a space before the localized question is appended.
            rownames.ForEach(p => msg = msg + " " + p);
            msg = msg + LanguagePackage.FindKey("DataDuplicateAndContinueAdd");
            string caption = LanguagePackage.FindKey("Warning");
            CMessageBoxResult result = CMessageBox.Show(msg, caption, CMessageBoxButton.OKCancel, false);
            if(CMessageBoxResult.OK != result)
            {
                return false;
            }
                
            return true;
        }
    }
}
