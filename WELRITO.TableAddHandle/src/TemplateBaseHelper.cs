/*
 * Finds a block's table inside a template: it gets the parameter store for the block, scans that
 * store's product files in order and returns the first table whose BlockID matches, or null when
 * the store, its files or the table are missing.
 */
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    internal class TemplateBaseHelper
    {
        /// <summary>
        /// 获得表
        /// </summary>
        /// <param name="blockId">塊ID</param>
        /// <param name="productParamTemplate">基类</param>
        /// <returns></returns>
        public static TableParam GetTable(TemplateBase template, int blockId)
        {
            ParamStore paramStore = template.FindParamStoreByBlock(blockId);
            if (paramStore == null)
                return null;
            if (!paramStore.ProductFiles.Any())
                return null;

            foreach (var file in paramStore.ProductFiles)
            {
                if (file.Tables.Exists(t => t.BlockID == blockId))
                    return file.Tables.FirstOrDefault(t => t.BlockID == blockId);
            }

            return null;
        }
    }
}
