/*
 * Routes an import request by block ID. ImportType.GCK runs ImportGCK and ImportType.APK runs
 * ImportAPHAPK, and the method returns their result. Any other block ID does nothing and reports
 * true.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special.Imports;

namespace WELRITO.Special
{
    public class ImportService
    {
        static ImportService _instance;

        internal static ImportService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ImportService();
                return _instance;
            }
        }

        public bool Import(TemplateBase template,int blockId)
        {
            bool result = true;
            switch ((ImportType)blockId)
            {
                case ImportType.GCK:
                    result = ImportGCK.Import(template, blockId);
                    break;
                case ImportType.APK:
                    result = ImportAPHAPK.Import(template, blockId);
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
