/*
 * Marks rows as neither editable nor removable when their index parameter holds 65535. It runs
 * only when args is null and relation.Mode is 0. DealWithModel_0 takes the ParamId from the
 * passive block entry at Index 0. It then walks each block's Table2D: first the DataTemplate row,
 * then every row of every table. Each row goes to SetSpecialRow_Model_0, which sets CanEdit and
 * CanRemove to false on a match. No row is unlocked here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    /// <summary>
    /// 特殊行处理规则(Model=0;00min)
    /// </summary>
    public class SpecialRowRule : ComlpexRuleBase
    {
        /// <summary>
        /// The comparison uses this number's ToString(), "65535". A stored value such as "065535"
        /// therefore does not match.
        /// </summary>
        private const int _defaultValue_Model_0 = 65535;

        public override int GetLinkType()
        {
            return 10;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TVS_IXSANIX;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any non-null args returns the blocks untouched.
            if (args != null)
            {
                return passivityBlockDatas;
            }
            // Modes other than 0 pass the blocks through unchanged.
            if (relation.Mode == 0)
            {
                DealWithModel_0(passivityBlockDatas,relation);
            }
            return passivityBlockDatas;
        }

        private void DealWithModel_0(ICollection<BlockData> blockDatas,ComplexLink relation)
        {
            if (blockDatas == null)
            {
                return;
            }

            // Only the ParamId of the Index 0 entry is used. Its BlockId does not filter the
            // blocks, so every passed block is processed.
            PassivityBlock IndexPbConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (IndexPbConfig == null)
            {
                return ;
            }

            foreach (BlockData blockData in blockDatas)
            {
                if (blockData != null)
                {
                    Table2dParam table2dParam = blockData.Table2D;
                    if (table2dParam != null)
                    {
                        // The DataTemplate row is tested with the same rule as the existing table
                        // rows.
                        RowItemParam DataTemplateRow = table2dParam.DataTemplate;
                        SetSpecialRow_Model_0(DataTemplateRow, IndexPbConfig);
                        ObservableCollection<TableParam> tableParams = table2dParam.TableParams;
                        if (tableParams != null && tableParams.Any())
                        {
                            //先判断是否是特殊行
                            foreach (var tableParam in tableParams)
                            {
                                if (tableParam != null && tableParam.RowParams != null && tableParam.RowParams.Any())
                                { 
                                    //从table中获取属于特殊行的行，将其指定显示为不可删除不可编辑
                                    foreach(var rowParam in tableParam.RowParams)
                                    {
                                        SetSpecialRow_Model_0(rowParam, IndexPbConfig);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        private void SetSpecialRow_Model_0(RowItemParam row, PassivityBlock indexPbConfig)
        {
            if (row != null)
            {
                // Rows that lack the index parameter keep their flags.
                ParamBase Param = row.GetParamByParamId(indexPbConfig.ParamId);
                if (Param != null)
                {
                    // Only an exact string match locks the row. A value of "0" or an empty value
                    // leaves it editable.
                    if (Param.Value == _defaultValue_Model_0.ToString())
                    {
                        row.CanEdit = false;
                        row.CanRemove = false;
                    }

                }
            }
        }

    }
}
