/*
 * Builds the list of export types offered for a template. The template's type name is first turned
 * into a ModelType. Each entry in the singleton export config's ExportTypes whose SupportProducts
 * contains that ModelType is passed through CopyHelper.DeepClone and wrapped in an
 * ExportTypeExtend. The list is empty when the config did not load or no entry matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using ExcleOperate;
using DotNet.Language;
using WELRITO.DataCheck;
using WELRITO.InterActionData;
using WELRITO.ParamControls;
using WELRITO.Controls;
using WELRITO.DataInterface;
using System.Windows;
using WELRITO.Office;
using WELRITO.CommonControls;

namespace WELRITO.ImportExport
{
    /// <summary>
    /// 导出功能帮助类
    /// </summary>
    internal class ExportHelper
    {
        /// <summary>
        /// 获取表对象
        /// </summary>
        internal static List<ExportTypeExtend> GetTableNames(TemplateBase template)
        {
            List<ExportTypeExtend> exportTypeExtends = new List<ExportTypeExtend>();
            ModelType currentModel = GetModelType(template);
            SerializeExportConfig export =SerializeExportConfig.Instance;
            // If loading failed, the loop is skipped and the empty list is returned, not null.
            if(export.IsSuccessLoaded)
            {
                foreach(var item in export.Config.ExportTypes)
                {
                    // With no template, the filter uses IXSANIX, so entries supporting IXSANIX
                    // still appear.
                    if (item.SupportProducts.Contains(currentModel))
                    {
                        // The wrapper gets the result of CopyHelper.DeepClone rather than the
                        // config item itself.
                        exportTypeExtends.Add(new ExportTypeExtend(CopyHelper.DeepClone(item)));
                    }
                }
            }
            return exportTypeExtends;
        }
        private static ModelType GetModelType(TemplateBase template)
        {
            // IXSANIX is the fallback for a null template and for any type name not listed below.
            ModelType modelType = ModelType.IXSANIX;
            if(template!=null)
            {
                // Matching ignores case.
                switch(template.Type.ToString().ToUpper())
                {
                    // For example, a type whose name is "Qeu" becomes "QEU" and takes the next
                    // branch.
                    case "IXSANIX":
                        {
                            modelType = ModelType.IXSANIX;
                            break;
                        }
                    case "QEU":
                        {
                            modelType = ModelType.QEU;
                            break;
                        }
                    case "LORBENO":
                        {
                            modelType = ModelType.LORBENO;
                            break;
                        }
                }
            }
            return modelType;
        }
        
    }
}
