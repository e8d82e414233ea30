/*
 * Rebuilds a result block from a source ROIP block. The source and result blocks are located
 * through the block ids of the index-0 link entries on each side. The result block is cleared, and
 * the source rows are sorted by their FW ROIP ID. One default row is added per source row, and
 * each result row i is filled from sorted source row i. The method always returns null. Its effect
 * is carried entirely by the modified result block.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// ROIP数据块同步规则
    /// </summary>
    public class ROIPSynchronizationRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase

        public override int GetLinkType()
        {
            return (int)LinkType.ROIPSynchronization;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GRBSL2; 
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            //初始数据块参数: FW ROIP ID, Dest IPAddr
            int fwRoipId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int destIpAddrId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            
            BlockData initiativeBlockData =
                BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            
            //结果数据块参数： Dest IPAddr, Dest Port
            int destIpAddrId2 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int destPortId2 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            
            BlockData passiveBlockData =
                BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            
            if (initiativeBlockData == null || initiativeBlockData.Table == null ||
                initiativeBlockData.Table.RowParams == null || passiveBlockData == null || passiveBlockData.Table == null ||
                passiveBlockData.Table.RowParams == null)
            {
                return null;
            }
            
            //清空结果数据块
            passiveBlockData.Table.DeleteAllRows();

            //拿到初始数据: 所有ROIP的行参数列表
            List<RowItemParam> rowList = initiativeBlockData.Table.RowParams.ToList();
            if (!rowList.Any())
            {
                return null;
            }
            
            //根据FW ROIP ID从小到大排序
            rowList.Sort((m, n) =>
            {
                // The sort compares FW ROIP IDs as integers, so "10" comes after "9". A value that
                // cannot be converted makes Convert.ToInt32 throw and stops the rebuild. Example:
                // IDs 3, 1 and 2 are ordered 1, 2, 3, so result row 0 is filled from the row with
                // ID 1.
                return Convert.ToInt32(m.GetParamByParamId(fwRoipId).Value).CompareTo(Convert.ToInt32(n.GetParamByParamId(fwRoipId).Value));
            });
            
            //在结果数据块里添加x行 (x=源ROIP数)
            passiveBlockData.Table.AddSimpleDefaultRows(rowList.Count);

            // Rows are paired by position, which relies on AddSimpleDefaultRows having produced
            // exactly rowList.Count rows in an emptied table.
            for (int i = 0; i < rowList.Count; i++)
            {
                //目通数据块的第i行参数列表
                RowItemParam desRow = passiveBlockData.Table.GetRow(i);

                //源数据块的第i行参数列表
                RowItemParam sourRow = rowList[i];

                //结果数据块DestIP Param
                ParamBase desDestIpAddrParam = desRow.GetParamByParamId(destIpAddrId2);
                
                //结果数据块DestPort Param
                ParamBase desDestPortParam = desRow.GetParamByParamId(destPortId2);

                //源数据块FW ROIP Id Param
                ParamBase sourFwRoipParam = sourRow.GetParamByParamId(fwRoipId);

                //源数据块DestIP Param
                ParamBase sourDestIpParam = sourRow.GetParamByParamId(destIpAddrId);

                //给目标的dest ip和dest port赋值
                desDestIpAddrParam.SetRamValue(sourFwRoipParam.Value, false);
                desDestPortParam.SetRamValue(sourDestIpParam.Value, false);
            }

            return null;
            
        }

        #endregion
    }
}
