/*
 * Validates parameter data before a save by walking ParamStores, then their ProductFiles, then
 * each file's plain parameters, tables and 2D table. Each level returns the first failing
 * TemplateSaveResult at once, so only one error message ever comes back, and the walk order
 * decides which one it is. Invisible parameters and the IDs in NotCheckPbs are skipped. When
 * nothing fails, the default success result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;

namespace WELRITO.Archives
{
    public static class TempalateHelper
    {
        /// <summary>
        /// A template with null ParamStores counts as a success.
        /// </summary>
        public static TemplateSaveResult CheckParamBase(this TemplateBase template)
        {
            if (template.ParamStores != null)
            {
                return CheckParamStores(template.ParamStores);
            }
            return new TemplateSaveResult();
        }

        /// <summary>
        /// 不检查的参数ID
        /// </summary>
        static HashSet<int> NotCheckPbs = new HashSet<int>
        {
            6148,
            6149,
            6150,
        };

        /// <summary>
        /// Returns a failure carrying a message when either the parameter's own validation or its
        /// UI validation reports an error.
        /// </summary>
        private static TemplateSaveResult CheckPB(this ParamBase item)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (item == null) return result;
            var uiValue = "";
            ValidateResult uiResult = new ValidateResult();
            // The UI result is taken only from a visible, non-deleted parameter; otherwise
            // uiResult stays a newly constructed ValidateResult.
            if (item.Visiable && !item.IsDeleted)
            {
                uiValue = item.UiValue;
                uiResult = item.UIValidateResult;
            }

            ValidateResult valResult = item.ValidationResult;
            if (valResult.IsCorrect == false || uiResult.IsCorrect == false)
            {
                // When both checks fail, the UI error text is the one reported.
                string desc = uiResult.IsCorrect == false ? uiResult.ErrorTypeString : valResult.ErrorTypeString;
                // The message is the alias for the current language, Chinese when the setting is 0
                // and English otherwise, followed by a space and the error text.
                var msg = $"{ (LanguageSetting.CurrentLanguage == 0 ? item.AliasCn : item.AliasEn)} {desc}";

                result.IsSuccess = false;
                result.Message = msg;
                return result;
            }
            return result;
        }
        public static TemplateSaveResult CheckPBs(this List<ParamBase> pbs)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (pbs == null) return result;

            for (int i = 0; i < pbs.Count; i++)
            {
                // Parameters are skipped when invisible or when their ID is 6148, 6149 or 6150;
                // the rest go through CheckPB.
                if (pbs[i].Visiable == false || NotCheckPbs.Contains(pbs[i].Id)) continue;
                var pb = CheckPB(pbs[i]);
                // The loop stops at the first failing parameter.
                if (pb.IsSuccess == false) return pb;
            }


            return result;
        }


        public static TemplateSaveResult CheckTableParam(this TableParam tp)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (tp == null) return result;

            // All rows are checked before AttachedData, so a row error is reported ahead of any
            // attached-data error.
            for (int j = 0; j < tp.RowParams.Count; j++)
            {
                RowItemParam rt = tp.RowParams[j];
                var rResult = CheckRowItemParam(rt);
                if (!rResult.IsSuccess) return rResult;
            }

            if (tp.AttachedData != null)
            {
                var sResult = CheckPBs(tp.AttachedData);
                if (!sResult.IsSuccess) return sResult;
            }
            return result;
        }

        private static TemplateSaveResult CheckRowItemParam(this RowItemParam item)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (item == null) return result;
            // The row's parameters, as returned by GetParamList, go through the same skip rules in
            // CheckPBs.
            var paramList = item.GetParamList();
            return CheckPBs(paramList);
        }

        private static TemplateSaveResult CheckTableParams(this List<TableParam> tps)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (tps == null) return result;
            // Each table goes through CheckTableParam, and the first failing table ends the loop.
            for (int i = 0; i < tps.Count; i++)
            {
                TableParam tp = tps[i];
                var tpresult = CheckTableParam(tp);
                if (!tpresult.IsSuccess) return tpresult;
            }
            return result;
        }

        public static TemplateSaveResult CheckTable2DParam(this Table2dParam tp)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            if (tp == null) return result;
            // A null or empty TableParams list moves straight on to the attached-data template.
            if (tp.TableParams != null && tp.TableParams.Count > 0)
            {
                for (int j = 0; j < tp.TableParams.Count; j++)
                {
                    var tt = CheckTableParam(tp.TableParams[j]);
                    if (!tt.IsSuccess) return tt;
                }

            }
            if (tp.AttachDataTemplate != null)
            {
                var at = CheckPBs(tp.AttachDataTemplate);
                if (!at.IsSuccess) return at;
            }

            return result;
        }

        public static TemplateSaveResult CheckParamStores(this List<ParamStore> ParamStores)
        {
            TemplateSaveResult result = new TemplateSaveResult();
            // The ParamStores list itself must be non-null here; CheckParamBase guards that case.
            for (int i = 0; i < ParamStores.Count; i++)
            {
                if (ParamStores[i].ProductFiles != null)
                {
                    for (int j = 0; j < ParamStores[i].ProductFiles.Count; j++)
                    {
                        // Within each product file the order is plain Params, then Tables, then
                        // Table2D. A file failing both Params and Tables reports the Params error.
                        if (ParamStores[i].ProductFiles[j].Params != null)
                        {
                            var details = CheckPBs(ParamStores[i].ProductFiles[j].Params);
                            if (!details.IsSuccess) return details;
                        }
                        if (ParamStores[i].ProductFiles[j].Tables != null)
                        {
                            List<TableParam> tableParams = ParamStores[i].ProductFiles[j].Tables;
                            var tableresult = CheckTableParams(tableParams);
                            if (!tableresult.IsSuccess) return tableresult;
                        }
                        // The 2D table is checked only when its TableParams is non-null, so its
                        // AttachDataTemplate goes unchecked whenever TableParams is null.
                        if (ParamStores[i].ProductFiles[j].Table2D != null && ParamStores[i].ProductFiles[j].Table2D.TableParams != null)
                        {
                            Table2dParam table2D = ParamStores[i].ProductFiles[j].Table2D;
                            var table2dresutl = CheckTable2DParam(table2D);
                            if (!table2dresutl.IsSuccess) return table2dresutl;
                        }
                    }
                }
            }
            return result;
        }
    }
}
