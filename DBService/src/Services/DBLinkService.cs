/*
 * Static lookups of link rows between products, files and blocks, read through the DbOperation
 * singleton's Query.QueryAllRecords. One update call is passed on to ProductFileLinkOperator. Each
 * lookup first checks that the referenced File or Block record exists and returns null if it does
 * not. It then returns the first matching link row, or null.
 */
using System.Linq;
using DBService.DBData;
using DBService.Services.ServiceInterface.ProductServices;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
    using System.Linq.Expressions;
    using File = XMLStudio.DBService.DAL.Entities.File;
    using Product = XMLStudio.DBService.DAL.Entities.Product;

    public class DBLinkService
    {

        /// <summary>
        /// 数据查询服务
        /// </summary>
        private static readonly DbOperation Entities = DbOperation.GetInstance();
        /// <summary>
        /// 数据服务
        /// </summary>
        private static readonly DBDataService DbDataService = DBDataService.GetDataService();
        /// <summary>
        /// 根据产品id和文件id获取产品文件关联实体
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public static ProductFileLink GetProductFileLinkEntity(int productId, int fileId)
        {

            // Null comes back both when the file record is missing and when no link row matches,
            // so a caller cannot tell the two cases apart.
            var  file = Entities.Query.QueryAllRecords<File>().FirstOrDefault(x => x.file_id == fileId);
            if (file == null)
            {
                return null;
            }

            // With duplicate link rows, FirstOrDefault returns the first one in the query's
            // enumeration order.
            var  productFileLink = Entities.Query.QueryAllRecords<ProductFileLink>()
                .FirstOrDefault(x => x.product_id == productId && x.file_id == fileId);


            return productFileLink;
        }

        /// <summary>
        /// 根据文件和区域id获取文件区域关联实体
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="blockId"></param>
        public static FileBlockLink GetFileBlockLinkEntity(int fileId, int blockId)
        {
            // Only the block's existence is checked; fileId is not checked against File records
            // here.
            var block = Entities.Query.QueryAllRecords<Block>().FirstOrDefault(x => x.block_id == blockId);
            if (block == null)
            {
                return null;
            }
            var fileBlock = Entities.Query.QueryAllRecords<FileBlockLink>()
                .FirstOrDefault(x => x.file_id == fileId && x.block_id == blockId);

            return fileBlock;
        }

        /// <summary>
        /// 更新产品关联判定文件
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="dbFile"></param>
        public static int UpdateProductFileLink(int productId, DBFile dbFile)
        {
            // Returns the operator's result unchanged.
            IProductFileLinkOperator productFileLinkOperator = ProductFileLinkOperator.GetInstance();
            return productFileLinkOperator.UpdateProductFileLink(productId, dbFile);
        }
    }
}
