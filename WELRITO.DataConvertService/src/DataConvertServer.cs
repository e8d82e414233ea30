/*
 * Converts between imported file data and a parameter template in both directions through one
 * lazily created instance. Import checks its inputs, then lets a table-creation operator, an
 * applied-data operator and the registered import converters change the template in turn,
 * reporting the outcome as a result code. Export builds new file data from the template's pages
 * and tables, fills in its terminal details, then passes it through the export converters.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataConvertService.Helper;
using WELRITO.DataIntegrityService;
using Sharp.Common;
using System;
using System.Collections.Generic;

namespace WELRITO.DataConvertService
{
    public class DataConvertServer
    {
        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// building one.
        /// </summary>
        public static DataConvertServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataConvertServer();
                        }
                    }
                }
                return DataConvertServer._instance;
            }
        }

        /// <summary>
        /// Returns NoData or TemplateError without touching the template when an argument is null;
        /// otherwise Success, or Fail when any step throws.
        /// </summary>
        public ConvertResult.ConvertResultCode ConvertToTemplate(FileBusinessData fileData, ref TemplateBase template)
        {
            if (fileData == null)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("Import data is empty : ConvertToTemplate");
                return ConvertResult.ConvertResultCode.NoData;
            }

            if (template == null)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("Import template is empty : ConvertToTemplate");
                return ConvertResult.ConvertResultCode.TemplateError;
            }

            // The steps run in a fixed order, so the import converters act on the template only
            // after both operators have changed it. An exception part way through leaves the
            // earlier changes in place, and only its stack trace is logged, not its message.
            try
            {
                //create table and fill the data
                CreateTableDataOperator createTabledataOperator = new CreateTableDataOperator(fileData, ref template);
                createTabledataOperator.CreateTables();

                //convert param base
                AppliedImportDataOperator appliedImportDataOperator = new AppliedImportDataOperator(fileData, ref template);
                appliedImportDataOperator.AppliedImportDatas();

                ImportConverterHelper.Instance.DataImportConvert(fileData, template);


            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("ConvertToTemplate error : " + Environment.NewLine + ex.StackTrace);
                return ConvertResult.ConvertResultCode.Fail;
            }

            return ConvertResult.ConvertResultCode.Success;

        }

        public FileBusinessData ConvertToFileBusinessData(TemplateBase templateBase, ExportItem exportItem)
        {
            FileBusinessData exportData = new FileBusinessData();

            // Pages and tables are chosen by the export item and read from the template by the
            // shared helper; tables are written straight into exportData through the ref argument.
            exportData.ParamPagesData.AddRange(InstanceBase<FileDataConvertHelper>.Instance.ConvertToPages(templateBase, exportItem.ParamPages));

            InstanceBase<FileDataConvertHelper>.Instance.ConvertTables(templateBase, exportItem.Tables, ref exportData);

            exportData.TerminalData.DeviceType = templateBase.Product;
            exportData.TerminalData.FileVersion = templateBase.RcdbVersion;
            exportData.TerminalData.Language = DotNet.Language.LanguagePackage.CurrentLanguageType;
            exportData.TerminalData.ModeNumber = templateBase.ModelNumber;
            exportData.TerminalData.RcdbVersion = templateBase.RcdbVersion;

            // Runs last, so the export converters see the filled data object.
            ExportConverterHelper.Instance.DataExportConvert(templateBase, exportData);

            return exportData;
        }

        private static DataConvertServer _instance = null;
        private static object _thisLock = new object();
    }
}
