/*
 * Rebuilds the passive table of AP link type 1003 from the initiative table. The index-0 and
 * index-1 entries on each side give the block Ids and the two parameter Ids to copy. First the
 * passive table is emptied. The initiative rows are then sorted by the numeric value of their
 * index-0 parameter, the same number of default rows is added on the passive side, and passive row
 * i receives the two values of sorted initiative row i. Null is returned in all cases.
 */
using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class ROIPSynchronizationRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 1003;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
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

            //获取主动方的参数id
            int fwRoipId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;  //获取 0 列的：主动方 ROIP encryption 参数id
            int userNameId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;  //获取 1 列的：主动方 ROIP signaling protocol 参数id

            //获取主动方实时block
            var iniBlockData = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);

            //获取被动方的参数id
            int fwEncryptionId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId; //获取 0 列的：被动方 ROIP encryption 参数id
            int fwSignalingId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId; //获取 1 列的：被动方 ROIP signaling protocol 参数id

            //获取被动方实时block
            var fwBlockData = BlockDataFactory.Instance.FindBlockData(
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);

            if (iniBlockData == null || iniBlockData.Table == null || iniBlockData.Table.RowParams == null ||
                fwBlockData == null || fwBlockData.Table == null || fwBlockData.Table.RowParams == null)
            {
                return null;
            }

            //清空被动方 block
            fwBlockData.Table.DeleteAllRows();

            //获取 主动方的 block
            var rowItemParams = iniBlockData.Table.RowParams.ToList();
            if (!rowItemParams.Any())
            {
                return null;
            }

            //对主动方 block进行排序
            rowItemParams.Sort((m, n) =>
                Convert.ToInt32(m.GetParamByParamId(fwRoipId).Value)
                    .CompareTo(Convert.ToInt32(n.GetParamByParamId(fwRoipId).Value)));

            // The loop reads passive rows 0 to Count-1 with GetRow, and those rows come from this
            // call after the table was emptied.
            fwBlockData.Table.AddSimpleDefaultRows(rowItemParams.Count);

            for (var i = 0; i < rowItemParams.Count; i++)
            {
                var fwRowItem = fwBlockData.Table.GetRow(i);
                var iniRowItem = rowItemParams[i];

                var fwEncryption = fwRowItem.GetParamByParamId(fwEncryptionId);
                var fwSignaling = fwRowItem.GetParamByParamId(fwSignalingId);

                var iniEncryption = iniRowItem.GetParamByParamId(fwRoipId);
                var iniSignaling = iniRowItem.GetParamByParamId(userNameId);

                fwEncryption.SetRamValue(iniEncryption.Value, false);
                fwSignaling.SetRamValue(iniSignaling.Value, false);
            }

            return null;
        }
    }
}
