/*
 * Keeps the subscribe and location-report-type params on each row of a channel data list in line
 * with three global params (control center ID, positioning control and GPS switch) and with the
 * site each row selects. AppliedPassivityParamRule reads the configured params and picks its work
 * by update source. InitRRSAndLocation sets each row's enable state, and
 * SetLocationReportTypeRange rebuilds each row's report-type choices. Both run on existing rows
 * and on the table's DataTemplate row, and where both run InitRRSAndLocation goes first, so any
 * reset it makes is then checked against the new range.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTContact
{
    public class XPTDataListAndRRSRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2075;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override void SetSerialNumber()
        {
            SerialNumber = 2;
        }

        /// <summary>
        /// Returns null when there is nothing to report or a list cannot be found. After a site
        /// change in a row it returns that row's two passive params, and otherwise an empty list
        /// even when rows were changed.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Update and switch value changes are ignored before any input checks, and no row is
            // touched.
            if (args != null)
            {
                if (args.Source == UpdateSource.UpdateValueChanged || args.Source == UpdateSource.SwitchValueChanged)
                {
                    return null;
                }
            }
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Initiative configs by Index are 0 control center ID, 1 channel site column, 2
            // positioning control and 3 GPS switch; passive configs are 0 subscribe and 1 location
            // report type.
            var positioningControlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var gpsSwitchConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var controlCenterIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var xptChannelSite = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var xptChannelList = BlockDataFactory.Instance.FindBlockData(xptChannelSite.BlockId, template);
            var enableConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var typeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // Items 4 and 5 are taken by list position, not by Index; the ParamId of item 5 is the
            // Id of the QuickGPS entry in a site row's attached data.
            var quickGpsIdIndexInDataList = relation.InitiativeParamCollection[5].ParamId;
            var siteDataItem = relation.InitiativeParamCollection[4];
            var siteDataList = BlockDataFactory.Instance.FindBlockData(siteDataItem.BlockId, template);
            if (xptChannelList == null || siteDataList == null)
            {
                return null;
            }
            var ccpb = initiativeParamBases.FirstOrDefault(x => x.Id == controlCenterIdConfig.ParamId);
            var pcpb = initiativeParamBases.FirstOrDefault(x => x.Id == positioningControlConfig.ParamId);
            var gpspb = initiativeParamBases.FirstOrDefault(x => x.Id == gpsSwitchConfig.ParamId);
            List<ParamBase> result = new List<ParamBase>();
            // No event args means full initialisation: enable state and range for every row, range
            // only for the template row, then null.
            if (args == null)
            {
                foreach (var row in xptChannelList.Table.RowParams)
                {
                    InitRRSAndLocation(row, ccpb, pcpb, gpspb, relation, template);
                    SetLocationReportTypeRange(row, siteDataList, quickGpsIdIndexInDataList, ccpb, pcpb, gpspb, relation, template);
                }
                SetLocationReportTypeRange(xptChannelList.Table.DataTemplate, siteDataList, quickGpsIdIndexInDataList, ccpb, pcpb, gpspb, relation, template);
                return null;
            }
            if (args.Source == UpdateSource.RowValueChanged)
            {
                var rowArgs = args as RowValueChangedArgs;
                // A change to the site column touches only that row. Changes to other columns in a
                // row fall through to the range pass below.
                if (rowArgs.ParamId == xptChannelSite.ParamId)
                {
                    var rrsSubscribePb = rowArgs.CurrentRow.GetParamByParamId(enableConfig.ParamId);
                    var locationReportTypePb = rowArgs.CurrentRow.GetParamByParamId(typeConfig.ParamId);
                    InitRRSAndLocation(rowArgs.CurrentRow, ccpb, pcpb, gpspb, relation, template);
                    SetLocationReportTypeRange(rowArgs.CurrentRow, siteDataList, quickGpsIdIndexInDataList, ccpb, pcpb, gpspb, relation, template);
                    result.Add(rrsSubscribePb);
                    result.Add(locationReportTypePb);
                    return result;
                }
            }
            if (args.Source == UpdateSource.ValueChanged)
            {
                var src = args as ValueChangedArgs;
                // A change to any of the three global params re-evaluates enable state on all rows
                // and the template, then continues to the range pass below.
                if (src.CurrentParamBase.Id == controlCenterIdConfig.ParamId ||
                    src.CurrentParamBase.Id == positioningControlConfig.ParamId ||
                    src.CurrentParamBase.Id == gpsSwitchConfig.ParamId)
                {
                    foreach (var row in xptChannelList.Table.RowParams)
                    {
                        InitRRSAndLocation(row, ccpb, pcpb, gpspb, relation, template);
                    }
                    InitRRSAndLocation(xptChannelList.Table.DataTemplate, ccpb, pcpb, gpspb, relation, template);
                }
            }
            if (args.Source == UpdateSource.Combine)
            {
                InitRRSAndLocation(xptChannelList.Table.DataTemplate, ccpb, pcpb, gpspb, relation, template);
            }
            // Range pass for the remaining sources, including the ValueChanged and other
            // RowValueChanged cases above; the listed load and setup sources skip it.
            if (args != null && args.Source != UpdateSource.Combine && args.Source != UpdateSource.InstanceChange && args.Source != UpdateSource.TemplateActive
                && args.Source != UpdateSource.QueryDataImport && args.Source != UpdateSource.QueryPoolInit && args.Source != UpdateSource.StandBy)
            {
                if (args.Source == UpdateSource.QueryTableSourceChanged || args.Source == UpdateSource.QueryTableUpdate)
                {
                    // A query table change on the channel list's own block returns null without
                    // recomputing ranges.
                    if (args.GetBlockId() == xptChannelSite.BlockId)
                    {
                        return null;
                    }
                }
                foreach (var row in xptChannelList.Table.RowParams)
                {
                    SetLocationReportTypeRange(row, siteDataList, quickGpsIdIndexInDataList, ccpb, pcpb, gpspb, relation, template);
                }
                SetLocationReportTypeRange(xptChannelList.Table.DataTemplate, siteDataList, quickGpsIdIndexInDataList, ccpb, pcpb, gpspb, relation, template);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the allowed report-type values: "0" None and "1" Normal, plus "2" QuickGPS only
        /// if the control center ID is 65280 to 65535, positioning control is "2" or GPS switch is
        /// "1", and the selected site has a nonzero QuickGPS value. Example: ID 65300, positioning
        /// "2" and site "2" with QuickGPS "1" give all three choices; ID 100 gives only None and
        /// Normal.
        /// </summary>
        private void SetLocationReportTypeRange(RowItemParam XPTChannel, BlockData SiteDataList, int QuickGPS_SiteDataList, ParamBase ControlCenterIDPb, ParamBase PositioningControlPb, ParamBase GPSSwitchPb, ComplexLink relation, TemplateBase template)
        {
            var enableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var typeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // enableToUse is the row's channel site value, read through initiative Index 1, the
            // same config as the site column.
            var enableToUse = XPTChannel.GetParamByParamId(enableConfig.ParamId);
            var locationReportType = XPTChannel.GetParamByParamId(typeConfig.ParamId);
            
            var rangeDict = new Dictionary<string, string>();
            string siteDicNone = LanguagePackage.FindKey("None");
            string siteDicNormalTracking = LanguagePackage.FindKey("Normal");
            string siteDicQuickGPS = LanguagePackage.FindKey("QuickGPS");
            rangeDict.Add("0", siteDicNone);
            rangeDict.Add("1", siteDicNormalTracking);
            int ccid = 0;
            // A control center ID that is not an integer leaves both the value and the range
            // unchanged.
            if (!int.TryParse(ControlCenterIDPb.Value, out ccid))
            {
                return;
            }
            bool haveQuickGps = false;
            // The site value is 1-based and "0" means none, so value "3" reads site row
            // TableParams[2].
            if (!enableToUse.Value.Equals("0"))
            {
                var selectedSite = SiteDataList.Table2D.TableParams[int.Parse(enableToUse.Value) - 1];
                if (selectedSite != null)
                {
                    var quickGps = selectedSite.AttachedData.FirstOrDefault(x => x.Id == QuickGPS_SiteDataList);
                    if (quickGps != null && !quickGps.Value.Equals("0"))
                    {
                        haveQuickGps = true;
                    }
                }
            }
            if (ccid <= 65535 && ccid >= 65280 && (PositioningControlPb.Value.Equals("2") || GPSSwitchPb.Value.Equals("1")) && haveQuickGps)
            {
                rangeDict.Add("2", siteDicQuickGPS);
            }
            // A current value outside the new range, such as "2" once QuickGPS is dropped, is
            // reset to "0" before the range is applied.
            if (!rangeDict.ContainsKey(locationReportType.Value))
            {
                locationReportType.SetRamValue("0", false);
            }
            locationReportType.SetRange(rangeDict, true);
        }

        /// <summary>
        /// Sets the enable state of the row's subscribe and report-type params, and disabling a
        /// param also resets it to "0". If the row lacks any of the three params, it returns and
        /// changes nothing.
        /// </summary>
        private void InitRRSAndLocation(RowItemParam XPTChannel, ParamBase ControlCenterIDPb, ParamBase PositioningControlPb, ParamBase GPSSwitchPb, ComplexLink relation, TemplateBase template)
        {
            var enableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var rrsSubscribe = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var locationReportType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            int ccidValue = 0;
            var enableParam = XPTChannel.GetParamByParamId(enableConfig.ParamId);
            var rrsSubscribeParam = XPTChannel.GetParamByParamId(rrsSubscribe.ParamId);
            var locationReportTypeParam = XPTChannel.GetParamByParamId(locationReportType.ParamId);
            if (enableParam == null || rrsSubscribeParam == null || locationReportTypeParam == null)
            {
                return;
            }

            // With no site selected, both params are enabled whatever the control center ID is.
            if (enableParam.Value.Equals("0"))  //none
            {
                rrsSubscribeParam.Enable = true;
                locationReportTypeParam.Enable = true;
            }
            else
            {
                // With a site selected, a non-integer control center ID stops here, so the
                // positioning and GPS check below is skipped too.
                if (!int.TryParse(ControlCenterIDPb.Value, out ccidValue))
                {
                    return;
                }
                // IDs from 65280 to 65535 enable both params; any other ID, such as 100, disables
                // both and sets them to "0".
                if (ccidValue <= 65535 && ccidValue >= 65280)
                {
                    rrsSubscribeParam.Enable = true;
                    locationReportTypeParam.Enable = true;
                }
                else
                {
                    rrsSubscribeParam.Enable = false;
                    locationReportTypeParam.Enable = false;
                    rrsSubscribeParam.SetRamValue("0", false);
                    locationReportTypeParam.SetRamValue("0", false);
                }
            }
            //设置定时查询开关为可用或不可用
            if (PositioningControlPb.Value.Equals("0") || GPSSwitchPb.Value.Equals("0"))
            {
                // This check runs last, so positioning control "0" or GPS switch "0" disables
                // report type and sets it to "0" even if it was enabled above; subscribe is not
                // affected.
                locationReportTypeParam.Enable = false;
                locationReportTypeParam.SetRamValue("0", false);
            }
        }
    }
}
