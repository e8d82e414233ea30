/*
 * Keeps one ModelNumberImportService behind a private constructor. GetInstance creates it on the
 * first call and returns that same instance on later calls. The class has no other fields or
 * methods.
 */
using DBService.DBData;
using DBService.Common;
using DotNet.Log4Net;
using XMLStudio.DBService.DAL.Entities;


namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberImportService
    {
        private static ModelNumberImportService _modelNumberImportService;

        /// <summary>
        /// 构造
        /// </summary>
        private ModelNumberImportService()
        { }

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        /// <returns></returns>
        public static ModelNumberImportService GetInstance()
        {
            if (_modelNumberImportService == null)
            {
                _modelNumberImportService = new ModelNumberImportService();
            }
            return _modelNumberImportService;
        }
    }
}
