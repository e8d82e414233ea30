/*
 * Checks that the background group table, block 36, has no more rows than a limit, and adds one
 * row-count error to that table when it does. The limit starts at 60. It is replaced by the
 * template block's table maximum row when that block and its table are available. It is then
 * replaced again by the numeric value of parameter 4419, taken from the data or, when the data
 * lacks the parameter, from the template. A non-numeric value in the data marks that parameter out
 * of range and leaves the earlier limit in force.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 系统参数-终端特殊参数-类人猿系统特殊参数-背景分组个数(背景分组)
    /// </summary>
   internal class DRANONOBackgroundGroupCountValidation: ValidationBase
    {
        /// <summary>
        /// 背景分组个数参数Id
        /// </summary>
        private readonly int _backgroundGroupNumberParamId = 4419;
        /// <summary>
        /// 背景分组blockId
        /// </summary>
        private readonly int _backgroundGroupBlockId = 36;


        public DRANONOBackgroundGroupCountValidation()
        {
        }

        /// <summary>
        /// 检测数据和模板匹配的正确性
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="template">模板</param>
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Without this table in the data there are no rows to count, so nothing is checked.
            var backgroundGroupInfo = data.TablesData.FirstOrDefault(p => p.BlockId == _backgroundGroupBlockId);
            if (backgroundGroupInfo == null)
            {
                return;
            }

            // Fallback limit used when neither the template block nor parameter 4419 supplies one.
            int maxRow = 60;
            var maxRowBlock = BlockDataFactory.Instance.FindBlockData(_backgroundGroupBlockId, template);
            if (maxRowBlock != null && maxRowBlock.Table != null)
            {
                maxRow = maxRowBlock.Table.MaxRow;
            }

            var backgroundGroupNumber = data.AllParams.FirstOrDefault(p => p.Id == _backgroundGroupNumberParamId);
            if (backgroundGroupNumber != null)
            {
                int value=0;
                // When parsing fails, maxRow keeps the block or default limit.
                if (!int.TryParse(backgroundGroupNumber.Value, out value))
                {
                      backgroundGroupNumber.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
                }
                else
                {
                    maxRow = value;
                }
            }
            else if (template != null)
            {
                int value=0;
                ParamBase tempParam = template.GetParamBase(_backgroundGroupNumberParamId);
                // The template value is consulted only when the data has no parameter 4419, and a
                // template value that does not parse is ignored without any error.
                if (tempParam != null && int.TryParse(tempParam.Value , out value))
                {
                    maxRow = value;
                }
            }

            // Example: with a limit of 8, nine rows add the error whose description ends with "
            // 8", while eight rows pass.
            if (backgroundGroupInfo.TableData.Count > maxRow)
            {
                // Stops a second identical row-count error from being added when validation runs
                // again on the same table.
                if (!backgroundGroupInfo.ValidationItems.Exists(p => DataValidationResultType.OutRowCount == p.Result))
                {
                    var item = new  ValidationItem();
                    item.Result = DataValidationResultType.OutRowCount;
                    item.ErrorDescription = LanguagePackage.FindKey("RowCountCannotOver") + " " + maxRow.ToString();
                    backgroundGroupInfo.ValidationItems.Add(item);
                }
            }
        }
    }
}
