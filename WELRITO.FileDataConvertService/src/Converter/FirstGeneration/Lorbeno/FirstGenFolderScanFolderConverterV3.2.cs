using WELRITO.BusinessData;
using WELRITO.ErrorService;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService.Converter.FirstGeneration.Lorbeno
{
    /// <summary>
    /// Converter for DRANONO Folder
    /// </summary>
    public class FirstGenFolderScanFolderConverterV3 : FileDataConvertBase
    {
        /// <summary>
        /// Default scan list table name cn.
        /// </summary>
        private readonly string _dranonoScanFolderTableCn = "TMO扫描列表成员";

        /// <summary>
        /// Default scan list table name en.
        /// </summary>
        private readonly string _dranonoScanFolderTableEn = "DRANONO Scan List Mem";

        public FirstGenFolderScanFolderConverterV3()
        {
            this.GenerationType = WELRITO.FileDataDefine.FileGenerationType.First;
            this.DataType = WELRITO.FileDataDefine.FileDataType.LORBENO;
            this.StartVersion = "V3.08.52.008";
        }

        /// <summary>
        /// Always returns true once the arguments are present, even when the scan list table is not
        /// found and nothing is trimmed.
        /// </summary>
        public override bool ConvertFileData(WELRITO.FileDataDefine.FileData fileData, FileBusinessData businessData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (fileData == null || businessData == null || template == null)
            {
                return false;
            }

            if (fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.SimplifiedChinese)
            {
                Deal(businessData, _dranonoScanFolderTableCn);
            }
            else
            {
                Deal(businessData, _dranonoScanFolderTableEn);
            }

            return true;
        }

        /// <summary>
        /// Limits the scan folders to 64 and the members of each folder to 30.
        /// </summary>
        /// <param name="businessData">The business data.</param>
        /// <param name="ScanFolderTableName">The scan folder table name.</param>
        private void Deal(FileBusinessData businessData, string ScanFolderTableName)
        {
            var scanFolderTable = businessData.Table2DsData.FirstOrDefault(t2d => t2d.Name == ScanFolderTableName);
            if (scanFolderTable == null)
            {
                return;
            }

            // Keeps the first 64 folders in their existing order and drops the rest; a table that
            // is already within the limit is unchanged.
            scanFolderTable.TablesData = scanFolderTable.TablesData.Take(64).ToList();
            // Each folder keeps its first 30 members; for example, a folder with 45 members keeps
            // members 1 to 30.
            scanFolderTable.TablesData.ForEach(t => t.TableData = t.TableData.Take(30).ToList());
        }
    }
}
