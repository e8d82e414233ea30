/*
 * When a table row changes and any of three settings takes a trigger value, removes entries that
 * point at that row's position from the passive block's 2D table. AppliedPassivityParamRule reads
 * initiative params chosen by their relation index, tests three of them, and passes the changed
 * row's position to DeleteChannelFromRoamList, which edits that table in place. The passive params
 * come back unchanged, so the rule acts only through this side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class DigitalFrequency : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2016;
        }

        public override LinkProductType GetProdcutType()
        {

            return LinkProductType.GT39001_H2;
        }
        /// <summary>
        /// Returns null when any input is missing or empty, or when args is not a row change;
        /// otherwise it returns passivityParamBases as given.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                    || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            // Only RowChangedArgs carries the current table and row, and both are needed to work
            // out the index.
            RowChangedArgs xargs = args as RowChangedArgs;
            if (xargs == null)
            {
                return null;
            }



            // Each lookup takes the relation's initiative entry at a fixed Index (0 to 4), then
            // finds the param with that ParamId; a relation with no entry at one of these indexes
            // makes FirstOrDefault return null and the ParamId read throw.
            var params1 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            var params2 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            var channelMode = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
            var httpType = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
            var radioType = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
            // One matching test is enough to trigger the removal.
            if (channelMode.Value == "0" || httpType.Value.Equals("1") || radioType.Value =="0")
            {
                // The zero-based position of the edited row in its own table.
                var index = xargs.CurrentTable.GetIndex(xargs.CurrentRow);
                var passivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
                DeleteChannelFromRoamList(index, template, passivityBlock);
            }
            return passivityParamBases;
        }

        private void DeleteChannelFromRoamList(int index, TemplateBase template, PassivityBlock block)
        {
            var roamListData = BlockDataFactory.Instance.FindBlockData(block.BlockId, template);
            if (roamListData == null || roamListData.Table2D == null || roamListData.Table2D.TableParams == null)
            {
                return;
            }
            for (int i = 0; i < roamListData.Table2D.TableParams.Count; i++)
            {
                TableParam row = roamListData.Table2D.TableParams[i];
                if (row != null)
                {
                    for (int j = 0; j < row.RowParams.Count; j++)
                    {
                        ParamBase param = row.RowParams[j].GetParamByParamId(block.ParamId);
                        if (param != null)
                        {
                            int value = index;
                            // Worked example: for a changed row at index 2, an entry holding "3"
                            // is removed when the param's Min is 1, and an entry holding "2" is
                            // removed otherwise.
                            if (param.Min.ToString() == "1")//如果 最小值是1，那么索引值要+1
                            {
                                value += 1;
                            }
                            if (param.Value == (value).ToString())
                            {
                                // Only the first matching entry in each outer row is removed;
                                // breaking right after RemoveAt avoids reading the shifted
                                // entries.
                                row.RowParams.RemoveAt(j);
                                break;
                            }

                        }
                    }
                }
            }
        }
    }
}
