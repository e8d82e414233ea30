/*
 * Keeps each row of a site data table in step with three top-level settings: a control center ID,
 * a positioning control value and a GPS switch. For one row, InitRRSAndLocation enables or
 * disables the RRS and location report type cells and zeroes them when disabled.
 * SetLocationReportTypeRange rebuilds the options of the location report type, adding a third
 * option only when the row's selected entry in a second table carries a nonzero marker.
 * AppliedPassivityParamRule chooses which rows and which helpers to run from the update source,
 * and treats the table's data template like a row.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using EnumUI5.Common;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTContact
{
    public class XPTDataListAndRRSRule : ComlpexRuleBase
    {
        /// <summary>
        /// Fixed identifiers for the rule framework: link type 2075, product type COMPATRANS and
        /// serial number 2.
        /// </summary>
        public override int GetLinkType()
        {
            return 2075;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.COMPATRANS;
        }

        public override void SetSerialNumber()
        {
            SerialNumber = 2;
        }

        /// <summary>
        /// Returns the two edited-row cells for a sub-parameter edit of the site data list column.
        /// It returns an empty list for the other handled sources. It returns null for whole-table
        /// or current-row refreshes, missing inputs, missing block data, full initialisation (args
        /// null) and silent container updates of the site data list block.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Whole-table and current-row refreshes are ignored before any lookup is done.
            if (args != null)
            {
                if (args.Source == UpdateSource.UpdateSource_UpdateWholeTable ||
                    args.Source == UpdateSource.UpdateSource_UpdateCurrentRow)
                {
                    return null;
                }
            }
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                initiativeParamBases.Any() == false ||
                passivityParamBases.Any() == false ||
                relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Initiative indexes used here: 0 is the control center ID, 1 the site data list
            // column of the row table, 2 positioning control and 3 GPS switch. Entries 4 and 5 are
            // read by position in the collection, not by their Index.
            InitiativeParam PositioningControlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //GPS开关状态参数ID   
            InitiativeParam GPSSwitchConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            //控制中心ID参数ID   
            InitiativeParam ControlCenterIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            InitiativeParam SiteDataList = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            // Block holding the rows being adjusted, found through the block id of the index-1
            // initiative parameter.
            BlockData SiteDataListBlockData = BlockDataFactory.Instance.FindBlockData(SiteDataList.BlockId, template, false);

            // Passivity index 0 and index 1 are cells inside each row. The helpers treat index 1
            // as the location report type.
            PassivityParam count = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam QuickGPS_SiteDataList = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // Id of the marker cell that SetLocationReportTypeRange looks for among the second
            // table's entries.
            int QuickGPS_SiteDataListId = relation.InitiativeParamCollection[5].ParamId;

            // Second table. Each row's site data list value picks one of its entries.
            BlockData SiteDataListCountBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[4].BlockId, template, false);


            if (SiteDataListBlockData == null || SiteDataListCountBlockData == null)
            {
                return null;
            }

            // Current top-level values, resolved once and passed to every helper call below.
            ParamBase ControlCenterIDPb = initiativeParamBases.FirstOrDefault(x => x.Id == ControlCenterIDConfig.ParamId);
            ParamBase PositioningControlPb = initiativeParamBases.FirstOrDefault(x => x.Id == PositioningControlConfig.ParamId);
            ParamBase GPSSwitchPb = initiativeParamBases.FirstOrDefault(x => x.Id == GPSSwitchConfig.ParamId);
            var paramBases = new List<ParamBase>();
            // Full initialisation runs both helpers on every row, then sets the template's
            // options, and returns null.
            if (args == null)
            {
                foreach (RowItemParam rowItemParam in SiteDataListBlockData.Table.RowParams)
                {
                    InitRRSAndLocation(rowItemParam, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);
                    SetLocationReportTypeRange(rowItemParam, SiteDataListCountBlockData, QuickGPS_SiteDataListId, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                }
                SetLocationReportTypeRange(SiteDataListBlockData.Table.DataTemplate, SiteDataListCountBlockData, QuickGPS_SiteDataListId, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                return null;
            }
            else
            {
                // Only an edit of the site data list column matters here. The edited row is
                // updated, and its two passivity cells are returned so they can be refreshed.
                if (args.Source == UpdateSource.UpdateSource_ChangeSubParamBase)
                {
                    var rowValueChangedArgs = args as RowValueChangedArgs;
                    if (rowValueChangedArgs.ParamId == SiteDataList.ParamId)
                    {
                        ParamBase countPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(count.ParamId);
                        ParamBase QuickGPS_SiteDataListPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(QuickGPS_SiteDataList.ParamId);

                        InitRRSAndLocation(rowValueChangedArgs.CurrentRow, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);
                        SetLocationReportTypeRange(rowValueChangedArgs.CurrentRow, SiteDataListCountBlockData, QuickGPS_SiteDataListId, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);
                        paramBases.Add(countPb);
                        paramBases.Add(QuickGPS_SiteDataListPb);
                        return paramBases;
                    }
                }


                // A change to any of the three top-level settings re-evaluates the enable state of
                // every row and the template. There is no return here, so the option pass further
                // down also runs for this source.
                if (args.Source == UpdateSource.UpdateSource_ChangeTopLevelParamBase)
                {
                    var valueChangedArgs = args as ValueChangedArgs;

                    if (valueChangedArgs.CurrentParamBase.Id == ControlCenterIDConfig.ParamId ||
                        valueChangedArgs.CurrentParamBase.Id == PositioningControlConfig.ParamId ||
                        valueChangedArgs.CurrentParamBase.Id == GPSSwitchConfig.ParamId)
                    {
                        foreach (var rowItemParam in SiteDataListBlockData.Table.RowParams)
                        {
                            InitRRSAndLocation(rowItemParam, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);
                        }
                        InitRRSAndLocation(SiteDataListBlockData.Table.DataTemplate, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                    }
                }


                // A CTM config change only updates the template's enable state. The option pass
                // below excludes this source.
                if (args.Source == UpdateSource.UpdateSource_ModifyCTMConfig)
                {
                    InitRRSAndLocation(SiteDataListBlockData.Table.DataTemplate, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                }


                //SiteDataList 的配置
                if (args != null && 
                    args.Source != UpdateSource.UpdateSource_ModifyCTMConfig && 
                    args.Source != UpdateSource.UpdateSource_SlientChangeSubParamBase&& 
                    args.Source != UpdateSource.UpdateSource_SlientChangeTopLevelParamBase && 
                    args.Source != UpdateSource.UpdateSource_2DSlientChangeSubParamBase1D && 
                    args.Source != UpdateSource.UpdateSource_LoadDataToRam1D &&
                    args.Source != UpdateSource.UpdateSource_LoadDataToRam2D)
                {
                    // The option pass runs for every source except the silent, load-to-RAM and CTM
                    // ones. Silent container updates that come from the site data list block
                    // itself stop here with null.
                    if (args.Source == UpdateSource.UpdateSource_SlientUpdate2DContainer|| args.Source== UpdateSource.UpdateSource_SlientUpdateSubContainer)
                    {
                        if (args.GetBlockId() == SiteDataList.BlockId)
                        {
                            return null;
                        }
                    }
                    // Options are recomputed for all rows and then the template. After a top-level
                    // change, both enable state and options are therefore current.
                    foreach (RowItemParam rowItemParam in SiteDataListBlockData.Table.RowParams)
                    {
                        SetLocationReportTypeRange(rowItemParam, SiteDataListCountBlockData, QuickGPS_SiteDataListId, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                    }
                    SetLocationReportTypeRange(SiteDataListBlockData.Table.DataTemplate, SiteDataListCountBlockData, QuickGPS_SiteDataListId, ControlCenterIDPb, PositioningControlPb, GPSSwitchPb, relation, template);

                }
            }

            // Empty list: the handled sources above change row cells in place and report nothing
            // extra.
            return paramBases;
        }


        /// <summary>
        /// The parameter named SiteDataList receives the second table block, not the row block.
        /// Options always hold "0" and "1", and "2" is added under three conditions: the control
        /// center ID is in 65280..65535, positioning control is "2" or the GPS switch is "1", and
        /// the selected entry's marker is nonzero.
        /// </summary>
        private void SetLocationReportTypeRange(RowItemParam XPTChannel,
            BlockData SiteDataList,
            int QuickGPS_SiteDataList,
            ParamBase ControlCenterIDPb,
            ParamBase PositioningControlPb,
            ParamBase GPSSwitchPb,
            ComplexLink relation,
            TemplateBase template)
        {
            InitiativeParam SiteDataList_InitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam LocationReportType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            ParamBase SiteDataList_Param = XPTChannel.GetParamByParamId(SiteDataList_InitiativeParam.ParamId);
            ParamBase LocationReportType_Param = XPTChannel.GetParamByParamId(LocationReportType.ParamId);

            Dictionary<string, string> Range = new Dictionary<string, string>();
            // Option labels come from the language package, so the text follows the current
            // language.
            string None = LanguagePackage.FindKey("None");
            string Normal = LanguagePackage.FindKey("Normal");
            string QuickGPS = LanguagePackage.FindKey("QuickGPS");
            Range.Add("0", None);
            Range.Add("1", Normal);
            int ControlCenterIDIntValue = 0;
            // A non-numeric control center ID leaves the row's value and options untouched.
            if (!int.TryParse(ControlCenterIDPb.Value,out ControlCenterIDIntValue))
            {
                return;
            }

            bool IsSet = false;
            // "0" means no entry is selected. A value n reads entry n-1, so "3" reads
            // TableParams[2].
            if (!SiteDataList_Param.Value.Equals("0"))
            {
                TableParam SiteDataList1D = SiteDataList.Table2D.TableParams[int.Parse(SiteDataList_Param.Value) - 1];
                if (SiteDataList1D != null)
                {
                    List<ParamBase> SiteDataList1D_pb = SiteDataList1D.AttachedData;
                    ParamBase Illegal = SiteDataList1D_pb.FirstOrDefault(x => x.Id == QuickGPS_SiteDataList);
                    if (Illegal != null && !Illegal.Value.Equals("0"))
                    {
                        IsSet = true;
                    }
                }
            }
            // Example: ID 65300 with GPS switch "1" and a marker of "5" gives options 0, 1 and 2.
            // ID 65000 gives only 0 and 1.
            if (ControlCenterIDIntValue <= 65535 && ControlCenterIDIntValue >= 65280)
            {
                if (PositioningControlPb.Value.Equals("2")|| GPSSwitchPb.Value.Equals("1"))
                {
                    if (IsSet)
                    {
                        Range.Add("2", QuickGPS);
                    }
                }
               
            }

            // A value no longer among the options, such as "2" after a condition lapses, is reset
            // to "0" before the new range is applied.
            if (!Range.ContainsKey(LocationReportType_Param.Value))
            {
                LocationReportType_Param.SetRamValue("0", false);
            }
            //更新范围
            LocationReportType_Param.SetRange(Range,true);
        }

        /// <summary>
        /// When the site data list cell is "0", RRS and location report type are both enabled.
        /// Otherwise they stay enabled only for a control center ID in 65280..65535, and outside it
        /// they are disabled and set to "0". Positioning control or GPS switch at "0" then disables
        /// and zeroes the location report type in every case.
        /// </summary>
        private void InitRRSAndLocation(RowItemParam XPTChannel,
            ParamBase ControlCenterIDPb,
            ParamBase PositioningControlPb,
            ParamBase GPSSwitchPb,
            ComplexLink relation,
            TemplateBase template)
        {
            // AutoChannel is the same index-1 initiative as the site data list column, read here
            // as an on/off cell.
            InitiativeParam AutoChannel = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam RRS = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam LocationReportType= relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);


            int ControlCenterID_IntValue = 0;
            ParamBase AutoChannelToggle = XPTChannel.GetParamByParamId(AutoChannel.ParamId);
            ParamBase RRSParam = XPTChannel.GetParamByParamId(RRS.ParamId);
            ParamBase LocationReportTypeParam = XPTChannel.GetParamByParamId(LocationReportType.ParamId);
            // A row lacking any of the three cells is left as it is.
            if (AutoChannelToggle == null || RRSParam == null || LocationReportTypeParam == null)
            {
                return;
            }

            if (AutoChannelToggle.Value.Equals("0"))
            {
                RRSParam.Enable = true;
                LocationReportTypeParam.Enable = true;
            }
            else
            {
                // A non-numeric ID returns early, so the positioning and GPS check below is
                // skipped too.
                if (!int.TryParse(ControlCenterIDPb.Value, out ControlCenterID_IntValue))
                {
                    return;
                }

                if (ControlCenterID_IntValue <= 65535 && ControlCenterID_IntValue >= 65280)
                {
                    RRSParam.Enable = true;
                    LocationReportTypeParam.Enable = true;
                }
                else
                {
                    RRSParam.Enable = false;
                    LocationReportTypeParam.Enable = false;

                    RRSParam.SetRamValue("0", false);
                    LocationReportTypeParam.SetRamValue("0", false);
                }
            }
            // Applied last, so it overrides the enabling done above.
            if (PositioningControlPb.Value.Equals("0") || GPSSwitchPb.Value.Equals("0"))
            {
                LocationReportTypeParam.Enable = false;
                LocationReportTypeParam.SetRamValue("0", false);
            }
        }



    }
}
