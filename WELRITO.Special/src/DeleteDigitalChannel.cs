/*
 * Lets digital channel rows be deleted only if at least one remaining row keeps its QuickGPSId
 * value at "0". Rows are taken from the block found for table.BlockID, not from the passed table.
 * For example, with values "0","1","1", deleting index 0 leaves only "1" rows and fails with
 * QuickGPSMsg.
 */
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Special
{
    public class DeleteDigitalChannel
    {
        private const int QuickGPSId = 4019;

        public static SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(table.BlockID, template);
            // A missing or non-one-dimensional block is reported with the same QuickGPSMsg
            // failure.
            if (null == blockData || !BlockTypeBase.IsBlockOneDimen(blockData.BlockType))
            {
                result.IsSucesses = false;
                result.Msg = LanguagePackage.FindKey("QuickGPSMsg");
                return result;
            }

            // A single-row table skips the remaining-row rule and returns the default result.
            if (blockData.Table.RowParams.Count == 1)
                return result;

            List<RowItemParam> DeleteRows = new List<RowItemParam>();
            selectIndexs.ForEach(x => DeleteRows.Add(blockData.Table.RowParams.ElementAt(x)));

            // Except removes the selected rows from the full list, so repeated indexes have no
            // extra effect.
            List<RowItemParam> dgRows = blockData.Table.RowParams.ToList().Except(DeleteRows).ToList();
            List<RowItemParam> allowRows = dgRows.Where(x => x.GetParamByParamId(QuickGPSId).Value.Equals("0")).ToList();

            if (null == allowRows || allowRows.Count == 0)
            {
                result.IsSucesses = false;
                result.Msg = LanguagePackage.FindKey("QuickGPSMsg");
                return result;
            }

            return result;
        }
    }
}
