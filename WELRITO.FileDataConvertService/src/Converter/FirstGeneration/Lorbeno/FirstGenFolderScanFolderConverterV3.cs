/*
 * Caps the size of the scan-list-member 2D table: at most the first 64 sub-tables are kept, and
 * each kept sub-table keeps at most its first 30 rows. The table name is chosen from the file's
 * language.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService.Converter.FirstGeneration.Lorbeno
{
    public class FirstGenFolderScanFolderConverterV3 : FileDataConvertBase
    {
        #region Fields

        private string _dranonoScanFolderTableCn = "TMO扫描列表成员";
        private string _dranonoScanFolderTableEn = "DRANONO Scan List Mem";

        #endregion

        #region Constructors

        public FirstGenFolderScanFolderConverterV3()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Definition;
            StartVersion = "V3.08.52.008";
        }

        #endregion

        #region Methods

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            // All three inputs must be non-null; otherwise nothing changes and false is returned.
            if (fileData == null || businessData == null || template == null)
            {
                return false;
            }

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                Deal(businessData, _dranonoScanFolderTableCn);
            }
            else
            {
                Deal(businessData, _dranonoScanFolderTableEn);
            }

            return true;
        }

        private void Deal(FileBusinessData businessData, string ScanFolderTableName)
        {
            Table2DInformation t2d = businessData.Table2DsData.FirstOrDefault(p => p.Name == ScanFolderTableName);
            // A file without this table is left as it is.
            if (t2d == null) return;

            // Take keeps the order and copes with shorter lists: 10 sub-tables stay 10, while 70
            // become the first 64.
            t2d.TablesData = t2d.TablesData.Take(64).ToList();

            t2d.TablesData.ForEach((t) => { t.TableData = t.TableData.Take(30).ToList(); });
        }
        #endregion
    }
}
