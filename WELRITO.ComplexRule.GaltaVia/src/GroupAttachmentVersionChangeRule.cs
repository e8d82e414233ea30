/*
 * Adjusts the row limits of the scan group list table block when the watched initiative parameter
 * changes, after first warning the user. AppliedPassivityParamRule checks its inputs and raises
 * the warning only for value-change events. It then finds the watched parameter and the configured
 * passivity block, loads that block's data for the template, and passes it to
 * SetBlockMaxRowsNumber with one of two row counts. Early exits return null, and a completed
 * adjustment returns an empty list because the block is changed in place.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Limits the scan group list block (786) to 32 rows when param 442 matches
    /// _calviriaModeValueIndex, and to 6 rows otherwise. Rows above the limit are trimmed.
    /// </summary>
    internal class GroupAttachmentVersionChangeRule : ComlpexRuleBase
    {
        private readonly int _groupAttachmentVersionParamId = 442;
        /// <summary>
        /// The larger row limit is chosen when this field's decimal text equals the parameter's
        /// Value; any other Value, including empty text, gets the smaller limit.
        /// </summary>
        private readonly int _calviriaModeValueIndex;

        private readonly int _scanGroupListBlockId = 786;
        private readonly int _calviriaModeMaxRowsNumber = 32;
        private readonly int _ixsanixModeMaxRowsNumber = 6;

        public override int GetLinkType()
        {
            return 2027;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null 
                || passivityParamBases == null 
                || relation == null
                || !initiativeParamBases.Any() 
                || !passivityParamBases.Any()) {
                return null; }

            var valueChangedArgs = args as ValueChangedArgs;
            var resetCollection = new List<ParamBase>();

            // The warning is shown only for value-change events, and other args, including null,
            // go straight to the row-limit logic. On cancel, ChangedValue is written to the
            // changed parameter's RAM value and that parameter is returned as the only reset item,
            // so no row limit is touched.
            if (valueChangedArgs != null)
            {
                var msgArgs = new MessageEventArgs(DotNet.Language.LanguagePackage.FindKey("ScanGroupUpdateMsg"), MessageTypeEnum.WARNING);
                OnMessageHandler(msgArgs);
                if (msgArgs.IsCancel)
                {
                    valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue,false);
                    resetCollection.Add(valueChangedArgs.CurrentParamBase);
                    return resetCollection;
                }
            }

            // The warning can appear even when the watched parameter is not in this change set,
            // but without it the method returns null here.
            if (!initiativeParamBases.Any(p => p.Id.Equals(_groupAttachmentVersionParamId))) return null;

            var scanGroupListBlockPassivityBlock =
                relation.PassivityBlockCollection.FirstOrDefault(p => p.BlockId.Equals(_scanGroupListBlockId));

            if (scanGroupListBlockPassivityBlock == null) return null;
            var currentParamBase =
                initiativeParamBases.FirstOrDefault(p => p.Id.Equals(_groupAttachmentVersionParamId));

            var blockData = BlockDataFactory.Instance.FindBlockData(scanGroupListBlockPassivityBlock.BlockId,
                template);
            if (blockData == null) return null;

            if (currentParamBase.Value.Equals(_calviriaModeValueIndex.ToString()))
            {
                SetBlockMaxRowsNumber(blockData, _calviriaModeMaxRowsNumber);

            }
            else {  
                SetBlockMaxRowsNumber(blockData, _ixsanixModeMaxRowsNumber);
            }


            return resetCollection;
        }
        
        /// <summary>
        /// Sets both the maximum row count and the addable row count to maxRows on every table in
        /// the block, then drops rows from the end until the count fits. For example, with 10 rows
        /// and maxRows 6, indices 9 down to 6 are removed and rows 0 to 5 stay.
        /// </summary>
        private void SetBlockMaxRowsNumber(BlockData block,int maxRows) {
            foreach (var tableParam in block.Table2D.TableParams)
            {
                tableParam.SetMaxRow(maxRows);
                tableParam.SetCanAddRowsCount(maxRows);
                while (tableParam.RowParams.Count >maxRows) {
                    tableParam.RowParams.RemoveAt(tableParam.RowParams.Count-1);
                }
           }
        }
    }
}
