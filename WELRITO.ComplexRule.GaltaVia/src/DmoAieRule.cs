/*
 * Manages a table that has three cascading choice columns and an encryption-rule column. Every
 * call first pads the table to its configured fixed row count and turns off row adding and
 * deleting. Without a row-change event it copies the first key column's range into _AieSCValues,
 * locks each row and its encryption cell, and narrows the three columns' ranges row by row. On a
 * row change it narrows only the initiative parameters passed in. SetParamRange reads
 * _AieSCValues, which stays an empty dictionary until a non-row-change call has filled it.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class DmoAieRule : ComlpexRuleBase
    {
        /// <summary>
        /// Maps choice keys to labels, taken from the first key column's range; SetParamRange
        /// filters it by the keys "0" and "1", and later row-change calls reuse it.
        /// </summary>
        private Dictionary<string, string> _AieSCValues = new Dictionary<string, string>();
        private const string AieSCValue_EncrypteType = "1";
        private const string AieSCValue_NoEncrypte = "0";

        /// <summary>
        /// Read from the SerializeConfig singleton on each access; supplies the fixed-row settings
        /// per block.
        /// </summary>
        private WELRITO.Config.Config CPSConfig
        {
            get
            {
                return ((SerializeBase<WELRITO.Config.Config>)SerializeConfig.Instance).Config;
            }
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any args, including null, pass this check; only null or empty collections or a null
            // relation stop the rule.
            if (((initiativeParamBases == null) || (passivityParamBases == null)) || (((relation == null) || !initiativeParamBases.Any<ParamBase>()) || !passivityParamBases.Any<ParamBase>()))
            {
                return null;
            }
            // All four columns are looked up in the table of the block named by the first
            // initiative entry.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (((blockData == null) || (blockData.Table == null)) || (blockData.Table.RowParams == null))
            {
                return null;
            }
            // Runs on every pass, so the fixed rows and disabled add/delete flags are applied
            // before any range is touched.
            this.SetTableStatus(blockData);
            // Relation indexes 0, 1 and 2 select the three key columns and index 3 the
            // encryption-rule column, each by ParamId.
            ParamBase initiativeParamMax = (from u in initiativeParamBases
                                            where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 0 == x.Index).ParamId
                                            select u).FirstOrDefault<ParamBase>();
            ParamBase initiativeParamMid = (from u in initiativeParamBases
                                            where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 1 == x.Index).ParamId
                                            select u).FirstOrDefault<ParamBase>();
            ParamBase initiativeParamMin = (from u in initiativeParamBases
                                            where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 2 == x.Index).ParamId
                                            select u).FirstOrDefault<ParamBase>();
            ParamBase initiativeEncryptionRuleNo = (from u in initiativeParamBases
                                                    where u.Id == relation.InitiativeParamCollection.FirstOrDefault<InitiativeParam>(x => 3 == x.Index).ParamId
                                                    select u).FirstOrDefault<ParamBase>();
            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            // Anything that is not a RowValueChangedArgs, null included, is treated as
            // initialization and rebuilds every row.
            if ((args == null) || (rowArgs == null))
            {
                this.InitDmoAieSC(blockData, initiativeParamMax, initiativeParamMid, initiativeParamMin, initiativeEncryptionRuleNo);
                return passivityParamBases;
            }
            // On a row change only the passed-in parameters are narrowed, not each row of the
            // table.
            this.SetParamRange(initiativeParamMax, initiativeParamMid, initiativeParamMin);
            return passivityParamBases;
        }

        private void InitDmoAieSC(BlockData block, ParamBase initiativeParamMax, ParamBase initiativeParamMid, ParamBase initiativeParamMin, ParamBase initiativeEncryptionRuleNo)
        {
            // Taken from the first column's range before any narrowing; later SetRange calls on
            // that column draw from this copy, not from its current range.
            this._AieSCValues = initiativeParamMax.CollectionRange.Values.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, p => p.Value);
            // Iterates a ToList snapshot of the rows; each row becomes non-removable and its
            // encryption-rule cell is disabled before its ranges are set.
            block.Table.RowParams.ToList<RowItemParam>().ForEach(delegate (RowItemParam x) {
                x.CanRemove = false;
                x.GetParamByParamId(initiativeEncryptionRuleNo.Id).Enable = false;
                ParamBase paramMax = x.GetParamByParamId(initiativeParamMax.Id);
                ParamBase paramMid = x.GetParamByParamId(initiativeParamMid.Id);
                ParamBase paramMin = x.GetParamByParamId(initiativeParamMin.Id);
                this.SetParamRange(paramMax, paramMid, paramMin);
            });
        }

        /// <summary>
        /// Narrows the three ranges in cascade from the first column's value; combinations other
        /// than the four handled below leave every range as it is.
        /// </summary>
        private void SetParamRange(ParamBase paramMax, ParamBase paramMid, ParamBase paramMin)
        {
            // First column "0": it keeps every choice, while the second and third allow only key
            // "0".
            if (paramMax.Value == "0")
            {
                // ToDictionary builds a new dictionary for each SetRange call, so no two
                // parameters share one instance.
                paramMax.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                paramMid.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "0").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                paramMin.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "0").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
            }
            else if (paramMax.Value == "1")
            {
                // First "1" and second "0": the first two keep all choices and the third allows
                // only "0".
                if (paramMid.Value == "0")
                {
                    paramMax.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                    paramMid.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                    paramMin.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "0").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                }
                else if (paramMid.Value == "1")
                {
                    // With first and second both "1": a third "0" limits the first to "1" and
                    // leaves the others full; a third "1" limits the first two to "1" and leaves
                    // the third full.
                    if (paramMin.Value == "0")
                    {
                        paramMax.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "1").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                        paramMid.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                        paramMin.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                    }
                    else if (paramMin.Value == "1")
                    {
                        paramMax.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "1").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                        paramMid.SetRange(this._AieSCValues.Where<KeyValuePair<string, string>>(x => x.Key == "1").ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                        paramMin.SetRange(this._AieSCValues.ToDictionary<KeyValuePair<string, string>, string, string>(o => o.Key, k => k.Value), true);
                    }
                }
            }
        }

        private void SetTableStatus(BlockData block)
        {
            // The first TableParamFixedLinks entry whose BlockId equals this block's ID gives the
            // row count; with no entry the count is zero.
            TableParamFixedLink link = (from x in this.CPSConfig.TableParamFixedLinks
                                        where x.BlockId == block.ID
                                        select x).FirstOrDefault<TableParamFixedLink>();
            int fixedRows = (link == null) ? 0 : link.FixedCount;
            // Rows are only added, never removed, and the number added is fixedRows minus
            // Table.Count.
            if (block.Table.RowParams.Count < fixedRows)
            {
                block.Table.AddDefaultRows(fixedRows - block.Table.Count);
            }
            // All four add flags are cleared whether or not a fixed link exists.
            block.Table.CanAdd = false;
            block.Table.CanDelete = false;
            block.Table.CanBatchAdd = false;
            block.Table.CanCustomAdd = false;
        }

        public override int GetLinkType()
        {
            return 0xfa8;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMO;
        }
    }
}
