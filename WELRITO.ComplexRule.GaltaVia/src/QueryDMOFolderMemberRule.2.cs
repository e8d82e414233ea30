using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Find ZoneMember list used in DMO Zone.
    /// </summary>
    public class QueryDMOFolderMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 7014;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DmrDmo;
        }
        #region

        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sourceRows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override List<RowItemParam> ChangeRowData(
            QueryTableDataArgs args, List<CanUseItem> sourceRows,
            TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> rows = base.ChangeRowData(args, sourceRows, template, relation);
            // Extra columns are added only when a second passive block gives the channel number
            // and rows map one to one with source items by position.
            if (relation.PassivityBlockCollection.Count < 2
                || rows.Count != sourceRows.Count)
            {
                return rows;
            }
            // The second passive block is taken to be the channel number.
            int channelNumberParamId = relation.PassivityBlockCollection[1].ParamId; // ChannelNumber Id
            for (int i = 0; i < rows.Count; ++i)
            {
                CanUseItem sourceItem = sourceRows[i];
                RowItemParam targetRow = rows[i];
                ParamBase channelNumberPb = sourceItem.SourceItem.GetParamByParamId(channelNumberParamId);

                if (channelNumberPb == null)
                {
                    // Stops at the first source item without a channel number, so later rows get
                    // no column either.
                    break;
                }

                VirtualParam vp = new VirtualParam();
                // Fixed negative id for the extra read-only channel number column; it is kept
                // apart from -65535, which the DRANONO rule uses for zone name.
                vp.Id = -65534;
                vp.Visiable = true;
                vp.UiType = ParamUiType.ReadText;
                vp.AliasCn = channelNumberPb.AliasCn;
                vp.AliasEn = channelNumberPb.AliasEn;
                vp.UiValue = channelNumberPb.UiValue;

                targetRow.VirtualParams.Add(vp);
            }
            
            return rows;
        }
        #endregion
    }
}
