/*
 * Reads a data file and turns it into business data upgraded for a template. Reading the file
 * information also fills the sheet list. A template type check follows, then the raw data read,
 * which reuses that sheet list. Next come pretreatment, conversion to FileBusinessData, and an
 * upgrade to the template's RcdbVersion. Each stage passes ErrorCodeException through unchanged;
 * any other exception has its stack trace logged and is rethrown as an ErrorCodeException with
 * that stage's code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.BusinessDataUpgradeService;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.FileDataConvertService;
using WELRITO.FileDataDefine;
using WELRITO.FileDataPretreatmentService;
using WELRITO.FileDataReadService;
using WELRITO.FileInformationReadService;
using DotNet.Log4Net.LogBuilder;
using NPOI.SS.UserModel;
using System.IO;
using DotNet.Language;
using WELRITO.Controls;

namespace WELRITO.FileDataUpgradeManage
{
    /// <summary>
    /// 数据文件转换类
    /// </summary>
    public class FileDataUpgradeManager : InstanceBase<FileDataUpgradeManager>
    {
        /// <summary>
        /// 获取业务数据
        /// </summary>
        /// <param name="filePath">数据文件路径</param>
        /// <param name="template">模板</param>
        /// <returns>业务数据</returns>
        public FileBusinessData GetBusinessData(string filePath, TemplateBase template)
        {
            // A missing file or null template shows a localized message and returns null, while
            // every later failure throws, so callers must handle both outcomes.
            if (!File.Exists(filePath) || null == template)
            {
                CMessageBox.Show(LanguagePackage.FindKey("FileNotExist"), false);
                return null;
            }

            FileInformation fileInformation = null;
            IList<ISheet> sheetList = null;
            try
            {
                // sheetList is filled through ref by this call and handed on to GetFileData below,
                // so this read must come first.
                fileInformation = FileInformationReadServer.Instance.GetFileInformation(filePath, ref sheetList);

                if (null == fileInformation)
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.FileDataReadFail,"");
                }
            }
            catch (ErrorCodeException e)
            {
                // Catching ErrorCodeException separately keeps codes raised inside the service, or
                // just above, from being turned into FileDataReadFail by the general handler
                // below.
                throw e;
            }
            catch (Exception e)
            {
                // Only the stack trace is logged; the original message is not carried into the new
                // ErrorCodeException.
                Logger.Error(e.StackTrace);
                throw new ErrorCodeException((int)ImportOutportErrorType.FileDataReadFail,"");
            }

            // TFTS data needs a "LORBENO" template and IXSANIX data an "IXSANIX" one, compared
            // case-sensitively. Other data kinds pass unchecked, and a file holding both kinds
            // always fails.
            if (fileInformation.DataTypes.Contains(FileDataType.TFTS_TS) ||
                fileInformation.DataTypes.Contains(FileDataType.TFTS_ST))
            {
                if (!template.Type.Equals("LORBENO"))
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.DataTypeWrong,"");
                }
            }
            if (fileInformation.DataTypes.Contains(FileDataType.IXSANIX_ACT) ||
                fileInformation.DataTypes.Contains(FileDataType.IXSANIX_RLT))
            {
                if (!template.Type.Equals("IXSANIX"))
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.DataTypeWrong,"");
                }
            }

            FileData fileData = null;
            try
            {
                // GetFileData uses the sheets and information from the first read, so it relies on
                // that step having succeeded.
                fileData = FileDataReadServer.Instance.GetFileData(filePath, sheetList, fileInformation);

                if (null == fileData)
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.FileDataReadFail,"");
                }
            }
            catch (ErrorCodeException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                throw new ErrorCodeException((int)ImportOutportErrorType.FileDataReadFail,"");
            }

            FileBusinessData businessData = null;
            try
            {
                // Pretreatment returns nothing and runs before conversion, so ConvertFileData sees
                // fileData only after it; a fault in either call is reported as DataConvertFail.
                FileDataPretreatmentServer.Instance.DataPretreatment(fileData, template);

                businessData = FileDataConvertServer.Instance.ConvertFileData(fileData, template);

                if (null == businessData)
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.DataConvertFail,"");
                }
            }
            catch (ErrorCodeException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                throw new ErrorCodeException((int)ImportOutportErrorType.DataConvertFail,"");
            }
            try
            {
                // The upgrade receives both the raw fileData and the converted businessData and
                // targets template.RcdbVersion; a false result becomes DataUpgradeFail.
                if (!BusinessDataUpgradeServer.Instance.UpgradeBusinessData(fileData, businessData, template.RcdbVersion))
                {
                    throw new ErrorCodeException((int)ImportOutportErrorType.DataUpgradeFail,"");
                }
            }
            catch (ErrorCodeException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                Logger.Error(e.StackTrace);
                throw new ErrorCodeException((int)ImportOutportErrorType.DataUpgradeFail,"");
            }

            // Only reached after all four stages succeed, so the value returned here is never
            // null.
            return businessData;
        }
    }
}
