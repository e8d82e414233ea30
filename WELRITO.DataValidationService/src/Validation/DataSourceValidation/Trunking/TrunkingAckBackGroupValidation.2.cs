/*
 * Compares each row of list table 616, column 1172, with the alias values in table 617, column
 * 1171. Nothing happens unless both tables exist. The alias values are collected into a list
 * first. Each row of table 616 whose column value is among them gets a ValidationItem with result
 * NonExitstTrunkingBackGround added to the row's ValidationItems.
 */
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService.Validation.DataSourceValidation.Trunking
{
    /// <summary>
    /// 集群应答回控群组数据有效性检验
    /// </summary>
    class TrunkingAckBackGroupValidation : DataSourceValidationBase
    {
        private readonly int _backGroundGroupBlockId = 617;
        private readonly int _backGroundGroupAliaseParamId = 1171;
        public TrunkingAckBackGroupValidation()
        {
            BlockId = 616;//回控应答群组列表
            ParamId = 1172;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            TableInformation ackBackTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == BlockId);
            if (ackBackTable == null)
                return;

            TableInformation backGroudTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _backGroundGroupBlockId);
            if (backGroudTable == null)
                return;
            // A plain list is used, so duplicate aliases are kept and each Contains call is a
            // linear scan.
            List<string> backidlist = new List<string>();
            backGroudTable.TableData.ForEach(r =>
            {
                backidlist.Add(r.GetParamInformation(_backGroundGroupAliaseParamId).Value);
            });
            // Items are appended without clearing earlier ones, so each run on the same data adds
            // another item to a matching row.
            foreach (var item in ackBackTable.TableData)
            {
                ParamInformation paraminfo = item.GetParamInformation(ParamId.Value);
                if (backidlist.Contains(paraminfo.Value))
                {
                    ValidationItem vitem = new ValidationItem();
                    vitem.Result = BusinessData.DataValidationResultType.NonExitstTrunkingBackGround;
                    item.ValidationItems.Add(vitem);
                }
            }
        }
    }
}
