/*
 * Keeps a DRANONO home-group parameter in step with row and table edits for link type 6004 and the
 * MPTT product. AppliedPassivityParamRule chooses what to do from the type of its args. Row
 * deletions go through DeleteRow, which removes the deleted indexes from the home-group
 * parameter's value range and resets its value if that value was deleted. The related table rows
 * are then deleted as well. Table additions and virtual updates rebuild virtual parameters through
 * LinkRuleService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using G2CPS.DBService;

namespace WELRITO.ComplexRule
{
    public class UpdateDRANONOHomeGroupRule :VirtualUpdateComplexBase
    {
        /// <summary>
        /// Sentinel written as the home-group value when the selected group is among the deleted
        /// indexes.
        /// </summary>
        private readonly int noneValue = -1;
        /// <summary>
        /// Id of the attached-data entry that DeleteRow compares with the folder number to find the
        /// matching table.
        /// </summary>
        private readonly int DRANONOStaticFolderID = 4513;

        public override int GetLinkType()
        {
            return 6004;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPTT;
        }
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // The rule ends early when any input is missing, when the initiative collection is
            // empty, for row-change and pre-save checks, and when the passive collection holds
            // exactly one parameter.
            if (null == relation || null == initiativeParamBases || null == passivityParamBases || !initiativeParamBases.Any())
            {
                return null;
            }

            if (args is RowValueChangedArgs || args is CheckCurrentRowBeforeSaveArgs)
            {
                return null;
            }

            if (1 == passivityParamBases.Count)
            {
                return null;
            }

            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                // In the passive relation, slot 3 is the home-group parameter and slot 2 is the
                // home folder, whose value DeleteRow parses as a folder number.
                WELRITO.Data.BusinessData.ParamBase dranonoHomeGroupParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                WELRITO.Data.BusinessData.ParamBase dranonoHomeFloderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

                if (null != dranonoHomeGroupParam && null != dranonoHomeFloderParam)
                {
                    DeleteRow(dranonoHomeGroupParam, dranonoHomeFloderParam, args, relation,template);
                }

                // Related table rows are deleted even when one of the two parameters was not
                // found.
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);

                

                // The list holds only the home-group parameter, which is null when no passive
                // parameter matched slot 3.
                return new List<WELRITO.Data.BusinessData.ParamBase> { dranonoHomeGroupParam };
            }
            else
            {
                if (args is AddTableArgs)
                {
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as AddTableArgs).AddTable);
                }
                else if (args is BatchAddRowArgs)
                {
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
                }
                else if (args is UpdateVirtualArgs)
                {
                    var table = (args as UpdateVirtualArgs).CurrentTable;
                    foreach (var row in table.RowParams)
                    {
                        // Virtual parameters with Id -65535 are removed from every row before the
                        // table's virtual parameters are initialized again.
                        row.VirtualParams.RemoveAll(p => p.Id == -65535);
                    }
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
                }
                else if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
                {
                    // Any other args, except table deletions, rebuild the virtual parameters of
                    // the whole block that the first passive parameter belongs to.
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, relation.PassivityParamCollection.FirstOrDefault().BlockId);
                }
                return null;
            }
        }


        private void DeleteRow(WELRITO.Data.BusinessData.ParamBase dranonoHomeGroupParam, WELRITO.Data.BusinessData.ParamBase dranonoHomeFloderParam
            , BaseSourceArgs args, ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            // Only single-row and batch-row deletions are handled.
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

             var block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);

             int dranonoHomeGroup = noneValue;
             // A folder value that is not an integer, such as "abc", or that is negative, such as
             // "-1", stops the deletion.
             if (!int.TryParse(dranonoHomeFloderParam.Value, out dranonoHomeGroup))
             {
                 dranonoHomeGroup = noneValue;
             }
             if (dranonoHomeGroup < 0)
             {
                 return;
             }

             WELRITO.Data.BusinessData.TableParam table = null;
             // Scans every table in the block for attached data with Id 4513 equal to the folder
             // number. If several tables match, the last one is kept, and the method goes on only
             // when at least one matched.
             foreach(var item in block.Table2D.TableParams)
             {
                 var attachedData = item.AttachedData;
                 if (attachedData.FirstOrDefault(x => x.Id == DRANONOStaticFolderID).Value.Equals(dranonoHomeGroup.ToString()))
                 {
                     table = item;
                 }
             }

             if (null == table)
             {
                 return;
             }

            List<int> deleteIndexs = new List<int>();
            // The deleted row's index comes from passive slot 4 when the deletion starts in the
            // initiative block, and from passive slot 0 when it starts in the passive block. A row
            // from any other block, or one whose value is not an integer, adds nothing.
            if (args is DeleteRowArgs)
            {
                DeleteRowArgs deleteArgs = args as DeleteRowArgs;
                int index = 0;
                string value = null;
                if (deleteArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) //From Initiative
                {
                    value = deleteArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId).Value;
                }
                else if (deleteArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//From Passivity
                {
                    value = deleteArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId).Value;
                }

                if (int.TryParse(value, out index))
                {
                    deleteIndexs.Add(index);
                }
            }                
             else if (args is BatchDeleteRowArgs)
             {
                // Batch deletions use the same slot choice for each deleted row.
                BatchDeleteRowArgs deleteArgs = args as BatchDeleteRowArgs;
                if (deleteArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) //From Initiative
                {
                    deleteArgs.DeletedRows.ToList().ForEach(x => {
                        int index = 0;
                        if (int.TryParse(x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 4).ParamId).Value, out index))
                        {
                            deleteIndexs.Add(index);
                        }
                    });
                }
                else if (deleteArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId )//From Passivity
                {
                    deleteArgs.DeletedRows.ToList().ForEach(x => {
                        int index = 0;
                        if (int.TryParse(x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId).Value, out index))
                        {
                            deleteIndexs.Add(index);
                        }
                    });
                }
            }

            if (!deleteIndexs.Any())
            {
                return;
            }

            if (null == dranonoHomeGroupParam.CollectionRange)
            {
                return;
            }
            var values = dranonoHomeGroupParam.CollectionRange.Values;
            if (null == values || !values.Any())
            {
                return;
            }

            // Range keys are sorted as strings, so "10" comes before "2". Each key must parse as
            // an integer, or int.Parse below throws.
            var keys = values.Keys.ToList();
            keys.Sort();

            Dictionary<string, string> newRange = new Dictionary<string, string>();

            // Copies every range entry whose index was not deleted; for example, keys 1, 2 and 3
            // with index 2 deleted leave 1 and 3.
            for (int i = 0; i < keys.Count; i++)
            {
                if (!deleteIndexs.Contains(int.Parse(keys[i])))
                {
                    newRange.Add(keys[i], values[keys[i]]);
                }
            }

            dranonoHomeGroupParam.SetRange(newRange,true);

            int index0 = -1;
            // If the current value is not an integer, TryParse leaves index0 at 0 rather than -1,
            // so "0" is written back.
            int.TryParse(dranonoHomeGroupParam.Value, out index0);

            // A deleted current value becomes -1; for example, value 2 with index 2 deleted writes
            // "-1", while value 3 is written back unchanged.
            if (deleteIndexs.Contains(index0))
            {
                index0 = noneValue;
            }

            dranonoHomeGroupParam.SetRamValue(index0.ToString(), false);
        }

    }
}
