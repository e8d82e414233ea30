/*
 * On creation of a template whose model number has "V1" at indexes 17 and 18, fixes two tables,
 * one for digital and one for analog channels, to three rows and writes set values into two
 * parameters of each row. AppliedPassivityBlockRule acts only when no source args are given and
 * template.IsCreate is set. It then calls DigitalChannelHandle and AnalogChannelHandle. These two
 * have the same shape and differ only in the relation entries they look up and the constants they
 * write. Each one pads or trims its table to three rows, then gives row i's index and output
 * parameters the same value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 关联规则   添加单元时将所在的输入输出块母线分段隔离点  第三个
    /// </summary>
    public class B8V1CreateRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkRule.PDC直流耦合输出宽电压范围配置;
        }

        /// <summary>
        /// 是否适用PDC
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        /// <summary>
        /// 被动块规则
        /// </summary>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //PDC 增加隔离点 第三行
            if (relation == null || initiativeParamBases == null || passivityBlockDatas == null || template == null) return null;
            // A call with args, a template not being created, or a model number without "V1" at
            // indexes 17–18 returns null and leaves both tables as they are.
            if (args != null || !template.IsCreate || !template.ModelNumber.Substring(17, 2).Equals("V1")) return null;
            
            // The digital handler runs before the analog one; an early return inside either
            // handler does not stop the other.
            DigitalChannelHandle(template, relation);
            AnalogChannelHandle(template, relation);
            return passivityBlockDatas;
        }
      
        /// <summary>
        /// 母线隔离点
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        private void DigitalChannelHandle(TemplateBase template, ComplexLink relation)
        {
            // The two passive block entries are matched by Index, and the index entry also
            // supplies the block that gets edited.
            var pivI = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)SRelationType.DigitalChannelLinkBusDividerPointIndex);
            var pviO = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)SRelationType.DigitalChannelLinkBusDividerPointOutput);
            //digital
            BlockData data = BlockDataFactory.Instance.FindBlockData(pivI.BlockId, template); //1
            // A missing table, or one with no rows, is left alone, so padding only happens to a
            // table that already has at least one row.
            if (data == null || data.Table == null || data.Table.RowParams == null || !data.Table.RowParams.Any()) return;
            // Example: a one-row table gets two default rows added; a five-row table loses its
            // last row on each pass, first index 4 and then index 3, until three rows remain.
            if (data.Table.RowParams.Count < 3)
                data.Table.AddSimpleDefaultRows(3 - data.Table.RowParams.Count);

            for (; data.Table.RowParams.Count > 3; )
            {
                data.Table.DeleteRow(data.Table.RowParams.Count - 1);
            }
            // The row position picks the constant, and the same string is written into both
            // parameters of that row.
            for (int i = 0; i < data.Table.RowParams.Count; i++) //2
            {
                var row = data.Table.RowParams[i];
                var pa = row.GetParamByParamId(pivI.ParamId);
                var pb = row.GetParamByParamId(pviO.ParamId);
                // A row without the index parameter stops the loop, and a row without the output
                // parameter ends the method; rows handled before it keep their new values.
                if (pa == null) break;
                if (pb == null) return;
                if (i == 0) 
                {
                    pa.SetUIValue("137.325", false);
                    pb.SetUIValue("137.325", false);
                }
                else if (1 == i)
                {
                    pa.SetUIValue("156.325", false);
                    pb.SetUIValue("156.325", false);
                }
                else if (2 == i)
                {
                    pa.SetUIValue("172.675", false);
                    pb.SetUIValue("172.675", false);
                }
            }
        }
        /// <summary>
        /// 母线隔离点
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        private void AnalogChannelHandle(TemplateBase template, ComplexLink relation)
        {
            // Follows DigitalChannelHandle step for step, using the analog relation entries and
            // their own three constants.
            var pi = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)SRelationType.AnalogChannelLinkBusDividerPointIndex);
            var po = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)SRelationType.AnalogChannelLinkBusDividerPointOutput);
            //analog
            BlockData data = BlockDataFactory.Instance.FindBlockData(pi.BlockId, template); //1
            if (data == null || data.Table == null || data.Table.RowParams == null || !data.Table.RowParams.Any()) return;
            // Same normalisation as the digital table: under three rows are padded and over three
            // are trimmed from the end.
            if (data.Table.RowParams.Count < 3)
                data.Table.AddSimpleDefaultRows(3 - data.Table.RowParams.Count);

            for (; data.Table.RowParams.Count > 3; )
            {
                data.Table.DeleteRow(data.Table.RowParams.Count - 1);
            }
            for (int i = 0; i < data.Table.RowParams.Count; i++) //2
            {
                var row = data.Table.RowParams[i];
                var pa = row.GetParamByParamId(pi.ParamId);
                var pb = row.GetParamByParamId(po.ParamId);
                if (pa == null) break;
                if (pb == null) return;

                if (i == 0)
                {
                    pa.SetUIValue("136.225", false);
                    pb.SetUIValue("136.225", false);
                }
                else if (1 == i)
                {
                    pa.SetUIValue("155.225", false);
                    pb.SetUIValue("155.225", false);
                }
                else if (2 == i)
                {
                    pa.SetUIValue("173.775", false);
                    pb.SetUIValue("173.775", false);
                }
            }
        }
    }
}
