/*
 * A PDC link rule (link type 9013) reacts to a saved row change by comparing the source row with
 * the current row. It reads two initiative params from both rows and finds the receive-list block
 * through the Index 0 passivity config. Across every table of that block's 2D table, it does one
 * of two things. If the type value stops parsing as single dial, it deletes the rows holding the
 * old ID. If the ID changed while the type is single dial, it rewrites those rows to the new ID.
 * The two conditions exclude each other, so at most one of them runs per call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using System.ComponentModel.Composition;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule.LinkRule
{
    [Export(typeof(IComplexRule))]
    public class ContactSaveRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9013;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pdc;
        }

        /// <summary>
        /// Returns null on null or empty inputs, non-RowChangedArgs args, missing configs or a
        /// missing block, and the passivity collection otherwise.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            if (!(args is RowChangedArgs))
            {
                return null;
            }
            var rowChangedArgs = args as RowChangedArgs;
            if (rowChangedArgs == null)
            {
                return null;
            }

            // Index 0 holds the type value that goes to AnalyzingDialIdType, and Index 1 holds the
            // value that table rows are matched on.
            var contactIdIpConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var contactTypeIpConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (contactTypeIpConfig == null || contactIdIpConfig == null)
            {
                return null;
            }

            // sourceId and currentId read the param named by the Index 1 config, while sourceType
            // and currentType read the one named by the Index 0 config.
            var sourceId = rowChangedArgs.SourceRow.GetParamByParamId(contactTypeIpConfig.ParamId);
            var currentId = rowChangedArgs.CurrentRow.GetParamByParamId(contactTypeIpConfig.ParamId);
            var sourceType = rowChangedArgs.SourceRow.GetParamByParamId(contactIdIpConfig.ParamId);
            var currentType = rowChangedArgs.CurrentRow.GetParamByParamId(contactIdIpConfig.ParamId);

            var contactIdPpConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (contactIdPpConfig == null)
            {
                return null;
            }

            // The block is located through the passivity config's BlockId, and table rows are
            // matched by that config's ParamId.
            var rxListBlockData = BlockDataFactory.Instance.FindBlockData(contactIdPpConfig.BlockId, template);
            if (rxListBlockData == null)
            {
                return null;
            }

            //若用户修改单呼得到组呼则将单呼列表中这个ID的ITEM删除
            if (sourceType.Value.AnalyzingDialIdType() == DialIdType.SingleDial &&
                currentType.Value.AnalyzingDialIdType() != DialIdType.SingleDial)
            {
                foreach (var tableParam in rxListBlockData.Table2D.TableParams)
                {
                    DelteTableRows(tableParam, contactIdPpConfig, sourceId);
                }
            }

            // This branch needs the current type to be single dial, and the delete branch above
            // needs it not to be, so a single call never does both. For example, an ID changed
            // from "5" to "7" while staying single dial turns each table row holding "5" into "7".
            if (sourceId.Value != currentId.Value && currentType.Value.AnalyzingDialIdType() == DialIdType.SingleDial)
            {
                foreach (var tableParam in rxListBlockData.Table2D.TableParams)
                {
                    AppliedIdChanged(tableParam, contactIdPpConfig, sourceId, currentId);
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Matching rows are copied with ToList before removal, so the ObservableCollection is not
        /// changed while the Where query is still enumerating it. Each Remove raises its own
        /// collection-changed notification.
        /// </summary>
        private static void DelteTableRows(TableParam tableParam, PassivityParam rxListBlockConfig, ParamBase sourceIdPb)
        {
            ObservableCollection<RowItemParam> rowCollection = tableParam.RowParams;
            var rowItems = rowCollection.Where(x => x.GetParamByParamId(rxListBlockConfig.ParamId).Value == sourceIdPb.Value).ToList();
            foreach (var rowItem in rowItems)
            {
                rowCollection.Remove(rowItem);
            }
        }

        /// <summary>
        /// Rows are matched on the old ID value, and each match gets the new value through
        /// SetRamValue with false as the second argument. Rows keep their position in the
        /// collection.
        /// </summary>
        private void AppliedIdChanged(TableParam tableParam, PassivityParam rxListBlockConfig, ParamBase sourceIdPb, ParamBase currentIdPb)
        {
            ObservableCollection<RowItemParam> rowCollection = tableParam.RowParams;
            var rowItems = rowCollection.Where(x => x.GetParamByParamId(rxListBlockConfig.ParamId).Value == sourceIdPb.Value).ToList();
            rowItems.ForEach(x =>
              {
                  var pb = x.GetParamByParamId(rxListBlockConfig.ParamId);
                  if (pb != null)
                  {
                      pb.SetRamValue(currentIdPb.Value, false);
                  }
              });
        }
    }
}
