/*
 * A PDC link rule (link type 9012) keeps a row's contact-ID parameter in step with the
 * contact-type parameter of the same row. With null args it sets the UI state of the ID in each
 * row of the block, and in the table's data template, from the current type value; no values
 * change on that pass. With a row-value change to the type parameter it locks the ID to AllCallId
 * or unlocks it and resets it to its default. Add-row and batch-add args return the passivity
 * params unchanged, and any other args return null.
 */
using System;
using System.Collections.Generic;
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
    public class ContactChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// Written into the contact ID when the type becomes AllDial, together with the NoneOrAll
        /// UI type and Enable false.
        /// </summary>
        private const string AllCallId = "16777215";
        public override int GetLinkType()
        {
            return 9012;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pdc;
        }

        /// <summary>
        /// Returns null on null or empty inputs, missing configs, the null-args pass and
        /// unsupported args; otherwise it returns the passivity collection it was given.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Both configs use Index 0, one on the initiative side for the type and one on the
            // passivity side for the ID. The block comes only from the type config, so both params
            // are read from the same row.
            var contactTypeIpConfig = relation.InitiativeParamCollection.FirstOrDefault(x=>x.Index == 0); 
            var contactIdPpConfig = relation.PassivityParamCollection.FirstOrDefault(x=>x.Index == 0); 
            if (contactTypeIpConfig == null || contactIdPpConfig == null)
            {
                return null;
            }

            if (args == null)
            {
                var rxListBlockData = BlockDataFactory.Instance.FindBlockData(contactTypeIpConfig.BlockId, template);
                if (rxListBlockData == null)
                {
                    return null;
                }

                var RowParams = new List<RowItemParam>();
                RowParams.AddRange(rxListBlockData.Table.RowParams);
                // The data template is handled like a row, so its ID param gets the same Enable
                // and UiType treatment as the rows already in the table.
                RowParams.Add(rxListBlockData.Table.DataTemplate);
                foreach(RowItemParam rowParam in RowParams)
                {
                    var contactTypePb = rowParam.GetParamByParamId(contactTypeIpConfig.ParamId);
                    var contactIdPb = rowParam.GetParamByParamId(contactIdPpConfig.ParamId);
                    if (contactTypePb.Value == ((int)DialIdType.AllDial).ToString())
                    {
                        contactIdPb.Enable = false;
                        contactIdPb.UiType = ParamUiType.NoneOrAll;
                    }
                    else
                    {
                        // Non-AllDial types only switch the UI type and leave Enable as it is.
                        contactIdPb.UiType = ParamUiType.NoneUintDropListEdit;
                    }
                }
                return null;
            }

            if (!(args is RowValueChangedArgs || args is AddRowArgs || args is BatchAddRowArgs))
            {
                return null;
            }

            // Add-row and batch-add args pass the filter above but are not RowValueChangedArgs, so
            // they return the passivity params untouched.
            var rowChangedArgs = args as RowValueChangedArgs;
            if (rowChangedArgs == null)
            {
                return passivityParamBases;
            }
            var changedparambase = rowChangedArgs.CurrentRow.GetParamByParamId(contactTypeIpConfig.ParamId);
            var contactIdParamBase = rowChangedArgs.CurrentRow.GetParamByParamId(contactIdPpConfig.ParamId);
            // Only edits to the type param act; edits to any other param in the row fall through
            // and return the passivity params unchanged.
            if (rowChangedArgs.ParamId == contactTypeIpConfig.ParamId)
            {
                // If the new value is not AllDial but ChangedValue is, the ID is reset to
                // DefaultValue, enabled and given the drop-list UI type. If neither is AllDial,
                // nothing changes.
                if (rowChangedArgs.CurrentParamBase.Value == ((int)DialIdType.AllDial).ToString())
                {
                    contactIdParamBase.Value = AllCallId;
                    contactIdParamBase.UiType = ParamUiType.NoneOrAll;
                    contactIdParamBase.Enable = false;
                }
                else if (rowChangedArgs.ChangedValue == ((int)DialIdType.AllDial).ToString())
                {
                    //奇怪的代码，但是不改
                    contactIdParamBase.Value = contactIdParamBase.DefaultValue;
                    contactIdParamBase.Enable = true;
                    contactIdParamBase.UiType = ParamUiType.NoneUintDropListEdit;
                }
            }

            return passivityParamBases;
        }
    }
}
