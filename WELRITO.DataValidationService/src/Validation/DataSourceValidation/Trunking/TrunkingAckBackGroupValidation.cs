/*
 * Marks rows of block 616 whose parameter 1172 value also appears as the parameter 1171 value of
 * some row in block 617. Values from block 617 are first gathered into a list, then each row of
 * block 616 is compared against it. A match adds a RowDataRepeated item to that row. If either
 * table is missing, the check ends without changes.
 */
namespace WELRITO.DataValidationService.Validation.DataSourceValidation.Trunking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.BusinessData;
    using WELRITO.DataManager;





    /// <summary>
    /// 对于后台群的属性值进行校验——集群
    /// </summary>
    internal class TrunkingAckBackGroupValidation : DataSourceValidationBase
    {
        private readonly int _backGroundGroupBlockId = 617;

        private readonly int _backGroundGroupAliaseParamId = 1171;

        public TrunkingAckBackGroupValidation()
        {
            BlockId = 616;
            ParamId = 1172;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            //取得目标对象的属于后台群的对象
            TableInformation bgTables = businessData.TablesData.FirstOrDefault(p => p.BlockId == BlockId);
            if (bgTables == null)
            {
                return;
            }
            //后台群设置
            TableInformation backgList = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (backgList == null)
            {
                return;
            }
            List<string> backidlist = new List<string>();
            // Duplicate values are kept, but Contains below needs only one match, so order and
            // repeats in this list do not change the result.
            backgList.TableData.ForEach(x => backidlist.Add(x.GetParamInformation(_backGroundGroupAliaseParamId).Value));

            foreach (ParamGroupInformation group in bgTables.TableData)
            {
                ParamInformation bg = group.GetParamInformation((int)ParamId);
                if (backidlist.Contains(bg.Value))
                {
                    ValidationItem item = new ValidationItem();
                    item.Result = DataValidationResultType.RowDataRepeated;
                    group.ValidationItems.Add(item);
                }
            }
        }

    }
}
