/*
 * Link rule of type 7014 for the DMRDMOFolder product type. After the base class turns source rows
 * into candidate key rows, it attaches to each candidate a visible text-box virtual parameter.
 * That parameter copies the alias and UI value of the source row's parameter named by the second
 * passive block. Source and result rows are paired by position.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Special;
using System;

namespace WELRITO.ComplexRule
{
    public class QueryDMOFolderMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7014;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMRDMOFolder;
        }

        /// <summary>
        /// 将当前表(DMO 文件夹)的行，转换为备选键列表
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sourceRows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args, List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> resultRows = base.ChangeRowData(args, sourceRows, template, relation);

            // Index 1 is read below, so at least two passive blocks are needed, and pairing by
            // position needs exactly one result per source row; otherwise the base output is
            // returned unchanged.
            if (relation.PassivityBlockCollection.Count < 2
                || resultRows.Count != sourceRows.Count)
            {
                return resultRows;
            }

            int rxZoneIndexParamId = relation.PassivityBlockCollection[1].ParamId;
            for (int i = 0; i < resultRows.Count; i++)
            {
                CanUseItem sourceRow = sourceRows[i];
                RowItemParam resultRow = resultRows[i];

                ParamBase rxZoneIndex = sourceRow.SourceItem.GetParamByParamId(rxZoneIndexParamId);
                // The first source row lacking that parameter ends the loop, so it and every later
                // row get no virtual parameter.
                if (rxZoneIndex == null) { break; }

                // 创建虚对象，并添加至备选键的参数集里面
                VirtualParam vParam = new VirtualParam();
                vParam.Id = -65534;
                vParam.Visiable = true;
                vParam.UiType = ParamUiType.TextBox;
                vParam.AliasCn = rxZoneIndex.AliasCn;
                vParam.AliasEn = rxZoneIndex.AliasEn;
                vParam.UiValue = rxZoneIndex.UiValue;
                resultRow.VirtualParams.Add(vParam);
            }

            return resultRows;
        }
    }
}
