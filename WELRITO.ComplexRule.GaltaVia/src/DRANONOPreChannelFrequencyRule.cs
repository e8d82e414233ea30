/*
 * Recomputes a frequency parameter for each row of a COU_DRANONO_DEMO channel table and stops new
 * rows from being added. AppliedPassivityBlockRule takes the first passivity block, sets its table
 * flags so rows can only be removed, makes each row read-only and calls CalculateFrequency on it.
 * CalculateFrequency reads three integer inputs from the row, using the ParamIds that the relation
 * lists as initiative entries. It converts the offset index through GetOffset and writes the
 * result into the row parameter named by the passivity block entry with Index 0.
 * CalculateRulePattern only stores the relation in _relation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataBaseService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// DRANONO ChannelFREQ 적용 템플릿에 복합룰 목록에 적용되지 않았던 파라메타를 추가한다.
    /// </summary>
    public class DRANONOPreChannelFrequencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set by CalculateRulePattern with the most recent relation.
        /// </summary>
        private ComplexLink _relation = null;
        /// <summary>
        /// 적용 제품 타입을 반환한다.
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.COU_DRANONO_DEMO;
        }

        /// <summary>
        /// 복합룰 ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return (int)LinkType.DRANONOPreChannelFrequency;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            _relation = relation;
        }

        /// <summary>
        /// Example: start frequency 3, raster index 100 and offset index 1 give 300 + 2.5 + 0.00625
        /// = 302.50625, written after the ×1000000 scaling as about 302506250. Each input must
        /// parse with int.Parse; a non-integer string throws, and the rows after it are not
        /// processed.
        /// </summary>
        private void CalculateFrequency(RowItemParam row , ComplexLink relation) {
            //계산 공식: (DRANONO_BAND_CLASS_TRUE_START_FREQUENCY)*100 + (DRANONO_CHANNEL_RASTER_INDEX)*0.025 + DRANONO_CHANNEL_CENTER_OFFSET_INDEX
            var FREQbase = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            var DRANONO_CHANNEL_RASTER_INDEXbase = row.GetParamByParamId(
                relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)DRANONOPreChannelFrequencyRuleType.DRANONO_CHANNEL_RASTER_INDEX).ParamId);
            var DRANONO_BAND_CLASS_TRUE_START_FREQUENCYbase = row.GetParamByParamId(
                relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)DRANONOPreChannelFrequencyRuleType.DRANONO_BAND_CLASS_TRUE_START_FREQUENCY).ParamId);
            var DRANONO_CHANNEL_CENTER_OFFSET_INDEXbase = row.GetParamByParamId(
                relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)DRANONOPreChannelFrequencyRuleType.DRANONO_CHANNEL_CENTER_OFFSET_INDEX).ParamId);


            var offset = GetOffset(int.Parse(DRANONO_CHANNEL_CENTER_OFFSET_INDEXbase.Value));
            var DRANONO_BAND_CLASS_TRUE_START_FREQUENCY = int.Parse(DRANONO_BAND_CLASS_TRUE_START_FREQUENCYbase.Value);
            var DRANONO_CHANNEL_RASTER_INDEX = int.Parse(DRANONO_CHANNEL_RASTER_INDEXbase.Value);

            FREQbase.Value = (((DRANONO_BAND_CLASS_TRUE_START_FREQUENCY * 100) + (DRANONO_CHANNEL_RASTER_INDEX * 0.025) + offset) * 1000000).ToString();
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            BlockData blockData = passivityBlockDatas.FirstOrDefault();
            if (blockData == null || blockData.Table == null)
            {
                return null;
            }

            // All three add modes are switched off and delete stays on, so the table can only
            // shrink from the rows it already has.
            blockData.Table.CanAdd = false;
            blockData.Table.CanBatchAdd = false;
            blockData.Table.CanCustomAdd = false;
            blockData.Table.CanDelete = true;

            if (blockData.Table.RowParams != null && blockData.Table.RowParams.Count > 0)
            {
                // ToList snapshots the rows before iterating; each row becomes read-only but
                // removable, and its frequency is overwritten from its own inputs.
                blockData.Table.RowParams.ToList().ForEach(row =>
                {
                    row.CanEdit = false;
                    row.CanRemove = true;
                    CalculateFrequency(row, relation);
                });
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// 오프셋계산방식을 추가한다.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double GetOffset(int val) {
            // Offset index 1 gives +0.00625, 2 gives −0.00625 and 3 gives +0.0125; 0 and any other
            // value add no offset.
            switch (val)
            {
                case 0:
                    return 0;
                case 1:
                    return 0.00625;
                case 2:
                    return -0.00625;
                case 3:
                    return 0.0125;
                default: return 0;
            }
        }

    }
}
