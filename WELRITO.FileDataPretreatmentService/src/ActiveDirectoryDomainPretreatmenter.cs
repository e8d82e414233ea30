/*
 * Converts directory-export rows held in a FileData into tables, 2D tables and parameter groups
 * for one of two product templates, chosen by the template's Type. Pretreatment dispatches to an
 * Ixsanix or a Lorbeno pipeline. Each pipeline parses the first table's rows into a Department
 * tree and checks the tree and its item groups against block capacities from DataBaseAdapter,
 * asking the user through a WPF dialog to reselect when they overflow. It then makes duplicate
 * names unique, clears the file's contents and rebuilds them. The group builder returns a
 * name-to-id map that the later per-group tables look up, so the builders must run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;
using WELRITO.DataMapService;
using DBService.DBData;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using WELRITO.FileDataPretreatmentService.Pretreatment;
using WELRITO.TableAddHandle;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Language;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// Turns an imported directory file into programming data for End or Lorbeno templates. It uses
    /// the block and parameter ids below, which must match the template database.
    /// </summary>
    public class ActiveDirectoryDomainPretreatmenter:PretreatmentBase
    {
        /// <summary>
        /// Block and parameter ids are compared with BlockID and Id values from the template.
        /// Blocks also supply XLength, which the count checks use as the capacity for rows or
        /// sub-tables.
        /// </summary>
        private const int _privateCallBlockId = 546;
        private const int _groupCallBlockId = 547;
        private const int _groupCgalsaRexsParamId = 284;
        private const int _groupCallIdParamId = 291;
        private const int _subgroupAliasBlockId = 544;
        private const int _subgroupBlockId = 545;
        private const int _subgroupCgalsaRexsParamId = -11;
        private const int _subgroupContactIdParamId = 277;
        private const int _subgroupPhoneNumberParamId = 2830;
        private const int _subgroupListBlockId = 548;
        private const int _subgroupListGroupAliasParamId = -12;
        private const int _ackGroupBlockId = 616;
        private const int _backGroupBlockId = 617;
        private const int _scanGroupListBlockId = 786;
        private const int _scanGroupListGroupIdParamId = 3733;
        private const int _scanGroupListGroupAliasParamId = -22;
        private const int _dialRulesParamId = 845;
        private const int _provinceNPParamId = 848;
        private const int _policeNPParamId = 849;
        private const int _allCallTxAdmitParamId = 1730;
        private const int _allCallInStationParamId = 467;
        private const int _allCallInAreaParamId = 468;
        private const int _allCallInSystemParamId = 470;
        /// <summary>
        /// Paired aliases for the two hidden parameter groups built in IxsanixCreatParams. The
        /// Chinese string is used only when LanguagePackage.CurrentLanguageType is exactly "zh-CN".
        /// </summary>
        private const string _dialInformationCn = "拨号信息";
        private const string _dialInformationEn = "Dial Information";
        private const string _allCallInformationCn = "全呼信息";
        private const string _allCallInformationEn = "All Call Information";
        private const int _groupListBlockId = 12;
        private const int _groupListNameParamId = 893;
        private const int _groupListGssiParamId = 895;
        private const int _folderMemberBlockId = 25;
        private const int _folderListBlockId = 13;
        private const int _folderListGrpAliasParamId = -15;
        private const int _folderListGrpIdParamId = 234;
        private const int _dranonoBackGroupBlockId = 36;
        private const int _scanListBlockId = 584;
        private const int _ntgListBlockId = 763;
        private const int _selectedFolderParamId = 993;
        private const int _defaultGroupParamId = 991;
        private const int _selectedScanListParamId = 996;
        private const int _homeFolderParamId = 3798;
        private const int _homeGroupParamId = 3797;

        /// <summary>
        /// These values describe the input file this pretreatmenter accepts. Pretreatment later
        /// rewrites the file's own FileInformation to SecondGeneration, so the output no longer
        /// carries these values.
        /// </summary>
        public ActiveDirectoryDomainPretreatmenter()
        {
            this.GenerationType = FileGenerationType.OtherFile;
            this.DataType = FileDataType.ActiveDirectoryDomain;
            this.StartVersion = "V1.0";
        }


        /// <summary>
        /// A null fileData returns without change. Otherwise the file header is always rewritten
        /// and DataTypes cleared before the product branch. If template.Type matches neither
        /// product name, the header is updated but DataTypes stays empty and no tables are rebuilt.
        /// </summary>
        public override void Pretreatment(WELRITO.FileDataDefine.FileData fileData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (fileData == null)
            {
                return;
            }
            // The header is set before either pipeline runs, so it is already changed if a
            // pipeline throws partway, for example when the user cancels a reselect dialog.
            fileData.FileInformation.GenerationType = FileGenerationType.SecondGeneration;
            fileData.FileInformation.Version = "V2.5.04.000";
            fileData.FileInformation.DataTypes.Clear();

            // Type is compared with the enum member's name as a string, so the template must store
            // the exact name text.
            if (template.Type.Equals(ProductType.IXSANIX.ToString()))
            {
                IxsanixPretreatment(fileData, template);
                // The data type is added only after the pipeline finishes, so a thrown error
                // leaves DataTypes empty.
                fileData.FileInformation.DataTypes.Add(FileDataType.NetElementFile);
            }
            else if(template.Type.Equals(ProductType.LORBENO.ToString()))
            {
                LorbenoPretreatment(fileData, template);
                fileData.FileInformation.DataTypes.Add(FileDataType.LorbenoFile);
            }
        }

        /// <summary>
        /// Removes every unselected department from the list in place and recurses into the ones
        /// kept. The index only advances when an item is kept, because Remove shifts later items
        /// left. Example: for [A selected, B unselected, C selected], A is kept (i becomes 1), B is
        /// removed so C moves to index 1, then C is kept and i becomes 2, ending the loop with [A,
        /// C].
        /// </summary>
        private void FilterDepartment(List<Department> children)
        {
            if (children == null)
            {
                return;
            }
            for (int i = 0; i < children.Count;)
            {
                var department = children.ElementAt(i);
                if (!department.IsSelected)
                {
                    children.Remove(department);
                    continue;
                }
                FilterDepartment(department.Children);
                ++i;
            }
        }

        /// <summary>
        /// Shows a short auto-closing message, then a modal reselect dialog on the UI thread. The
        /// item groups and both limits are handed to the dialog's view model through a messenger
        /// token. If the user confirms, unselected groups and unselected items inside kept groups
        /// are removed in place. If not, ErrorCodeException is thrown and the pipeline stops. The
        /// limits are passed for display only; the counts are not checked again afterwards.
        /// </summary>
        private void ChooseAndFilterItemGroup(List<ItemGroup> itemgrouplist, int topcnt, int itemcnt, string errormsg)
        {
            AutoCloseWindow.ShowDialog(errormsg, 100d, 300d);
            var ret = true;
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so ret is
            // already final when the check below runs, and this method may be called from a worker
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTopCntIsOverView v = new ADPretreatTopCntIsOverView();
                v.TitleName = LanguagePackage.FindKey("ReSelect");
                // The message must be sent before ShowDialog, because ShowDialog blocks until the
                // window closes. The list is passed by reference, so selection flags set in the
                // dialog are read by the loop below.
                Messenger.Default.Send<TopCntIsOverMessageInfo>(new TopCntIsOverMessageInfo() { ItemGroupList = itemgrouplist, TopCnt = topcnt, ItemCnt = itemcnt, ErrorTip = errormsg},
                    FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel.MessageInfo.TopIsOver);
                var dialogRet = v.ShowDialog();
                if (dialogRet.Value)
                {
                    for (int i = 0; i < itemgrouplist.Count;)
                    {
                        var itemgroup = itemgrouplist.ElementAt(i);
                        if (!itemgroup.IsSelected)
                        {
                            itemgrouplist.Remove(itemgroup);
                            continue;
                        }
                        for (int j = 0; j < itemgroup.Items.Count; )
                        {
                            var itemdata = itemgroup.Items.ElementAt(j);
                            if (!itemdata.IsSelected)
                            {
                                itemgroup.Items.Remove(itemdata);
                            }
                            else
                            {
                                ++j;
                            }
                        }
                        ++i;
                    }
                    // This return leaves only the lambda. ret stays true, so no exception is
                    // thrown for a confirmed dialog.
                    return;
                }
                ret = false;
            }));
            if (!ret)
            {
                throw new ErrorCodeException(1310719, "");
            }
        }

        #region EDS网元

        /// <summary>
        /// The steps run in a fixed order. Parsing reads fileData.Tables, so it must happen before
        /// the clears. The count checks may prune the tree and item groups, so they come before
        /// renaming. Renaming must finish before any table is built so that the map keys and the
        /// names read later match. Alias data must be loaded before any GetTableAlias or
        /// GetParamAlias call.
        /// </summary>
        void IxsanixPretreatment(FileData fileData, TemplateBase template)
        {
            Department department = GetDepartmentDate(fileData);
            if(department == null)
            {
                throw new ErrorCodeException(1245702, "");
            }
            IxsanixCheckDepartmentCount(department);
            List<ItemGroup> itemGroups = GetItemGroupDate(department);
            IxsanixCheckSubgroupCount(itemGroups);
            // ItemGroup objects hold references to the same Department instances, so renaming here
            // also changes the names later read through itemGroup.Items[i].Department.
            HandleRepeatDepartmentName(department);
            fileData.Groups.Clear();
            fileData.Tables.Clear();
            fileData.Table2Ds.Clear();
            AliasMapHelper.Instance.LoadTemplateAliasData(template); //Excel二维表的需要在此步骤前加载上别名数据
            IxsanixCreatPrivateCallTable(fileData, template);
            var groupCgalsaRexsIdMap = IxsanixCreatGroupCallTable(fileData, template, department);
            IxsanixCreatSubgroupTable2D(fileData, template, itemGroups, groupCgalsaRexsIdMap);
            IxsanixCreatSubgroupList(fileData, template);
            IxsanixCreatAckGroupAndBackGroupList(fileData, template);
            IxsanixCreatScanGroupList(fileData, template, groupCgalsaRexsIdMap);
            IxsanixCreatParams(fileData, template);
        }

        /// <summary>
        /// The total department count is compared with the group-call block's XLength. Example:
        /// with XLength 100 and 120 departments, the dialog is shown; confirming prunes unselected
        /// branches through FilterDepartment, and cancelling throws. The count is not re-tested
        /// after pruning.
        /// </summary>
        void IxsanixCheckDepartmentCount(Department department)
        {
            if(department == null)
            {
                return;
            }
            var topBlock = DataBaseAdapter.Instance.FindBlock(_groupCallBlockId);
            if(department.GetAllDepartmentCount(false) <= topBlock.XLength)
            {
                return;
            }
            AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("TotalDepOverMax"), topBlock.XLength), 100d, 300d);
            var ret = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTotalCntIsOverView v = new ADPretreatTotalCntIsOverView();
                v.TitleName = LanguagePackage.FindKey("ReSelect");
                // Only the top-level children list is sent to the dialog. FilterDepartment then
                // starts from that same list and recurses into kept branches.
                Messenger.Default.Send<TotalCntIsOverMessageInfo>(new TotalCntIsOverMessageInfo() { DepartmentList = department.Children, TotalCnt = topBlock.XLength},
                    FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel.MessageInfo.TotalCntIsOver);
                var dialogRet = v.ShowDialog();
                if (dialogRet.Value)
                {
                   FilterDepartment(department.Children);
                   return;
                }
                ret = false;
            }));
            if (!ret)
            {
                throw new ErrorCodeException(1310719, "");
            }
        }

        /// <summary>
        /// Two limits apply: the number of item groups against the subgroup-alias block's XLength,
        /// and the items in each group against the subgroup block's XLength. When there are too
        /// many groups, the dialog is shown and per-group item counts are not marked here.
        /// </summary>
        void IxsanixCheckSubgroupCount(List<ItemGroup> subGroups)
        {
            var topBlock = DataBaseAdapter.Instance.FindBlock(_subgroupAliasBlockId);
            var itemBlock = DataBaseAdapter.Instance.FindBlock(_subgroupBlockId);
            if (subGroups.Count > topBlock.XLength)
            {
                ChooseAndFilterItemGroup(subGroups, topBlock.XLength, itemBlock.XLength, 
                    string.Format(LanguagePackage.FindKey("ChooseToGenSubGroups"), topBlock.XLength));
                return;
            }
            // IsOverCount is only ever set to true here, never cleared, so a flag set earlier on
            // the same ItemGroup stays set.
            foreach (var itemgroup in subGroups)
            {
                if (itemgroup.Items.Count > itemBlock.XLength)
                {
                    itemgroup.IsOverCount = true;
                }
            }
            if (!subGroups.Any(p => p.IsOverCount))
            {
                return;
            }
            var errorTip = string.Empty;
            // Builds a semicolon-terminated list of the over-limit group names for the message.
            // Example: groups Sales and Ops over the limit give "Sales;Ops;".
            subGroups.Where(p => p.IsOverCount).ToList().ForEach(group => 
            {
                errorTip += group.Department.DepartmentName + ";";
            });
            ChooseAndFilterItemGroup(subGroups, topBlock.XLength, itemBlock.XLength, 
                string.Format(LanguagePackage.FindKey("TotalSubordinateDepOverMax"), errorTip, itemBlock.XLength));
        }

        /// <summary>
        /// Builds a hidden, header-only table: visible parameter aliases become column names and no
        /// rows are added. It clears fileData.Tables first, so it has to be the first table builder
        /// in the Ixsanix pipeline or earlier tables would be lost.
        /// </summary>
        void IxsanixCreatPrivateCallTable(FileData fileData, TemplateBase template)
        {
            fileData.Tables.Clear();
            var preTableParam = GetTable(template, _privateCallBlockId);
            var privateCall = new TableData();
            privateCall.Display  = false;
            privateCall.Alias = AliasMapHelper.Instance.GetTableAlias(_privateCallBlockId);
            preTableParam.DataTemplate.GetParamList().Where(p => p.Visiable).ToList().ForEach(p =>
            {
                privateCall.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            fileData.Tables.Add(privateCall);
        }

        /// <summary>
        /// One row per department in GetAllDepartments order. The name parameter shows the
        /// department name, and every other cell is hidden. Unique ids are requested in a single
        /// batch sized to the department count and matched by index, so groupCallIds[i] belongs to
        /// allSubgroups[i]. The returned map goes from department name to the id's UI value. It
        /// gets entries only when the id parameter is among the visible parameters, and Add throws
        /// on a repeated name, which is why HandleRepeatDepartmentName runs first.
        /// </summary>
        Dictionary<string, string> IxsanixCreatGroupCallTable(FileData fileData, TemplateBase template, Department department)
        {
            var groupCallTableParam = GetTable(template, _groupCallBlockId);
            var groupCall = new TableData();
            groupCall.Alias = AliasMapHelper.Instance.GetTableAlias(_groupCallBlockId);
            var templateParams = groupCallTableParam.DataTemplate.GetParamList().Where(p => p.Visiable).ToList();
            templateParams.ForEach(p => 
            {
                groupCall.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            var groupCallIdParam = groupCallTableParam.DataTemplate.GetParamByParamId(_groupCallIdParamId);
            var allSubgroups = department.GetAllDepartments();
            // The empty SortedSet is passed as the set of values to avoid, so ids are drawn only
            // from what the template and parameter allow.
            var groupCallIds = ParamValueHandleServer.Instance.GetNoRepeatParamValues(template, groupCallIdParam, new SortedSet<string>(), allSubgroups.Count);
            var ret = new Dictionary<string, string>();
            for(int i = 0; i < allSubgroups.Count; ++ i)
            {
                var row = new List<ParamData>();
                foreach (var templateParam in templateParams)
                {
                    // A department with a null name gets no cells, but its empty row is still
                    // added to the table below.
                    if (allSubgroups[i] == null || allSubgroups[i].DepartmentName == null)
                    {
                        continue;
                    }
                    var paramData = new ParamData();
                    row.Add(paramData);
                    paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                    if (templateParam.Id == _groupCgalsaRexsParamId)
                    {
                        paramData.DisplayValue = allSubgroups[i].DepartmentName;
                    }
                    else
                    {
                        paramData.Display = false;
                        if(templateParam.Id == _groupCallIdParamId)
                        {
                            // The raw id is converted with GetUIValue, and that converted text is
                            // what the map stores, so later tables receive display-form ids.
                            paramData.DisplayValue = templateParam.GetUIValue(groupCallIds[i]);
                            ret.Add(allSubgroups[i].DepartmentName, paramData.DisplayValue);
                        }
                        else
                        {
                            paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                        }
                    }
                }
                groupCall.Rows.Add(row);
            }
            fileData.Tables.Add(groupCall);
            return ret;
        }

        /// <summary>
        /// Builds one sub-table per item group inside a single 2D table. Columns include both real
        /// and virtual parameters of the subgroup block, filtered to the visible ones, and the same
        /// column list is shared by every sub-table.
        /// </summary>
        void IxsanixCreatSubgroupTable2D(FileData fileData, TemplateBase template, List<ItemGroup> itemGroups, Dictionary<string,string> groupCgalsaRexsIdMap)
        {
            var subgroupTableParam = GetTable2d(template, _subgroupBlockId);
            var subGroupTable2D = new TableData2D();
            subGroupTable2D.Alias = AliasMapHelper.Instance.GetTableAlias(_subgroupBlockId);
            var rowTemplateParams = subgroupTableParam.DataTemplate.GetParamList().Concat(subgroupTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            foreach (var group in itemGroups)
            {
                var subgroupTable = IxsanixCreatSubgroupTable(group, rowTemplateParams, groupCgalsaRexsIdMap);
                subGroupTable2D.Tables.Add(subgroupTable);
            }
            fileData.Table2Ds.Add(subGroupTable2D);
        }

        /// <summary>
        /// The sub-table takes the group's name as its alias and has one row per item. The name
        /// column shows the member department's name. The contact id column is looked up in the map
        /// by that name, so every item's department must have an entry from
        /// IxsanixCreatGroupCallTable, or the indexer throws KeyNotFoundException.
        /// </summary>
        TableData IxsanixCreatSubgroupTable(ItemGroup itemGroup, List<ParamBase> rowTemplateParams, Dictionary<string, string> groupCgalsaRexsIdMap)
        {
            var att = new TableData();
            att.Alias = itemGroup.GroupName;
            rowTemplateParams.ForEach(p =>
            {
                att.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            for (int i = 0; i < itemGroup.Items.Count; ++i)
            {
                var row = new List<ParamData>();
                foreach (var templateParam in rowTemplateParams)
                {
                    var paramData = new ParamData();
                    row.Add(paramData);
                    paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                    if (templateParam.Id == _subgroupCgalsaRexsParamId)
                    {
                        paramData.DisplayValue = itemGroup.Items[i].Department.DepartmentName;
                    }
                    else
                    {
                        paramData.Display = false;
                        if (templateParam.Id == _subgroupContactIdParamId)
                        {
                            paramData.DisplayValue = groupCgalsaRexsIdMap[itemGroup.Items[i].Department.DepartmentName];
                        }
                        else if(templateParam.Id == _subgroupPhoneNumberParamId)
                        {
                            // Unlike the other hidden columns, the phone number copies the
                            // template's current UI value instead of the parameter's default.
                            paramData.DisplayValue = templateParam.UiValue;
                        }
                        else
                        {
                            paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                        }
                    }
                }
                att.Rows.Add(row);
            }
            return att;
        }

        /// <summary>
        /// Builds a hidden list table with a single row. The group-alias column holds the alias of
        /// the first subgroup sub-table, and the other columns hold defaults.
        /// </summary>
        void IxsanixCreatSubgroupList(FileData fileData, TemplateBase template)
        {
            var groupNameTableParam = GetTable(template, _subgroupListBlockId);
            var groupListTable = new TableData();
            groupListTable.Display = false;
            groupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_subgroupListBlockId);
            var groupListParams = groupNameTableParam.DataTemplate.GetParamList().Concat(groupNameTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            groupListParams.ForEach(p =>
            {
                groupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            var topBlockAlias = AliasMapHelper.Instance.GetTableAlias(_subgroupBlockId);
            // This depends on IxsanixCreatSubgroupTable2D having run first. GetItemGroupDate always
            // returns at least one group for a non-null department, so the subgroup 2D table
            // always has a first table whose alias is used here.
            var topName = fileData.Table2Ds.FirstOrDefault(p => p.Alias == topBlockAlias).Tables.FirstOrDefault().Alias;
            var row = new List<ParamData>();
            foreach (var templateParam in groupListParams)
            {
                var paramData = new ParamData();
                row.Add(paramData);
                paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                if (templateParam.Id == _subgroupListGroupAliasParamId)
                {
                    paramData.DisplayValue = topName;
                }
                else
                {
                    paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                }
            }
            groupListTable.Rows.Add(row);
            fileData.Tables.Add(groupListTable);
        }

        /// <summary>
        /// Builds two hidden, header-only tables (ack group and back group) with no rows. Only
        /// their visible real and virtual parameter aliases are added as column names.
        /// </summary>
        void IxsanixCreatAckGroupAndBackGroupList(FileData fileData, TemplateBase template)
        {
            var ackGroupTableParam = GetTable(template, _ackGroupBlockId);
            var ackGroupListTable = new TableData();
            ackGroupListTable.Display = false;
            ackGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_ackGroupBlockId);
            var ackGroupListParams = ackGroupTableParam.DataTemplate.GetParamList().Concat(ackGroupTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            ackGroupListParams.ForEach(p =>
            {
                ackGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            fileData.Tables.Add(ackGroupListTable);

            var backGroupTableParam = GetTable(template, _backGroupBlockId);
            var backGroupListTable = new TableData();
            backGroupListTable.Display = false;
            backGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_backGroupBlockId);
            var backGroupListParams = backGroupTableParam.DataTemplate.GetParamList().Concat(backGroupTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            backGroupListParams.ForEach(p =>
            {
                backGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            fileData.Tables.Add(backGroupListTable);
        }

        /// <summary>
        /// Builds a hidden 2D table containing one sub-table. The sub-table is named after the
        /// first TableParams entry of the scan-group block, and its single row points at one group.
        /// The id and alias come from the first pair the map's enumeration yields. An empty map
        /// yields a default pair, leaving both cells null.
        /// </summary>
        void IxsanixCreatScanGroupList(FileData fileData, TemplateBase template, Dictionary<string, string> groupCgalsaRexsIdMap)
        {
            var scanGroupListTableParam = GetTable2d(template, _scanGroupListBlockId);
            var scanGroupListTable2d = new TableData2D();
            scanGroupListTable2d.Display = false;
            scanGroupListTable2d.Alias = AliasMapHelper.Instance.GetTableAlias(_scanGroupListBlockId);
            var rowTemplateParams = scanGroupListTableParam.DataTemplate.GetParamList().Concat(scanGroupListTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            var scanGroupTable = new TableData();
            // FirstOrDefault here expects the block to define at least one table parameter; the
            // Name is read without a null check.
            scanGroupTable.Alias = scanGroupListTableParam.TableParams.FirstOrDefault().Name;
            rowTemplateParams.ForEach(p =>
            {
                scanGroupTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            var row = new List<ParamData>();
            foreach (var templateParam in rowTemplateParams)
            {
                var paramData = new ParamData();
                row.Add(paramData);
                paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                if(templateParam.Id == _scanGroupListGroupIdParamId)
                {
                    paramData.DisplayValue = groupCgalsaRexsIdMap.FirstOrDefault().Value;
                }
                else if(templateParam.Id == _scanGroupListGroupAliasParamId)
                {
                    paramData.DisplayValue = groupCgalsaRexsIdMap.FirstOrDefault().Key;
                }
                else
                {
                    paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                }
            }
            scanGroupTable.Rows.Add(row);
            scanGroupListTable2d.Tables.Add(scanGroupTable);
            fileData.Table2Ds.Add(scanGroupListTable2d);
        }

        /// <summary>
        /// Adds two hidden groups. The dial group holds three parameters and the all-call group
        /// holds four. Each parameter copies the template's current UI value, not the default, so
        /// values edited in the template carry over into the generated file.
        /// </summary>
        void IxsanixCreatParams(FileData fileData, TemplateBase template)
        {
            var dialInfomation = new GroupData();
            dialInfomation.Display = false;
            dialInfomation.Alias = LanguagePackage.CurrentLanguageType == "zh-CN" ? _dialInformationCn : _dialInformationEn;
            fileData.Groups.Add(dialInfomation);
            var dialRulesParam = new ParamData();
            dialRulesParam.Alias = AliasMapHelper.Instance.GetParamAlias(_dialRulesParamId);
            dialRulesParam.DisplayValue = template.GetParamBase(_dialRulesParamId).UiValue;
            dialInfomation.Params.Add(dialRulesParam);
            var provinceNPParam = new ParamData();
            provinceNPParam.Alias = AliasMapHelper.Instance.GetParamAlias(_provinceNPParamId);
            provinceNPParam.DisplayValue = template.GetParamBase(_provinceNPParamId).UiValue;
            dialInfomation.Params.Add(provinceNPParam);
            var policeNPParam = new ParamData();
            policeNPParam.Alias = AliasMapHelper.Instance.GetParamAlias(_policeNPParamId);
            policeNPParam.DisplayValue = template.GetParamBase(_policeNPParamId).UiValue;
            dialInfomation.Params.Add(policeNPParam);
            var allCallInfomation = new GroupData();
            allCallInfomation.Display = false;
            allCallInfomation.Alias = LanguagePackage.CurrentLanguageType == "zh-CN" ? _allCallInformationCn : _allCallInformationEn;
            fileData.Groups.Add(allCallInfomation); 
            var allCallTXAdmitParam = new ParamData();
            allCallTXAdmitParam.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallTxAdmitParamId);
            allCallTXAdmitParam.DisplayValue = template.GetParamBase(_allCallTxAdmitParamId).UiValue;
            allCallInfomation.Params.Add(allCallTXAdmitParam);
            var allCallInStationParam = new ParamData();
            allCallInStationParam.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInStationParamId);
            allCallInStationParam.DisplayValue = template.GetParamBase(_allCallInStationParamId).UiValue;
            allCallInfomation.Params.Add(allCallInStationParam);
            var allCallInAreaParam = new ParamData();
            allCallInAreaParam.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInAreaParamId);
            allCallInAreaParam.DisplayValue = template.GetParamBase(_allCallInAreaParamId).UiValue;
            allCallInfomation.Params.Add(allCallInAreaParam);
            var allCallInSystemParam = new ParamData();
            allCallInSystemParam.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInSystemParamId);
            allCallInSystemParam.DisplayValue = template.GetParamBase(_allCallInSystemParamId).UiValue;
            allCallInfomation.Params.Add(allCallInSystemParam);
        }
        #endregion

        #region 天通数字中心
        /// <summary>
        /// Follows the same order and constraints as IxsanixPretreatment. The group list is built
        /// before the folder tables, which look up GSSIs by the renamed names.
        /// </summary>
        void LorbenoPretreatment(FileData fileData, TemplateBase template)
        {
            // Same ordering constraints as the Ixsanix pipeline. There is no separate header-only
            // private table step, so the first table cleared and rebuilt here is the group list.
            Department department = GetDepartmentDate(fileData);
            if (department == null)
            {
                throw new ErrorCodeException(1245702, "");
            }
            LorbenoCheckDepartmentCount(department);
            List<ItemGroup> itemGroups = GetItemGroupDate(department);
            LorbenoCheckFolderCount(itemGroups);
            HandleRepeatDepartmentName(department);
            fileData.Groups.Clear();
            fileData.Tables.Clear();
            fileData.Table2Ds.Clear();
            AliasMapHelper.Instance.LoadTemplateAliasData(template); //Excel二维表的需要在此步骤前加载上别名数据
            var groupNameGssiMap = LorbenoCreateGroupList(fileData, template, department);
            LorbenoCreatFolderTable2D(fileData, template, itemGroups, groupNameGssiMap);
            LorbenoCreatBackGroupAndScanListAndNtgList(fileData, template);
            LorbenoCreatParams(fileData, template);
        }

        /// <summary>
        /// Compares the total department count with the group-list block's XLength and prunes
        /// through the reselect dialog, or throws on cancel. It does not check for null itself; the
        /// caller has already thrown for a null department.
        /// </summary>
        void LorbenoCheckDepartmentCount(Department department)
        {
            var groupListBlock = DataBaseAdapter.Instance.FindBlock(_groupListBlockId);
            if (department.GetAllDepartmentCount(false) <= groupListBlock.XLength)
            {
                return;
            }
            AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("TotalDepOverMax"), groupListBlock.XLength), 100d, 300d);
            var ret = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTotalCntIsOverView v = new ADPretreatTotalCntIsOverView();
                v.TitleName = LanguagePackage.FindKey("ReSelect");
                Messenger.Default.Send<TotalCntIsOverMessageInfo>(new TotalCntIsOverMessageInfo() { DepartmentList = department.Children, TotalCnt = groupListBlock.XLength }, 
                    FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel.MessageInfo.TotalCntIsOver);
                var dialogRet = v.ShowDialog();
                if (dialogRet.Value)
                {
                    FilterDepartment(department.Children);
                    return;
                }
                ret = false;
            }));
            if (!ret)
            {
                throw new ErrorCodeException(1310719, "");
            }
        }

        /// <summary>
        /// The folder-member block's XLength limits the number of folders (item groups), and the
        /// folder-list block's XLength limits the items in each folder. An overflow of either kind
        /// leads to the reselect dialog, which throws if cancelled.
        /// </summary>
        void LorbenoCheckFolderCount(List<ItemGroup> subGroups)
        {
            var topBlock = DataBaseAdapter.Instance.FindBlock(_folderMemberBlockId);
            var itemBlock = DataBaseAdapter.Instance.FindBlock(_folderListBlockId);
            if (subGroups.Count > topBlock.XLength)
            {
                ChooseAndFilterItemGroup(subGroups, topBlock.XLength, itemBlock.XLength,
                    string.Format(LanguagePackage.FindKey("ChooseToGenFolders"), topBlock.XLength));
                return;
            }
            foreach (var itemgroup in subGroups)
            {
                if (itemgroup.Items.Count > itemBlock.XLength)
                {
                    itemgroup.IsOverCount = true;
                }
            }
            if (!subGroups.Any(p => p.IsOverCount))
            {
                return;
            }
            var errorTip = string.Empty;
            // The names collected here feed the message text only. Example: folders East and West
            // over the limit produce "East;West;".
            subGroups.Where(p => p.IsOverCount).ToList().ForEach(group =>
            {
                errorTip += group.Department.DepartmentName + ";";
            });
            ChooseAndFilterItemGroup(subGroups, topBlock.XLength, itemBlock.XLength,
                string.Format(LanguagePackage.FindKey("TotalSubordinateDepOverMax"), errorTip, itemBlock.XLength));
        }

        /// <summary>
        /// Same shape as the Ixsanix group-call builder. There is one row per department, the name
        /// column is visible, and the other cells are hidden. GSSIs are fetched in one batch and
        /// matched to departments by index. The returned map goes from department name to GSSI UI
        /// value, and the folder tables look names up in it.
        /// </summary>
        Dictionary<string, string> LorbenoCreateGroupList(FileData fileData, TemplateBase template, Department department)
        {
            var groupListTableParam = GetTable(template, _groupListBlockId);
            var groupListTable = new TableData();
            groupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_groupListBlockId);
            var templateParams = groupListTableParam.DataTemplate.GetParamList().Where(p => p.Visiable).ToList();
            templateParams.ForEach(p =>
            {
                groupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            var gssiParam = groupListTableParam.DataTemplate.GetParamByParamId(_groupListGssiParamId);
            var allSubgroups = department.GetAllDepartments();
            // The batch size equals the department count, so gssis[i] lines up with
            // allSubgroups[i] in the loop.
            var gssis = ParamValueHandleServer.Instance.GetNoRepeatParamValues(template, gssiParam, new SortedSet<string>(), allSubgroups.Count);
            var ret = new Dictionary<string, string>();
            for (int i = 0; i < allSubgroups.Count; ++i)
            {
                var row = new List<ParamData>();
                foreach (var templateParam in templateParams)
                {
                    if (allSubgroups[i] == null || allSubgroups[i].DepartmentName == null)
                    {
                        continue;
                    }
                    var paramData = new ParamData();
                    row.Add(paramData);
                    paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                    if (templateParam.Id == _groupListNameParamId)
                    {
                        paramData.DisplayValue = allSubgroups[i].DepartmentName;
                    }
                    else
                    {
                        paramData.Display = false;
                        if (templateParam.Id == _groupListGssiParamId)
                        {
                            paramData.DisplayValue = templateParam.GetUIValue(gssis[i]);
                            ret.Add(allSubgroups[i].DepartmentName, paramData.DisplayValue);
                        }
                        else
                        {
                            paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                        }
                    }
                }
                groupListTable.Rows.Add(row);
            }
            fileData.Tables.Add(groupListTable);
            return ret;
        }

        /// <summary>
        /// Creates one folder sub-table per item group inside a single 2D table. Row columns come
        /// from the visible real and virtual parameters. Visible attach parameters become
        /// table-level values that are filled into every folder sub-table.
        /// </summary>
        void LorbenoCreatFolderTable2D(FileData fileData, TemplateBase template, List<ItemGroup> itemGroups, Dictionary<string, string> groupNameGssiMap)
        {
            var tableParam = GetTable2d(template, _folderMemberBlockId);
            var folderTable2D = new TableData2D();
            folderTable2D.Alias = AliasMapHelper.Instance.GetTableAlias(_folderMemberBlockId);
            var rowTemplateParams = tableParam.DataTemplate.GetParamList().Concat(tableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            var attachTemplateParams = tableParam.AttachDataTemplate.Where(p => p.Visiable).ToList();
            foreach (var group in itemGroups)
            {
                var folderTable = LorbenoCreatFolderTable(group, attachTemplateParams, rowTemplateParams, groupNameGssiMap);
                folderTable2D.Tables.Add(folderTable);
            }
            fileData.Table2Ds.Add(folderTable2D);
        }

        /// <summary>
        /// Attach parameters go into the table's Params with their default UI values, separate from
        /// the rows. Each item gets a row: the alias column shows the member's name, and the hidden
        /// id column holds the GSSI looked up by that name. The lookup throws KeyNotFoundException
        /// if the name is missing from the map.
        /// </summary>
        TableData LorbenoCreatFolderTable(ItemGroup itemGroup, List<ParamBase> attachTemplateParams, List<ParamBase> rowTemplateParams, Dictionary<string, string> groupNameGssiMap)
        {
            var folderTable = new TableData();
            folderTable.Alias = itemGroup.GroupName;
            rowTemplateParams.ForEach(p =>
            {
                folderTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            attachTemplateParams.ForEach(p => 
            {
                var paramData = new ParamData();
                folderTable.Params.Add(paramData);
                paramData.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                paramData.DisplayValue = p.GetUIValue(p.DefaultValue);
            });
            for (int i = 0; i < itemGroup.Items.Count; ++i)
            {
                var row = new List<ParamData>();
                foreach (var templateParam in rowTemplateParams)
                {
                    var paramData = new ParamData();
                    row.Add(paramData);
                    paramData.Alias = AliasMapHelper.Instance.GetParamAlias(templateParam.Id);
                    if (templateParam.Id == _folderListGrpAliasParamId)
                    {
                        paramData.DisplayValue = itemGroup.Items[i].Department.DepartmentName;
                    }
                    else
                    {
                        paramData.Display = false;
                        if (templateParam.Id == _folderListGrpIdParamId)
                        {
                            paramData.DisplayValue = groupNameGssiMap[itemGroup.Items[i].Department.DepartmentName];
                        }
                        else
                        {
                            paramData.DisplayValue = templateParam.GetUIValue(templateParam.DefaultValue);
                        }
                    }
                }
                folderTable.Rows.Add(row);
            }
            return folderTable;
        }

        /// <summary>
        /// Adds a hidden, header-only back-group table and two hidden 2D tables for the scan list
        /// and NTG list. The two 2D tables get aliases but no sub-tables.
        /// </summary>
        void LorbenoCreatBackGroupAndScanListAndNtgList(FileData fileData, TemplateBase template)
        {
            var dranonoBackGroupTableParam = GetTable(template, _dranonoBackGroupBlockId);
            var dranonoBackGroupListTable = new TableData();
            dranonoBackGroupListTable.Display = false;
            dranonoBackGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_dranonoBackGroupBlockId);
            var backGroupListParams = dranonoBackGroupTableParam.DataTemplate.GetParamList().Concat(dranonoBackGroupTableParam.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            backGroupListParams.ForEach(p =>
            {
                dranonoBackGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id));
            });
            fileData.Tables.Add(dranonoBackGroupListTable);
            var scanTable = new TableData2D();
            scanTable.Display = false;
            scanTable.Alias = AliasMapHelper.Instance.GetTableAlias(_scanListBlockId);
            fileData.Table2Ds.Add(scanTable);
            var ntgTable = new TableData2D();
            ntgTable.Display = false;
            ntgTable.Alias = AliasMapHelper.Instance.GetTableAlias(_ntgListBlockId);
            fileData.Table2Ds.Add(ntgTable);
        }

        /// <summary>
        /// Adds one hidden group holding five parameters taken from the template. The
        /// selected-folder and default-group values are built from the literal "-1" through
        /// GetUIValue; the other three use each parameter's default.
        /// </summary>
        void LorbenoCreatParams(FileData fileData, TemplateBase template)
        {
            var group = new GroupData();
            group.Display = false;
            group.Alias = LanguagePackage.FindKey("DRANONOGroupSetting");
            fileData.Groups.Add(group);
            ParamBase param;
            ParamData paramData;
            param = template.GetParamBase(_selectedFolderParamId);
            paramData = new ParamData();
            paramData.Alias = AliasMapHelper.Instance.GetParamAlias(_selectedFolderParamId);
            paramData.DisplayValue = param.GetUIValue("-1");
            group.Params.Add(paramData);
            param = template.GetParamBase(_defaultGroupParamId);
            paramData = new ParamData();
            paramData.Alias = AliasMapHelper.Instance.GetParamAlias(_defaultGroupParamId);
            paramData.DisplayValue = param.GetUIValue("-1");
            group.Params.Add(paramData);
            param = template.GetParamBase(_selectedScanListParamId);
            paramData = new ParamData();
            paramData.Alias = AliasMapHelper.Instance.GetParamAlias(_selectedScanListParamId);
            paramData.DisplayValue = param.GetUIValue(param.DefaultValue);
            group.Params.Add(paramData);
            param = template.GetParamBase(_homeFolderParamId);
            paramData = new ParamData();
            paramData.Alias = AliasMapHelper.Instance.GetParamAlias(_homeFolderParamId);
            paramData.DisplayValue = param.GetUIValue(param.DefaultValue);
            group.Params.Add(paramData);
            param = template.GetParamBase(_homeGroupParamId);
            paramData = new ParamData();
            paramData.Alias = AliasMapHelper.Instance.GetParamAlias(_homeGroupParamId);
            paramData.DisplayValue = param.GetUIValue(param.DefaultValue);
            group.Params.Add(paramData);
        }
        #endregion

        #region 数据加工
        /// <summary>
        /// Parses the first table's rows into a Department tree. The first cell of each row is a
        /// comma-separated path: it is reversed, DC= parts are dropped, OU= prefixes are removed,
        /// parts are trimmed and cut to 16 characters, and empty parts are removed. Example:
        /// "OU=Sales,OU=East,DC=corp,DC=local" becomes [East, Sales] with the key "East-Sales". A
        /// path part "InternationalSales" becomes "InternationalSal". Duplicate keys are skipped.
        /// </summary>
        Department GetDepartmentDate(FileData fileData)
        {
            if (fileData.Tables == null || !fileData.Tables.Any())
            {
                return null;
            }
            var table = fileData.Tables.FirstOrDefault();
            if(table.Rows == null || !table.Rows.Any())
            {
                return null;
            }
            Department department = null;
            var subDepartments = new List<Department>(); 
            var existKeys = new List<string>();
            foreach(var row in table.Rows)
            {
                // Only row[0] is read; any further cells in the row are ignored.
                var departmentPaths = row[0].DisplayValue.Split(',').ToList();
                departmentPaths.Reverse();
                // Prefixes are matched before Trim runs, so a part only counts as DC= or OU= when
                // the prefix starts the raw text directly after the comma.
                departmentPaths.RemoveAll(p => p.StartsWith("DC="));
                for(int i = 0; i < departmentPaths.Count; ++i)
                {
                    var department_name = departmentPaths[i];
                    if (department_name.StartsWith("OU="))
                    {
                        departmentPaths[i] = department_name.Substring(3);
                    }
                    departmentPaths[i] = departmentPaths[i].Trim();
                    if (departmentPaths[i].Length > 16)
                    {
                        departmentPaths[i] = departmentPaths[i].Substring(0, 16);
                    }
                }
                // Rows whose path is empty after filtering, for example ones made only of DC=
                // parts, add nothing to the tree.
                departmentPaths.RemoveAll(p => string.IsNullOrEmpty(p));
                if (!departmentPaths.Any())
                {
                    continue;
                }
                var key = departmentPaths.Aggregate((m, n) => m + "-" + n);
                if (!existKeys.Contains(key))
                {
                    existKeys.Add(key);
                    var topName = departmentPaths.FirstOrDefault();
                    // Roots are matched by the first path part. A new root is created when no
                    // existing root has that name, and GetOrCreatDepartment then merges the full
                    // path into it.
                    department = subDepartments.FirstOrDefault(p => p.DepartmentName == topName);
                    if (department == null)
                    {
                        department = new Department();
                        subDepartments.Add(department);
                    }
                    department.GetOrCreatDepartment(departmentPaths);
                }
            }
            if (!subDepartments.Any())
            {
                return null;
            }
            // With a single root, that root is returned as the tree. With several roots, they are
            // wrapped under a new unnamed parent whose children are linked back through
            // FatherDepartment.
            if(subDepartments.Count == 1)
            {
                return subDepartments.FirstOrDefault();
            }
            department = new Department();
            department.Children = subDepartments;
            department.Children.ForEach(p => { p.FatherDepartment = department; });
            return department;
        }

        /// <summary>
        /// Returns null for a null department. When there is more than one child, each child
        /// becomes its own item group. A single child also becomes one group. With no children, the
        /// department itself is the only group.
        /// </summary>
        List<ItemGroup> GetItemGroupDate(Department department)
        {
            if (department == null)
            {
                return null;
            }
            var itemGroups = new List<ItemGroup>();
            if (department.Children != null && department.Children.Count > 1)
            {
                department.Children.ForEach(p =>
                {
                    itemGroups.Add(new ItemGroup(p));
                });
            }
            else if(department.Children != null && department.Children.Count == 1)
            {
                itemGroups.Add(new ItemGroup(department.Children.FirstOrDefault()));
            }
            else
            {
                itemGroups.Add(new ItemGroup(department));
            }
            return itemGroups;
        }

        /// <summary>
        /// Makes department names unique across the whole tree. Names seen more than once get a
        /// 1-based suffix padded to the digit width of the duplicate count, and the prefix is
        /// shortened so the result fits 16 characters. Example: three "Sales" become Sales1 to
        /// Sales3, and twelve become Sales01 to Sales12. Two copies of the 16-character
        /// "InternationalSal" become InternationalSa1 and InternationalSa2. Null names are skipped.
        /// </summary>
        void HandleRepeatDepartmentName(Department department)
        {
            var departments = department.GetAllDepartments();
            var dic = new Dictionary<string, List<Department>>();
            foreach(var d in departments)
            {
                if (d.DepartmentName == null)
                {
                    continue;
                }
                if (dic.ContainsKey(d.DepartmentName))
                {
                    dic[d.DepartmentName].Add(d);
                }
                else
                {
                    dic.Add(d.DepartmentName, new List<Department> { d });
                }
            }
            foreach(var p in dic)
            {
                if(p.Value.Count <= 1)
                {
                    continue;
                }
                var preAlias = p.Key;
                var prelen = p.Value.Count.ToString().Length;
                if(preAlias.Length + prelen > 16)
                {
                    preAlias = preAlias.Substring(0, 16 - prelen);
                }
                // Suffixes follow the order in which GetAllDepartments returned the duplicates.
                for (int i = 1; i <= p.Value.Count; ++i)
                {
                    p.Value[i - 1].DepartmentName = preAlias + i.ToString().PadLeft(prelen, '0');
                }
            }
        }
        #endregion
        #region 工具

        /// <summary>
        /// Searches every product file of every parameter store that has tables and returns the
        /// first table with the block id. It returns null when no product file has tables or no
        /// table matches, and callers read DataTemplate from the result directly.
        /// </summary>
        TableParam GetTable(TemplateBase template, int blockId)
        {
            var productFiles = template.ParamStores.SelectMany(p => p.ProductFiles).Where(p => p.Tables != null && p.Tables.Any());
            if (productFiles == null || !productFiles.Any())
            {
                return null;
            }
            return productFiles.SelectMany(p => p.Tables).FirstOrDefault(p => p.BlockID == blockId);
        }

        /// <summary>
        /// Returns the Table2D of the first product file whose 2D table carries the block id, or
        /// null when none does. Only one 2D table per product file is examined.
        /// </summary>
        Table2dParam GetTable2d(TemplateBase template, int blockId)
        {
            var productFile = template.ParamStores.SelectMany(p => p.ProductFiles).FirstOrDefault(p => p.Table2D != null && p.Table2D.BlockID == blockId);
            if (productFile == null)
            {
                return null;
            }
            return productFile.Table2D;
        }
        #endregion
    }
}
