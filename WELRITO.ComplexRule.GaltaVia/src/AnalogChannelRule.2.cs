/*
 * Builds the list of channels that can be chosen in a scan-list table and applies it to that
 * table. AppliedPassivityBlockRule reads every row of the channel block and keeps a row when its
 * scan-type attached value is not "2" and its designated-channel-type attached value is not "0".
 * Kept rows are keyed by their 1-based position, with key "0" reserved for None. That list becomes
 * the option range of the scan-list parameter in the template row and in every data row. A stored
 * selection is remapped by channel name when RulePattern is 1, which the two Calculate methods set
 * beforehand, or when a filtering parameter is edited in the UI.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// AnalogChannelRule
    /// </summary>
    public class AnalogChannelRule : ComlpexRuleBase
    {
        /// <summary>
        /// DefaultValue
        /// </summary>
        private const int DefaultValue = 0;

        /// <summary>
        /// Type
        /// </summary>
        public override int GetLinkType()
        {
            return 2012;
        }

        /// <summary>
        /// Product type
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PMR446Type;
        }

        /// <summary>
        /// With the table parameter linkage
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // RulePattern becomes 1 when either argument is non-null and stays 0 only when both
            // are null; a value of 1 makes AppliedPassivityBlockRule remap every row's scan-list
            // value.
            this.RulePattern = DefaultValue;
            if (relation != null || e != null)
            {
                this.RulePattern = 1;
            }
        }

        /// <summary>
        /// No parameter is linked with a table parameter
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // Non-table changes leave RulePattern at 0, so the remap in AppliedPassivityBlockRule
            // then runs only for UI edits of the two filtering parameters.
            this.RulePattern = DefaultValue;
        }

       
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null without touching the blocks.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Maps option key to display text; key "0" always means None, which is why channel
            // keys start at 1.
            var scanList = new Dictionary<string, string>();
            scanList.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            // The channel block is the passivity block whose Index is 1; the relation is expected
            // to contain such an entry.
            var channelBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId);
            if (channelBlock == null || channelBlock.Table2D == null || channelBlock.Table2D.TableParams == null)
            {
                return null;
            }

            // Initiative Index 1 gives the scan-type attached-data id and Index 2 the
            // designated-channel-type id; both are looked up in each channel row's AttachedData,
            // which must contain both.
            int scanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int designatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            for (int i = 0; i < channelBlock.Table2D.TableParams.Count; i++)
            {
                var rowParam = channelBlock.Table2D.TableParams[i];
                if (rowParam != null)
                {
                    var attachedData = rowParam.AttachedData;
                    {
                        if (!attachedData.FirstOrDefault(x => x.Id == scanTypeId).Value.Equals("2"))
                        {
                            var attachedData2 = rowParam.AttachedData;
                            // The unbraced if below is the body of this one, so both tests must
                            // pass. Example: with three rows where the second has scan type "2",
                            // the list becomes {"0": None, "1": first name, "3": third name}; keys
                            // keep the row position, so gaps are possible.
                            if (!attachedData2.FirstOrDefault(x => x.Id == designatedCHChTypeId).Value.Equals("0"))
                            if (!scanList.ContainsKey((i + 1).ToString()))
                            {
                                scanList.Add((i + 1).ToString(), channelBlock.Table2D.TableParams[i].Name);
                            }
                        }
                    }
                }
            }

            // The scan-list block is the passivity block with Index 0, and its DataTemplate row is
            // updated along with its data rows.
            var passivityScanlistBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            var rows = new List<RowItemParam>();
            rows.Add(passivityScanlistBlock.Table.DataTemplate);
            rows.AddRange(passivityScanlistBlock.Table.RowParams);

            foreach (var item in rows)
            {
                // The scan-list parameter comes from position 0 of PassivityBlockCollection and
                // the display-channel parameter from position 2; these are read by position, not
                // by Index.
                var scanlistPb = item.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (scanlistPb != null)
                {
                    if (this.RulePattern == 1)
                    {
                        // The stored value becomes the key of the channel whose name equals the
                        // parameter's UiValue, so the same channel stays selected after keys
                        // shift; a name no longer listed falls back to "0". Example: a UiValue
                        // equal to the third row's name becomes "3".
                        var value = scanList.ContainsValue(scanlistPb.UiValue) ? scanList.FirstOrDefault(x => x.Value == scanlistPb.UiValue).Key.ToString() : "0";
                        scanlistPb.SetRamValue(value, false);
                    }

                    // Editing the scan-type or designated-channel-type parameter in the UI
                    // triggers the same remap even when RulePattern is 0.
                    if (args != null && args.Source == UpdateSource.UiEdit)
                    {
                        var rowArgs = args as ValueChangedArgs;
                        if (rowArgs.CurrentParamBase.Id == scanTypeId || rowArgs.CurrentParamBase.Id == designatedCHChTypeId)
                        {
                            var value = scanList.ContainsValue(scanlistPb.UiValue) ? scanList.FirstOrDefault(x => x.Value == scanlistPb.UiValue).Key.ToString() : "0";
                            scanlistPb.SetRamValue(value, false);
                        }
                    }

                    // The range is applied after the remap, so the key written by SetRamValue is
                    // already one of the new options.
                    scanlistPb.SetRange(scanList, true);
                    scanlistPb.HadDefaultValue = false;
                    // With no scan list selected, the display-channel parameter in the same row is
                    // forced to "0" and disabled.
                    if (scanlistPb.Value == "0")
                    {
                        var displayChannelBlockPb = item.GetParamByParamId(relation.PassivityBlockCollection[2].ParamId);
                        displayChannelBlockPb.Value = "0";
                        displayChannelBlockPb.Enable = false;
                    }
                }
            }

            return passivityBlockDatas;
        }
    }
}
