/*
 * Resets the GCKN_ID parameter to its default value in every row of a one-dimensional block found
 * for the given template and block ID. It returns false when the block is missing or not
 * one-dimensional, and true otherwise.
 */
using DBService.Common;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.Special
{
    public class ClearGCK
    {
        const int MCC_ID = 894;
        const int MNC_ID = 285;
        const int GSSI_ID = 895;
        const int GCKN_ID = 3443;

        public static bool Clear(TemplateBase template, int blockId)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (null == blockData || !BlockTypeBase.IsBlockOneDimen(blockData.BlockType))
            {
                return false;
            }

            // ToList gives a List so that ForEach can be used. Inside the lambda, return only
            // moves on to the next row.
            blockData.Table.RowParams.ToList().ForEach(row => 
            {
                ParamBase gcknParam = row.GetParamByParamId(GCKN_ID);
                if (null == gcknParam)
                {
                    // Rows without the parameter are left unchanged and still count toward a true
                    // result.
                    return;
                }
                gcknParam.Value = gcknParam.DefaultValue;
            });
            return true;
        }
    }
}
