/*
 * A PDC link rule (link type 9004) rebuilds the choice lists of two priority-channel params
 * attached to each scan-list table. When args are given, it runs only for a row delete or batch
 * delete on the block of the Index 0 or Index 1 initiative config. With null args, it first resets
 * the priority entries of the attach template to a lone "0"/None choice. For every table in the
 * Index 2 passivity block, UpdateData then lists the table's channel IDs as choices. It sends a
 * priority whose channel is gone back to "0" and removes each priority's pick from the other's
 * list. The result is null when the scan-list block has no tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using System.ComponentModel.Composition;
using WELRITO.Data.DialService;
using DotNet.Language;
using WELRITO.ComplexRule;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    [Export(typeof(IComplexRule))]
    public class ChDeletePrChSourceRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pdc;
        }
        public override int GetLinkType()
        {
            return 9004;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
                                                                         ICollection<BlockData> passivityBlockDatas,
                                                                         ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A template is required because the scan-list block is looked up through it.
            if (relation == null || initiativeParamBases == null || passivityBlockDatas == null || template == null)
            {
                return null;
            }

            var tableIdParamCfg = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var Ch1IdParamCfg = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (args != null)
            {
                // Deletes from either of the two initiative blocks trigger a rebuild. Every other
                // kind of change, or a change in another block, returns null.
                if ((args.GetBlockId() != tableIdParamCfg.BlockId && args.GetBlockId() != Ch1IdParamCfg.BlockId) ||
                    !((args is DeleteRowArgs) || (args is BatchDeleteRowArgs)))
                {
                    return null;
                }
            }

            var priorityCh1ParamCfg = relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 0);
            var priorityCh2ParamCfg = relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 1);
            var scanListChIdParamCfg = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            // The Index 0 and Index 1 passivity configs supply only the param IDs of the two
            // priorities. The Index 2 config supplies the scan-list block and its channel-ID
            // param.
            var scanListBlockData = BlockDataFactory.Instance.FindBlockData(scanListChIdParamCfg.BlockId, template);

            if (args == null)
            {
                InitAttachTemplate(scanListBlockData, priorityCh1ParamCfg.ParamId, priorityCh2ParamCfg.ParamId);
            }

            // An empty table list returns null even after the template reset above has run.
            if (scanListBlockData.Table2D.TableParams != null && scanListBlockData.Table2D.TableParams.Count > 0)
            {
                foreach (var tableParam in scanListBlockData.Table2D.TableParams)
                {
                    UpdateData(tableParam, priorityCh1ParamCfg.ParamId, priorityCh2ParamCfg.ParamId, scanListChIdParamCfg.ParamId);
                }
            }
            else
            {
                return null;
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// Entries in AttachDataTemplate are matched by Id. Each gets a range holding only "0",
        /// shown as the localized "None", and the value "0".
        /// </summary>
        private void InitAttachTemplate(BlockData scanListBlock, int priorityCh1ParamId, int priorityCh2ParamId)
        {
            var noChannel = LanguagePackage.FindKey("None");
            var priority1DicSource = new Dictionary<string, string>();
            var priority2DicSource = new Dictionary<string, string>();
            priority1DicSource.Add("0", noChannel);
            priority2DicSource.Add("0", noChannel);
            var priority1 = scanListBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == priorityCh1ParamId);
            var priority2 = scanListBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == priorityCh2ParamId);
            priority1.SetRange(priority1DicSource, true);
            priority2.SetRange(priority2DicSource, true);
            priority1.Value = "0";
            priority2.Value = "0";
        }

        private void UpdateData(TableParam scanListTable, int priorityCh1ParamId, int priorityCh2ParamId, int ScanListChIdParamId)
        {
            // Fresh dictionaries are built for each table, so choices never leak from one table to
            // another.
            var noChannel = LanguagePackage.FindKey("None");
            var priority1DicSource = new Dictionary<string, string>();
            var priority2DicSource = new Dictionary<string, string>();
            priority1DicSource.Add("0", noChannel);
            priority2DicSource.Add("0", noChannel);

            var cp1 = scanListTable.AttachedData.FirstOrDefault(x => x.Id == priorityCh1ParamId);
            var cp2 = scanListTable.AttachedData.FirstOrDefault(x => x.Id == priorityCh2ParamId);
            // Each row adds its channel-ID value as the key, shown with the value of the row's
            // PCHMODE virtual param. A duplicate ID, or an ID equal to "0", makes Dictionary.Add
            // throw ArgumentException.
            foreach (var rowItemParam in scanListTable.RowParams)
            {
                var pbCipherChId = rowItemParam.GetParamByParamId(ScanListChIdParamId);
                var cipherChMode = rowItemParam.VirtualParams.Where(x => x.Id == (int)VirtualParamIds.PCHMODE).FirstOrDefault();
                priority1DicSource.Add(pbCipherChId.Value, cipherChMode.Value);
                priority2DicSource.Add(pbCipherChId.Value, cipherChMode.Value);
            }
            //以下的代码会修改源数据的值，不能统一在updatedataa之后修改，否则updatedata会找不到对应的改变的值
            if ( cp1.Value != "0")
            {
                // A priority-1 channel still present in the table stays selected and is dropped
                // from priority 2's choices. A channel no longer in the table sends priority 1
                // back to "0".
                if( priority1DicSource.Keys.Contains( cp1.Value))
                {
                    priority2DicSource.Remove(cp1.Value);
                }
                else
                {
                    cp1.Value = "0";
                }
            }
            // This lookup runs after priority 1's pick has been removed from priority2DicSource.
            // With rows 3 and 5, cp1 = "3" and cp2 = "3", cp2 is not found and becomes "0", while
            // priority 1 keeps 3.
            if (cp2.Value != "0")
            {
                if (priority2DicSource.Keys.Contains(cp2.Value))
                {
                    priority1DicSource.Remove(cp2.Value);
                }
                else
                {
                    cp2.Value = "0";
                }
            }
            // Ranges are applied only after both values have been settled against the final
            // dictionaries.
            cp1.SetRange(priority1DicSource, true);
            cp2.SetRange(priority2DicSource, true);
          
        }

        /// <summary>
        /// Returns the first table whose attached data holds a param with the same UniqueId as pb.
        /// It returns null when there is no match or when Table2D is null.
        /// </summary>
        private TableParam GetTableParam(BlockData scanListBlock, ParamBase pb)
        {
            if (scanListBlock.Table2D != null)
            {
                foreach (var targat in scanListBlock.Table2D.TableParams)
                {
                    foreach (var targetPb in targat.AttachedData)
                    {
                        if (targetPb.UniqueId == pb.UniqueId)
                        {
                            return targat;
                        }
                    }
                }
            }
           
            return null;
        }
    }
}
