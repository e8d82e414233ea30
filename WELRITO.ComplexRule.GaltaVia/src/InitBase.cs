/*
 * Fills a radio template's default data and adjusts its UI, and gives subclasses helpers to add
 * generated channel rows. InitData writes product-level settings and seeds the contact, department
 * and EQ tables. It then calls the subclass hook InitCustomData and finally InitUI, which runs
 * InitCustomUI before its own adjustments. The channel helpers clone a table's DataTemplate, set
 * values by param id, tag the clone "isBackgroundAdded" and append it to the table. The 2D-table
 * helpers rebuild a zone page: they gather rows through ComplexLinkService, filter them, let the
 * subclass choose the page's rows, and then apply the links in a fixed order.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.Language;
    using WELRITO.Data.ProductDataService;
    using WELRITO.DataManager;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public abstract class InitBase
    {
        /// <summary>
        /// Holds the table references and param ids that every helper reads. It is set once by the
        /// constructor.
        /// </summary>
        protected InitDefaultDataArgs args;

        public InitBase(InitDefaultDataArgs initArgs)
        {
            this.args = initArgs;
        }

        /// <summary>
        /// Runs the complex links for tableParam and appends every non-null row they affect to
        /// rowItems. Existing rows in rowItems are kept. If rowItems is null it is replaced with a
        /// new empty collection, so the caller always gets a collection back. When the link service
        /// returns null, the result has Sucesses false and the localized "ComplexRelationError"
        /// text, and no rows are added.
        /// </summary>
        public static InitBase.ResultMessage AppliedLink(TemplateBase template, TableParam tableParam, ref ObservableCollection<RowItemParam> rowItems)
        {
            InitBase.ResultMessage message = new InitBase.ResultMessage();
            if (rowItems == null)
            {
                rowItems = new ObservableCollection<RowItemParam>();
            }
            List<LinkAffectedCollection> source = new List<LinkAffectedCollection>();
            source = ComplexLinkService.Instance.TryAppliedLink(template, new QueryTableDataArgs(tableParam, null, false));
            if (source == null)
            {
                message.Sucesses = false;
                message.ErrorMsg = string.Format("{0}", LanguagePackage.FindKey("ComplexRelationError"));
                return message;
            }
            // Flattens the affected rows of all returned collections into one sequence, in order.
            // Null rows are dropped.
            foreach (RowItemParam param in source.SelectMany<LinkAffectedCollection, RowItemParam>(x => x.AffectedRowDatas).ToList<RowItemParam>())
            {
                if (param != null)
                {
                    rowItems.Add(param);
                }
            }
            return message;
        }

        /// <summary>
        /// Builds one analog row from a clone of the table template and appends it to AnalogTable.
        /// The clone is also returned so the caller can edit it further. The squelch mode comes
        /// from the template's RX type: "0" maps to "0" and any other value maps to "1". The RxOnly
        /// flag is written as "1" or "0" into param 5161.
        /// </summary>
        protected virtual RowItemParam AddAnalogChannel(string rx, string tx, string alias, bool RxOnly = false)
        {
            RowItemParam item = this.args.AnalogTable.DataTemplate.DeepClone(false);
            ParamBase rxParam = item.GetParamByParamId(args.AnalogRXId);
            ParamBase txParam = item.GetParamByParamId(args.AnalogTXId);
            ParamBase rxTypeParam = item.GetParamByParamId(args.AnalogRXTypeId);
            ParamBase squelchParam = item.GetParamByParamId(args.rxSquelchMode);
            ParamBase aliasParam = item.GetParamByParamId(args.AnalogAliasId);
            ParamBase rxOnlyParam = item.GetParamByParamId(5161);
            item.Tag = "isBackgroundAdded";
            rxParam.Value = rx;
            txParam.Value = tx;
            squelchParam.Value = (rxTypeParam.Value == "0") ? "0" : "1";
            item.GetParamByParamId(args.rxSquelchMode).Value = (item.GetParamByParamId(args.AnalogRXTypeId).Value == "0") ? "0" : "1";
            aliasParam.Value = alias;
            // HadDefaultValue is cleared so the alias set here is treated as a value that was
            // given, not as the template default.
            aliasParam.HadDefaultValue = false;
            rxOnlyParam.Value = RxOnly ? "1" : "0";
            if (RxOnly)
            {
                Console.WriteLine(alias);
            }
            this.args.AnalogTable.RowParams.Add(item);
            return item;
        }

        /// <summary>
        /// Analog row builder that takes optional overrides. A blank or whitespace RX/TX type or
        /// RX/TX value keeps the template's value. regionValue is always written to param 7000. The
        /// squelch mode is derived after the RX type override, so passing rxTypeValue "0" gives
        /// squelch "0".
        /// </summary>
        protected virtual RowItemParam AddAnalogChannel(string rx, string tx, string alias, string regionValue, string rxTypeValue = "", string txTypeValue = "", string txValue = "", string rxValue = "")
        {
            RowItemParam item = this.args.AnalogTable.DataTemplate.DeepClone(false);
            ParamBase rxParam = item.GetParamByParamId(args.AnalogRXId);
            ParamBase txParam = item.GetParamByParamId(args.AnalogTXId);
            ParamBase rxTypeParam = item.GetParamByParamId(args.AnalogRXTypeId);
            ParamBase txTypeParam = item.GetParamByParamId(args.AnalogTXTypeId);
            ParamBase aliasParam = item.GetParamByParamId(args.AnalogAliasId);
            ParamBase rxValueParam = item.GetParamByParamId(args.AnalogRXValueId);
            ParamBase txValueParam = item.GetParamByParamId(args.AnalogTXValueId);
            ParamBase squelchParam = item.GetParamByParamId(args.rxSquelchMode);
            ParamBase regionParam = item.GetParamByParamId(7000);
            item.Tag = "isBackgroundAdded";
            rxParam.Value = rx;
            txParam.Value = tx;
            rxTypeParam.Value = string.IsNullOrWhiteSpace(rxTypeValue) ? rxTypeParam.Value : rxTypeValue;
            txTypeParam.Value = string.IsNullOrWhiteSpace(txTypeValue) ? txTypeParam.Value : txTypeValue;
            squelchParam.Value = (rxTypeParam.Value == "0") ? "0" : "1";
            item.GetParamByParamId(args.rxSquelchMode).Value = (item.GetParamByParamId(args.AnalogRXTypeId).Value == "0") ? "0" : "1";
            aliasParam.Value = alias;
            aliasParam.HadDefaultValue = false;
            rxValueParam.Value = string.IsNullOrWhiteSpace(rxValue) ? rxValueParam.Value : rxValue;
            txValueParam.Value = string.IsNullOrWhiteSpace(txValue) ? txValueParam.Value : txValue;
            regionParam.Value = regionValue;
            this.args.AnalogTable.RowParams.Add(item);
            return item;
        }

        /// <summary>
        /// Adds one or two digital rows for the same frequencies to both the digital table and
        /// newRows. The first row uses contact group "1" and the second uses group "2". For
        /// example, aliasPrefix "CH" with aliasIndex 3 gives aliases "CH3" and "CH4". A blank
        /// prefix leaves both aliases empty. With isCreateGroup2 false, only the group "1" row is
        /// made.
        /// </summary>
        protected virtual void AddDigitalChannel(List<RowItemParam> newRows, string rx, string tx, string aliasPrefix, string region, int aliasIndex, bool isCreateGroup2 = true)
        {
            string firstAlias = string.Empty;
            string secondAlias = string.Empty;
            if (!string.IsNullOrWhiteSpace(aliasPrefix))
            {
                firstAlias = aliasPrefix + aliasIndex.ToString();
                secondAlias = aliasPrefix + (aliasIndex + 1).ToString();
            }
            newRows.Add(AddDigitalChannelRow(rx, tx, firstAlias, "1", region));
            if (isCreateGroup2)
            {
                newRows.Add(AddDigitalChannelRow(rx, tx, secondAlias, "2", region));
            }
        }

        /// <summary>
        /// Clones the digital template, sets frequencies, color code "1", the TX contact to
        /// groupId, the alias and the region (param 6999), then appends the row to DigitalTable.
        /// </summary>
        protected virtual RowItemParam AddDigitalChannelRow(string rx, string tx, string alias, string groupId, string regionValue)
        {
            RowItemParam item = this.args.DigitalTable.DataTemplate.DeepClone(false);
            ParamBase rxParam = item.GetParamByParamId(args.DigitalRXId);
            ParamBase txParam = item.GetParamByParamId(args.DigitalTXId);
            ParamBase colorCodeParam = item.GetParamByParamId(args.DigitalColorCodeId);
            ParamBase txContactParam = item.GetParamByParamId(args.DigitalTXContactIDId);
            ParamBase aliasParam = item.GetParamByParamId(args.DigitalAliasId);
            ParamBase regionParam = item.GetParamByParamId(6999);
            item.Tag = "isBackgroundAdded";
            rxParam.Value = rx;
            txParam.Value = tx;
            colorCodeParam.Value = "1";
            txContactParam.Value = groupId;
            aliasParam.Value = alias;
            aliasParam.HadDefaultValue = false;
            regionParam.Value = regionValue;
            this.args.DigitalTable.RowParams.Add(item);
            return item;
        }

        /// <summary>
        /// Public entry point for AppliedLink; it returns the same result and collection.
        /// </summary>
        public static InitBase.ResultMessage GetComplexParams(TemplateBase template, TableParam tableParam, ref ObservableCollection<RowItemParam> rowItems)
        {
            return AppliedLink(template, tableParam, ref rowItems);
        }

        public virtual void InitData()
        {
            // The product file comes from the param store keyed "18". Param 1103 gets the
            // localized "InitRadioAlias" format filled with "1".
            ProductFile product = args.Template.ParamStores.FirstOrDefault<ParamStore>(x => x.Key == "18").ProductFiles.FirstOrDefault<ProductFile>();
            ParamBase radioAliasParam = product.FindParamById(1103);
            ParamBase languageParam = product.FindParamById(1170);
            ParamBase param3 = product.FindParamById(6901);
            radioAliasParam.Value = string.Format(LanguagePackage.FindKey("InitRadioAlias"), "1");
            // param 6901 copies the value of param 1170 only when that value is a key of its own
            // range. Otherwise it falls back to its default, so it never holds a value outside its
            // range.
            if (param3.CollectionRange.Values.Keys.Contains(languageParam.Value))
            {
                param3.Value = languageParam.Value;
            }
            else
            {
                param3.Value = param3.DefaultValue;
            }
            List<RowItemParam> newRows = new List<RowItemParam>();
            RowItemParam item = null;
            // Only model type "B" rebuilds the contact table. It gets ten group contacts with call
            // IDs 1 to 10 and call type "1".
            if (args.ModelType == "B")
            {
                args.ContactTable.DeleteAllRows();
                for (int i = 1; i <= 10; i++)
                {
                    item = args.ContactTable.DataTemplate.DeepClone(false);
                    ParamBase contactNameParam = item.GetParamByParamId(args.CgalsaRexsId);
                    ParamBase callIdParam = item.GetParamByParamId(args.CallIDId);
                    ParamBase callTypeParam = item.GetParamByParamId(args.CallTypeId);
                    // Both conditions are needed for the localized prefix: param 1170 must be
                    // "2052" and the UI language must be Simplified Chinese. Otherwise the name is
                    // "Group" plus the number, for example "Group3".
                    if ((languageParam.Value == "2052") && (LanguageSetting.CurrentLanguage == LanguageSetting.ChineseSimplified))
                    {
                        contactNameParam.Value = "组" + i.ToString();
                    }
                    else
                    {
                        contactNameParam.Value = "Group" + i.ToString();
                    }
                    callIdParam.Value = i.ToString();
                    callTypeParam.Value = "1";
                    this.args.ContactTable.RowParams.Add(item);
                    newRows.Add(item);
                }
                // This runs after the loop, so the ten seeded contacts keep call type "1". Only
                // contacts cloned later from the template start with "0".
                args.ContactTable.DataTemplate.GetParamByParamId(args.CallTypeId).Value = "0";
                // The rows are added to the table first, then the batch-add links run over them so
                // that dependent data is updated.
                ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(newRows.Count, args.ContactTable, newRows));
            }
            this.args.DepartmentTable.DeleteAllRows();
            newRows = new List<RowItemParam>();
            // Five departments with IDs 1 to 5. When param 1170 is "2052" each alias is the
            // localized name; otherwise it is the short English code.
            for (int j = 1; j < 6; j++)
            {
                item = this.args.DepartmentTable.DataTemplate.DeepClone(false);
                ParamBase departmentAliasParam = item.GetParamByParamId(args.DepartmentAliasId);
                ParamBase departmentIdParam = item.GetParamByParamId(args.DepartmentIDId);
                switch (j)
                {
                    case 1:
                        if (languageParam.Value == "2052")
                        {
                            departmentAliasParam.Value = "客房部";
                            break;
                        }
                        departmentAliasParam.Value = "HSKP";
                        break;

                    case 2:
                        if (languageParam.Value == "2052")
                        {
                            departmentAliasParam.Value = "前厅部";
                            break;
                        }
                        departmentAliasParam.Value = "FO";
                        break;

                    case 3:
                        if (languageParam.Value == "2052")
                        {
                            departmentAliasParam.Value = "工程部";
                            break;
                        }
                        departmentAliasParam.Value = "ENG";
                        break;

                    case 4:
                        if (languageParam.Value == "2052")
                        {
                            departmentAliasParam.Value = "餐饮部";
                            break;
                        }
                        departmentAliasParam.Value = "F&B";
                        break;

                    case 5:
                        if (languageParam.Value == "2052")
                        {
                            departmentAliasParam.Value = "全员";
                            break;
                        }
                        departmentAliasParam.Value = "ALL";
                        break;
                }
                departmentIdParam.Value = j.ToString();
                this.args.DepartmentTable.RowParams.Add(item);
                newRows.Add(item);
            }
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(newRows.Count, args.DepartmentTable, newRows));
            // When an EQ table is present it is emptied and refilled with 14 rows ranked 1 to 14.
            // No link is applied to these rows.
            if (args.EQTable != null)
            {
                args.EQTable.RowParams.Clear();
                for (int k = 0; k < 14; k++)
                {
                    RowItemParam eqRow = args.EQTable.DataTemplate.DeepClone(false);
                    eqRow.GetParamByParamId(args.RankId).Value = (k + 1).ToString();
                    args.EQTable.RowParams.Add(eqRow);
                }
            }
            // Order matters here. Subclass data goes in before InitUI, so the UI pass also covers
            // rows that InitCustomData added.
            this.InitCustomData();
            this.InitUI();
        }

        protected abstract void InitCustomData();

        protected abstract void InitCustomUI();

        /// <summary>
        /// Disables the voice-assistant language param in block 598 and runs the subclass UI hook.
        /// It then sets alias limits, syncs the zone type to the work mode and sets the
        /// zone-related params for specific model numbers.
        /// </summary>
        public virtual void InitUI()
        {
            ParamBase voiceAssistantLanguageParam = BlockDataFactory.Instance.FindBlockData(598, args.Template, false).Params.First<ParamBase>(x => x.Id == args.VoiceAssistantLanguage);
            voiceAssistantLanguageParam.Enable = false;
            this.InitCustomUI();
            // The DataTemplate is added to the list, so rows created later also get the
            // 10-character alias limit and the emptied custom ranges.
            List<RowItemParam> digitalRows = new List<RowItemParam>(args.DigitalTable.RowParams);
            digitalRows.Add(args.DigitalTable.DataTemplate);
            foreach (RowItemParam row in digitalRows)
            {
                ParamBase aliasParam = row.GetParamByParamId(args.DigitalAliasId);
                aliasParam.Len = 10;
                aliasParam.CustomRanges = new List<string>();
            }
            List<RowItemParam> analogRows = new List<RowItemParam>(args.AnalogTable.RowParams);
            analogRows.Add(args.AnalogTable.DataTemplate);
            foreach (RowItemParam row in analogRows)
            {
                ParamBase aliasParam = row.GetParamByParamId(args.AnalogAliasId);
                aliasParam.Len = 10;
                aliasParam.CustomRanges = new List<string>();
            }
            // Both the zone page type and the zone channel type follow the current work mode
            // value.
            ParamBase zoneTypeParam = args.ZoneTable2D.AttachDataTemplate.First<ParamBase>(x => x.Id == args.ZoneTypeId);
            ParamBase zoneChTypeParam = args.ZoneTable2D.DataTemplate.GetParamByParamId(args.ZoneCHTypeId);
            zoneTypeParam.Value = args.WorkMode.Value;
            zoneChTypeParam.Value = args.WorkMode.Value;
            BlockData data = BlockDataFactory.Instance.FindBlockData(606, args.Template, false);
            ParamBase param10 = data.Params.First<ParamBase>(x => x.Id == 1741);
            ParamBase param11 = data.Params.First<ParamBase>(x => x.Id == 1742);
            if (ModelNumberHelper.IsS35B3(args.Template.ModelNumber))
            {
                // For this model, work mode "0" sets param 1741 to "3" and any other mode sets it
                // to "0".
                param10.Value = (args.WorkMode.Value == "0") ? "3" : "0";
                param11.Value = "0";
            }
            else if (ModelNumberHelper.IsS35CustomMN(args.Template.ModelNumber))
            {
                // Finds the first visible zone whose attached param 6908 equals the work mode. The
                // index written is its position in the full TableParams list, hidden zones
                // included. If no zone matches, param 1741 keeps its value.
                TableParam firstMatchingZone = args.ZoneTable2D.TableParams.Where<TableParam>(x => x.Visiable).ToList<TableParam>().FirstOrDefault<TableParam>(x => x.AttachedData.First<ParamBase>(m => m.Id == 6908).Value == args.WorkMode.Value);
                if (firstMatchingZone != null)
                {
                    param10.Value = args.ZoneTable2D.TableParams.IndexOf(firstMatchingZone).ToString();
                }
                param11.Value = "0";
            }
            S35Helper.RefreshZoneCanAddOrDeleteStatus(args.ZoneTable2D, args.Template.ModelNumber, args.WorkMode.Value);
            if (ModelNumberHelper.IsS35U1B7(args.Template.ModelNumber))
            {
                List<TableParam> workModeZones = S35Helper.GetZoneTypeTableParams(args.ZoneTable2D, args.WorkMode.Value);
                // FeatureControl "1" allows a new page only while no zone of this work mode
                // exists. "0" allows one while there are fewer than three. Any other value leaves
                // CanAddPage unchanged.
                if (args.FeatureControl.Value == "1")
                {
                    args.ZoneTable2D.CanAddPage = workModeZones.Count < 1;
                }
                else if (args.FeatureControl.Value == "0")
                {
                    args.ZoneTable2D.CanAddPage = workModeZones.Count < 3;
                }
            }
        }

        protected abstract List<RowItemParam> Get2DTableAddRows(List<RowItemParam> rowItems, int pageIndex);
        /// <summary>
        /// Sets the range and default, then derives Min and Max from the number after "UI:" in each
        /// range entry. For example, entries ending "UI:5" and "UI:12.5" give Min 5 and Max 12.5.
        /// ranges must be non-empty, because Min on an empty sequence throws.
        /// </summary>
        protected void SetParamProperty(ParamBase param, List<string> ranges, string defaultValue)
        {
            param.SetRange(ranges, true);
            param.DefaultValue = defaultValue;
            IEnumerable<double> values = from x in ranges select Convert.ToDouble(x.Substring(x.IndexOf("UI:") + 3));
            double min = values.Min();
            double max = values.Max();
            param.Min = min;
            param.Max = max;
        }

        /// <summary>
        /// Rebuilds the page rows, tags the table, then applies the batch-add links for those rows
        /// before the add-table link that attaches the table to table2D.
        /// </summary>
        protected virtual void SetTable2DChannel(Table2dParam table2D, TableParam table, string name, string zoneType, int pageIndex, int fiterId, bool isDeleteAllRows = true)
        {
            List<RowItemParam> rows = this.SetTable2DTableParamRows(table2D, table, name, zoneType, pageIndex, fiterId, isDeleteAllRows);
            table.Tag = "isBackgroundAdded";
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new BatchAddRowArgs(rows.Count, table, rows));
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new AddTableArgs(table, table2D));
        }

        /// <summary>
        /// Optionally clears the table and renames it. It then collects link-generated rows, keeps
        /// those whose param fiterId equals zoneType, and lets the subclass pick the rows for
        /// pageIndex. The chosen rows are appended, and the virtual-update link runs last. The link
        /// result is ignored, so a link failure just yields no rows.
        /// </summary>
        protected virtual List<RowItemParam> SetTable2DTableParamRows(Table2dParam table2D, TableParam table, string name, string zoneType, int pageIndex, int fiterId, bool isDeleteAllRows = true)
        {
            if (isDeleteAllRows)
            {
                table.DeleteAllRows();
            }
            table.Name = name;
            ObservableCollection<RowItemParam> rowItems = new ObservableCollection<RowItemParam>();
            GetComplexParams(this.args.Template, table, ref rowItems);
            // The comparison is an exact string match, so a zoneType that differs only in case or
            // spacing matches nothing.
            List<RowItemParam> matchingRows = (from x in rowItems
                where x.GetParamByParamId(fiterId).Value == zoneType
                select x).ToList<RowItemParam>();
            // A copy is passed so the subclass can change its list without touching matchingRows.
            List<RowItemParam> pageRows = this.Get2DTableAddRows(new List<RowItemParam>(matchingRows), pageIndex);
            pageRows.ForEach(new Action<RowItemParam>(table.RowParams.Add));
            ComplexLinkService.Instance.TryAppliedLink(args.Template, new UpdateVirtualArgs(table));
            return pageRows;
        }

        public class ResultMessage
        {
            /// <summary>
            /// A new result starts out successful with an empty message. AppliedLink only changes
            /// it on failure.
            /// </summary>
            public ResultMessage()
            {
                this.Sucesses = true;
                this.ErrorMsg = string.Empty;
            }

            public string ErrorMsg { get; set; }

            public bool Sucesses { get; set; }
        }
    }
}
