/*
 * Converts in both directions between imported file data and templates, through one shared
 * instance that is created on first use. An import checks its inputs and hands the template to the
 * table-creation operator, then to the applied-import operator, and runs the registered import
 * converters last. An export builds a new FileBusinessData from a template and an export item,
 * then runs the export converters on it.
 */
using System;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataConvertService.Helper;
using WELRITO.DataIntegrityService;
using Sharp.Common;

namespace WELRITO.DataConvertService
{
    public class DataConvertServer
    {
        #region Constructor

        public DataConvertServer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Double-checked locking on _thisLock. The outer test skips the lock once the instance
        /// exists. The inner test stops two threads that both saw null from each building an
        /// instance.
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
                return _instance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns NoData for null file data, TemplateError for a null template, Fail when any step
        /// throws, and Success otherwise. The template is passed by ref to both operators, so a
        /// reassignment inside their constructors reaches the caller.
        /// </summary>
        public ConvertResult.ConvertResultCode ConvertToTemplate(FileBusinessData fileData, ref TemplateBase template)
        {
            if (fileData == null)
            {
                Logger.Error("Import data is empty : ConvertToTemplate");
                return ConvertResult.ConvertResultCode.NoData;
            }
            if (template == null)
            {
                Logger.Error("Import template is empty : ConvertToTemplate");
                return ConvertResult.ConvertResultCode.TemplateError;
            }

            try
            {
                // Tables are created before import data is applied, and the converters run last on
                // the filled template.
                var createTableOp = new CreateTableDataOperator(fileData, ref template);
                createTableOp.CreateTables();
                var importOp = new AppliedImportDataOperator(fileData, ref template);
                importOp.AppliedImportDatas();

                ImportConverterHelper.Instance.DataImportConvert(fileData, template);
            }
            catch (Exception exp)
            {
                Logger.Error("ConvertToTemplate error : " + Environment.NewLine + exp.StackTrace);
                return ConvertResult.ConvertResultCode.Fail;
            }

            return ConvertResult.ConvertResultCode.Success;
        }

        /// <summary>
        /// Converted pages are appended and tables are written into the new object through ref.
        /// Terminal data is copied from the template, except the language, which comes from the
        /// current language package.
        /// </summary>
        public FileBusinessData ConvertToFileBusinessData(TemplateBase templateBase, ExportItem exportItem)
        {
            var fileData = new FileBusinessData();
            fileData.ParamPagesData.AddRange(InstanceBase<FileDataConvertHelper>.Instance.ConvertToPages(templateBase, exportItem.ParamPages));
            InstanceBase<FileDataConvertHelper>.Instance.ConvertTables(templateBase, exportItem.Tables, ref fileData);
            fileData.TerminalData.DeviceType = templateBase.Product;
            fileData.TerminalData.FileVersion = templateBase.RcdbVersion;
            fileData.TerminalData.Language = LanguagePackage.CurrentLanguageType;
            fileData.TerminalData.ModeNumber = templateBase.ModelNumber;
            fileData.TerminalData.RcdbVersion = templateBase.RcdbVersion;

            // Runs after pages, tables and terminal data are filled, so the export converters see
            // the complete file data.
            ExportConverterHelper.Instance.DataExportConvert(templateBase, fileData);

            return fileData;
        }

        #endregion

        #region Fields

        private static DataConvertServer _instance = null;

        private static readonly object _thisLock = new object();

        #endregion
    }
}
