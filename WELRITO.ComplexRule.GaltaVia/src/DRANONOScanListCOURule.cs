/*
 * Copies values from a scan-list table into a two-dimensional folder table of a COU_DRANONO_DEMO
 * template. AppliedPassivityParamRule finds both blocks through BlockDataFactory, using the
 * BlockIds of the relation's first initiative entry and first passivity entry. It then walks every
 * row of every table in the 2D block. Column 0 of a row is read as an index into the scan-list
 * rows, and column 1 receives the value of the initiative ParamId from the row at that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataManager;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// DRANONO Scan List 적용 템플릿에 2차원 테이블에서 Folder Index 가 Folder_Visibility != 0 인경우
    /// staticScanList를 전송해야 하는 룰 
    /// </summary>
    public class DRANONOScanListCOURule : ComlpexRuleBase
    {
        public override bool IsNeedAppliedRule()
        {
            return false;
        }
        /// <summary>
        /// 적용 제품 타입을 반환한다.
        /// </summary>
        /// <returns></returns>
        public override WELRITO.Data.LinkProductType GetProdcutType()
        {
            return LinkProductType.COU_DRANONO_DEMO;
        }

        /// <summary>
        /// 복합룰 ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return (int)LinkRuleType.DRANONOScanListCOU;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            WELRITO.Config.ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
			{
				return null;
			}

            //연동파라메타 블록 데이터 객체
            BlockData selectedScanBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (selectedScanBlock == null||selectedScanBlock.Table == null || selectedScanBlock.Table.RowParams == null)
            { return null; }
            
            BlockData destParamBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection[0].BlockId, template, false);
            if (destParamBlock == null || destParamBlock.Table2D == null || destParamBlock.Table2D.TableParams == null) { return null; }

            var OnOffParamId = relation.PassivityParamCollection[0].ParamId;

            #region Adjacent
            for (Int32 i = 0; i < destParamBlock.Table2D.TableParams.Count; i++)
            {
                TableParam tableParam = destParamBlock.Table2D.TableParams[i];
                // Null tables and null rows are skipped instead of ending the pass, so one gap
                // does not stop the later tables.
                if (tableParam == null) { continue; }

                for (int v = 0; v < tableParam.RowParams.Count; v++)
                {
                    var row = tableParam.RowParams[v];
                    if (row == null) { continue; }
                    int index = 0;
                    // Example: a column 0 holding "2" copies the initiative parameter from
                    // scan-list row 2 into column 1; a non-numeric, negative or out-of-range index
                    // leaves the row unchanged.
                    if (int.TryParse(row.GetParam(0).Value,out index))
                    {
                        if (index >= 0 && selectedScanBlock.Table.RowParams.Count > index)
                        {
                            row.GetParam(1).Value = selectedScanBlock.Table.RowParams[index].GetParamByParamId(relation.InitiativeParamCollection[0].ParamId).Value;
                        }

                    }
                    
                }
            }
            #endregion
            // The edits go to the blocks found through BlockDataFactory, so the passivity
            // collection is returned as it was received.
            return passivityParamBases;
        }
    }
}
