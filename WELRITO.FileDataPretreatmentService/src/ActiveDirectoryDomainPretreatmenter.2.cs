/*
 * Converts a file whose first table holds LDAP-style distinguished names, one per row, into
 * contact tables for an IXSANIX or LORBENO template, replacing the file's tables, groups and
 * metadata. Pretreatment picks the product path from the template type. Each path builds a
 * department tree with GetDepartmentDate and checks its size against database block lengths. It
 * then lets the user narrow the selection through modal dialogs, renames duplicate department
 * names, and clears and rebuilds the file. The group table builder returns a name-to-ID map that
 * the later member tables and scan list read, so the builders must run in the order the caller
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.DataBaseService;
using DotNet.Language;
using WELRITO.ErrorService;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.FileDataPretreatmentService.Pretreatment;
using WELRITO.Data.ProductDataService;
using WELRITO.TableAddHandle;
using WELRITO.Controls;
using DBService.DBData;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// The class keeps no state between calls apart from the constants below. Block sizes come from
    /// DataBaseAdapter and column layouts from the template's data templates.
    /// </summary>
    public class ActiveDirectoryDomainPretreatmenter : PretreatmentBase
    {
        #region ENS常量定义
        /// <summary>
        /// Block IDs name database blocks and template tables, and parameter IDs name template
        /// parameters. The negative IDs are the virtual parameters noted beside them, and they are
        /// reached only through GetVirtualParamList.
        /// </summary>
        private const int _privateCallBlockId = 546;
        private const int _groupCallBlockId = 547;
        /// <summary>
        /// Filled with each department's name; it is the only visible cell in a group call row.
        /// </summary>
        private const int _groupCgalsaRexsParamId = 284;//群组呼叫别名
        /// <summary>
        /// Filled with a generated ID that is unique across departments; the name-to-ID map carries
        /// it into member and scan rows.
        /// </summary>
        private const int _groupCallIdParamId = 291;//群组呼叫号码

        /// <summary>
        /// The alias block's length caps how many sub-groups may be made, and the sub-group block's
        /// length caps the members in each sub-group.
        /// </summary>
        private const int _subgroupAliasBlockId = 544;
        private const int _subgroupBlockId = 545;
        /// <summary>
        /// Member rows show the member's department name in this virtual column.
        /// </summary>
        private const int _subgroupCgalsaRexsParamId = -11;//拨号别名（虚参）
        /// <summary>
        /// Filled by looking up the member's department name in the group call name-to-ID map.
        /// </summary>
        private const int _subgroupContactIdParamId = 277;//呼叫号码
        /// <summary>
        /// Every member row gets the template's current UI value here, not the default.
        /// </summary>
        private const int _subgroupPhoneNumberParamId = 2830;//移动台号

        private const int _subgroupListBlockId = 548;
        /// <summary>
        /// Filled with the alias of the first sub-group table.
        /// </summary>
        private const int _subgroupListGroupAliasParamId = -12;//群组数量(虚参)

        /// <summary>
        /// The ack and back group blocks only get hidden tables with headers and no rows.
        /// </summary>
        private const int _ackGroupBlockId = 616;
        private const int _backGroupBlockId = 617;

        /// <summary>
        /// The scan group list's single row takes one name and its ID from the group call map.
        /// </summary>
        private const int _scanGroupListBlockId = 786;
        private const int _scanGroupListGroupIdParamId = 3733;//群组ID
        private const int _scanGroupListGroupAliasParamId = -22;//群组名（虚参）

        /// <summary>
        /// These three are copied, with their current template values, into the dial information
        /// group.
        /// </summary>
        private const int _dialRulesParamId = 845;
        private const int _provinceNPParamId = 848;
        private const int _policeNPParamId = 849;

        /// <summary>
        /// These four are copied, with their current template values, into the all-call information
        /// group.
        /// </summary>
        private const int _allCallTxAdmitParamId = 1730;
        private const int _allCallInStationParamId = 467;
        private const int _allCallInAreaParamId = 468;
        private const int _allCallInSystemParamId = 470;

        /// <summary>
        /// Group aliases picked by IxsanixCreatParams: the Chinese text when the current language
        /// is zh-CN, otherwise the English text.
        /// </summary>
        private const string _dialInformationCn = "拨号信息";
        private const string _dialInformationEn = "Dial Information";
        private const string _allCallInformationCn = "全呼信息";
        private const string _allCallInformationEn = "All Call Information";

        #endregion

        #region TFTSB常量定义

        /// <summary>
        /// The group list block's length caps the total number of departments on the LORBENO path;
        /// name and GSSI are the two columns filled for each department.
        /// </summary>
        private const int _groupListBlockId = 12;
        private const int _groupListNameParamId = 893;
        private const int _groupListGssiParamId = 895;

        /// <summary>
        /// The folder member block's length caps the number of folders, and its 2D template gives
        /// the layout of each folder table.
        /// </summary>
        private const int _folderMemberBlockId = 25;

        /// <summary>
        /// The folder list block's length caps the members in each folder.
        /// </summary>
        private const int _folderListBlockId = 13;
        /// <summary>
        /// Virtual column that shows the member's department name; per the note at its use, it is
        /// not written to the file.
        /// </summary>
        private const int _folderListGrpAliasParamId = -15;//群组列表项别名虚参
        private const int _folderListGrpIdParamId = 234;//群组ID实参

        /// <summary>
        /// The back group block gets a header-only table; the scan list and NTG list become empty
        /// 2D tables.
        /// </summary>
        private const int _dranonoBackGroupBlockId = 36;
        private const int _scanListBlockId = 584;
        private const int _ntgListBlockId = 763;

        /// <summary>
        /// Group-setting parameters: selected folder and default group are set from "-1", and the
        /// other three take template defaults.
        /// </summary>
        private const int _selectedFolderParamId = 993;
        private const int _defaultGroupParamId = 991;
        private const int _selectedScanListParamId = 996;

        private const int _homeFolderParamId = 3798;
        private const int _homeGroupParamId = 3797;
        #endregion

        public ActiveDirectoryDomainPretreatmenter()
        {
            // These set the base-class descriptors for this pretreater; Pretreatment later writes
            // a different generation type and version into the file itself.
            base.GenerationType = FileGenerationType.JSONFATE;
            base.DataType = FileDataType.UserData;
            base.StartVersion = "V1.0";
        }

        public override void Pretreatment(FileData fileData, TemplateBase template)
        {
            // Null file data returns with no change. Otherwise the metadata below is changed
            // before the product path runs. An exception from a path, such as the cancel error
            // from a reselect dialog, therefore leaves the new metadata in place and DataTypes
            // empty.
            if (fileData == null)
            {
                return;
            }

            //使用此方法生成的文件数据类型为1
            fileData.FileInformation.GenerationType = FileGenerationType.CPS;
            fileData.FileInformation.Version = "V2.5.04.000";
            // Cleared so that the only data type left is the one the chosen path adds.
            fileData.FileInformation.DataTypes.Clear();

            // A template type that is neither IXSANIX nor LORBENO leaves the file with its metadata
            // reset but no data type and unchanged tables.
            if (template.Type.Equals(ProductType.IXSANIX.ToString()))
            {
                // This runs first, so the data type below is added only if the path returns
                // without throwing.
                this.IxsanixPretreatment(fileData, template);
                //添加文件数据类型为1
                fileData.FileInformation.DataTypes.Add(FileDataType.IxsanixContactData);
            }
            else if (template.Type.Equals(ProductType.LORBENO.ToString()))
            {
                // Same order as above: the data type is added only after the path completes.
                this.LorbenoPretreatment(fileData, template);
                //添加文件数据类型为3
                fileData.FileInformation.DataTypes.Add(FileDataType.LorbenoContactInfoData);
            }
        }

        /// <summary>
        /// 过滤部门树，将部门树中状态为未选中的部门进行过滤
        /// </summary>
        /// <param name="children"></param>
        private void FilterDepartment(List<Department> children)
        {
            // Removes unselected departments from the list in place, at every depth. A removed
            // department's subtree goes with it, and each kept department's children are filtered
            // recursively. A null list is left as it is.
            if (children == null)
            {
                return;
            }
            // The index advances only when nothing is removed, because Remove shifts the next
            // element into slot i. Example: for [A unselected, B], A is removed and B is then
            // checked at index 0.
            for (int i = 0; i < children.Count; )
            {
                var department = children.ElementAt(i);
                if (!department.IsSelected)
                {
                    children.Remove(department);
                    continue;
                }

                this.FilterDepartment(department.Children);
                i++;
            }
        }

        /// <summary>
        /// 过滤不合法的项
        /// </summary>
        /// <param name="itemgrouplist"></param>
        /// <param name="topcnt"></param>
        /// <param name="itemcnt"></param>
        /// <param name="errormsg"></param>
        private void ChooseAndFilterItemGroup(List<ItemGroup> itemgrouplist, int topcnt, int itemcnt, string errormsg)
        {
            // Shows the error text in a self-closing window, then opens the reselect dialog on the
            // UI thread. The list is changed in place, so afterward the caller's list holds only
            // the chosen groups and members. Cancelling throws TemplateGenerateCancelAction, which
            // ends the whole pretreatment.
            AutoCloseWindow.ShowDialog(errormsg, 100, 300);

            // ret carries the dialog result out of the dispatcher callback; the throw happens
            // after Invoke returns, on the calling thread.
            bool ret = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTopCntIsOverView msgview = new ADPretreatTopCntIsOverView();
                msgview.TitleName = LanguagePackage.FindKey("ReSelect");
                // The message carries this same list object along with both limits under the
                // TopIsOver token. It is sent after the view is created and before ShowDialog, and
                // the loops below then read the list's IsSelected flags.
                Messenger.Default.Send<TopCntIsOverMessageInfo>(new TopCntIsOverMessageInfo()
                {
                    ItemGroupList = itemgrouplist,
                    TopCnt = topcnt,
                    ItemCnt = itemcnt,
                    ErrorTip = errormsg,
                }, PretreatmenterViewModel.MessageInfo.TopIsOver);

                // Confirmed: drop unselected groups, then drop the unselected members of each kept
                // group.
                if (msgview.ShowDialog().Value)
                {
                    for (int i = 0; i < itemgrouplist.Count; )
                    {
                        var subgroup = itemgrouplist.ElementAt(i);
                        if (!subgroup.IsSelected)
                        {
                            itemgrouplist.Remove(subgroup);
                            continue;
                        }

                        // Uses the same remove-or-advance pattern as the outer loop, so an element
                        // moved into slot j is not skipped.
                        for (int j = 0; j < subgroup.Items.Count; )
                        {
                            var item = subgroup.Items.ElementAt(j);
                            if (!item.IsSelected)
                            {
                                subgroup.Items.Remove(item);
                                continue;
                            }

                            j++;
                        }

                        i++;
                    }
                }
                else
                {
                    // This return only leaves the lambda; the exception is raised below, once
                    // Invoke has returned.
                    ret = false;
                    return;
                }
            }));
            if (!ret)
            {
                throw new ErrorCodeException(CommonErrorCode.TemplateGenerateCancelAction);
            }
        }

        #region ENS数据处理

        /// <summary>
        /// ENS预处理
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void IxsanixPretreatment(FileData fileData, TemplateBase template)
        {
            // Builds the department tree from the file's first table. Null means the table had no
            // rows, or no row left any segment.
            Department department = this.GetDepartmentDate(fileData);
            if (department == null)
            {
                throw new ErrorCodeException(FileDataErrorCode.ADDataInvalid);//数据无效
            }

            // This may remove departments through the reselect dialog, so it runs before the item
            // groups are taken from the tree.
            this.IxsanixCheckDepartmentCount(department);

            // The groups are taken after the department check, so they reflect the filtered tree;
            // the count check below may shrink this list in place.
            List<ItemGroup> subGroups = this.GetItemGroupDate(department);

            this.IxsanixCheckSubgroupCount(subGroups);

            // Renaming runs after all filtering and before any table is built. The names stored as
            // keys in the group call map therefore match the names the member tables look up.
            this.HandleRepeatDepartmentName(department);

            // The input table is discarded only now, after the tree has been read from it.
            fileData.Groups.Clear();
            fileData.Tables.Clear();
            fileData.Table2Ds.Clear();
            // Loaded before any table or parameter alias is looked up below.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);

            this.IxsanixCreatPrivateCallTable(fileData, template);

            // The returned map, from department name to group call ID, feeds both the member
            // tables and the scan list.
            Dictionary<string, string> groupCgalsaRexsIdMap = this.IxsanixCreatGroupCallTable(fileData, template, department);

            this.IxsanixCreatSubgroupTable2D(fileData, template, subGroups, groupCgalsaRexsIdMap);

            // This must run after IxsanixCreatSubgroupTable2D, because it reads the alias of the first
            // sub-group table from fileData.Table2Ds. With no sub-group tables, FirstOrDefault
            // gives null.
            this.IxsanixCreatSubgroupList(fileData, template);

            this.IxsanixCreatAckGroupAndBackGroupList(fileData, template);

            this.IxsanixCreatScanGroupList(fileData, template, groupCgalsaRexsIdMap);

            this.IxsanixCreatParams(fileData, template);
        }

        /// <summary>
        /// 检查部门个数，超出规定个数需用户重新选择
        /// </summary>
        /// <param name="department"></param>
        private void IxsanixCheckDepartmentCount(Department department)
        {
            // Null returns at once, though the caller has already thrown for null.
            if (department == null)
            {
                return;
            }

            // The limit is the group call block's XLength, with one row per department. Example:
            // with a block length of 32, 40 departments open the dialog, while 32 or fewer return
            // here.
            DBBlock groupCallBlock = DataBaseAdapter.Instance.FindBlock(_groupCallBlockId);
            if (department.GetAllDepartmentCount(false) <= groupCallBlock.XLength)
            {
                return;
            }

            AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("TotalDepOverMax"), groupCallBlock.XLength), 100, 300);

            bool ret = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTotalCntIsOverView msgview = new ADPretreatTotalCntIsOverView();
                msgview.TitleName = LanguagePackage.FindKey("ReSelect");
                // Only the top-level children, not the root, are sent to the dialog and filtered,
                // so the root itself always stays.
                Messenger.Default.Send<TotalCntIsOverMessageInfo>(new TotalCntIsOverMessageInfo()
                {
                    DepartmentList = department.Children,
                    TotalCnt = groupCallBlock.XLength,
                }, PretreatmenterViewModel.MessageInfo.TotalCntIsOver);

                if (msgview.ShowDialog().Value)
                {
                    // Drops every unselected department together with its subtree.
                    FilterDepartment(department.Children);
                }
                else
                {
                    ret = false;
                    return;
                }
            }));
            // A cancelled dialog stops the pretreatment here.
            if (!ret)
            {
                throw new ErrorCodeException(CommonErrorCode.TemplateGenerateCancelAction);
            }
        }

        /// <summary>
        /// 检查子组个数
        /// </summary>
        /// <param name="subGroups"></param>
        private void IxsanixCheckSubgroupCount(List<ItemGroup> subGroups)
        {
            // The alias block length caps the number of sub-groups; the sub-group block length
            // caps the members in each sub-group.
            DBBlock subgroupAliasBlock = DataBaseAdapter.Instance.FindBlock(_subgroupAliasBlockId);
            DBBlock subgroupBlock = DataBaseAdapter.Instance.FindBlock(_subgroupBlockId);

            // 最里面部门列表块的个数大于子组别名的个数，弹出重新选择界面
            if (subGroups.Count > subgroupAliasBlock.XLength)
            {
                // Too many sub-groups: the dialog receives both limits, and the method returns
                // without checking member counts.
                ChooseAndFilterItemGroup(subGroups, subgroupAliasBlock.XLength, subgroupBlock.XLength,
                    string.Format(LanguagePackage.FindKey("ChooseToGenSubGroups"), subgroupAliasBlock.XLength));
                return;
            }

            // 检查最里面部门列表下的人员是否超出了表格个数
            foreach (ItemGroup group in subGroups)
            {
                // Flags are only set to true here and stay set on the groups.
                if (group.Items.Count > subgroupBlock.XLength)
                {
                    group.IsOverCount = true;
                }
            }

            if (!subGroups.Any(p => p.IsOverCount))
            {
                return;
            }

            // Names of the flagged groups are joined with ';' for the message. Example: flagged
            // groups Sales and East give "Sales;East;".
            string msg = string.Empty;
            subGroups.Where(p => p.IsOverCount)
                        .ToList()
                        .ForEach(group => msg += group.Department.DepartmentName + ";");

            // The same dialog as above, this time worded for members exceeding the per-group
            // limit.
            ChooseAndFilterItemGroup(subGroups, subgroupAliasBlock.XLength, subgroupBlock.XLength,
                string.Format(LanguagePackage.FindKey("TotalSubordinateDepOverMax"), msg, subgroupBlock.XLength));
        }

        /// <summary>
        /// IXSANIX 创建私呼通讯列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void IxsanixCreatPrivateCallTable(FileData fileData, TemplateBase template)
        {
            // Tables is cleared again, so this must be the first table-building step; anything
            // added before it would be lost.
            fileData.Tables.Clear();

            TableParam param = GetTable(template, _privateCallBlockId);
            // The table is hidden and header-only: its columns are the visible template
            // parameters, and no rows are added.
            TableData privateCallTable = new TableData();
            privateCallTable.Display = false;
            privateCallTable.Alias = AliasMapHelper.Instance.GetTableAlias(_privateCallBlockId);

            // Only parameters with Visiable set become columns; virtual parameters are not
            // included for this block.
            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Where(p => p.Visiable).ToList();
            paramList.ForEach(p => privateCallTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            fileData.Tables.Add(privateCallTable);
        }

        /// <summary>
        /// IXSANIX 创建群组呼叫列表，返回组别名和群组ID映射
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        /// <param name="department"></param>
        private Dictionary<string, string> IxsanixCreatGroupCallTable(FileData fileData, TemplateBase template, Department department)
        {
            // Adds one row per department returned by GetAllDepartments, in that order.
            TableParam param = GetTable(template, _groupCallBlockId);
            TableData groupCallTable = new TableData();
            groupCallTable.Alias = AliasMapHelper.Instance.GetTableAlias(_groupCallBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Where(p => p.Visiable).ToList();
            paramList.ForEach(p => groupCallTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            Data.BusinessData.ParamBase _groupCallIdParam = param.DataTemplate.GetParamByParamId(_groupCallIdParamId);
            List<Department> departmentList = department.GetAllDepartments();
            // IDs are generated up front, one per department, with an empty set of values to
            // avoid; row i takes value i.
            List<string> groupCallIdUnrepeatValueList = ParamValueHandleServer.Instance.GetNoRepeatParamValues(template, _groupCallIdParam, new SortedSet<string>(), departmentList.Count);

            Dictionary<string, string> groupNameIdDicionary = new Dictionary<string, string>();
            for (int i = 0; i < departmentList.Count; i++)
            {
                List<ParamData> rowUi = new List<ParamData>();
                foreach (var p in paramList)
                {
                    // A null department or name adds no cells, but the empty row is still added
                    // below, so row positions stay aligned with departmentList.
                    if (departmentList[i] == null || departmentList[i].DepartmentName == null)
                    {
                        continue;
                    }
                    var cell = new ParamData();
                    rowUi.Add(cell);
                    cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                    // The alias column is the only visible cell and shows the department name;
                    // every other cell is hidden.
                    if (p.Id == _groupCgalsaRexsParamId)
                    {
                        cell.DisplayValue = departmentList[i].DepartmentName;
                    }
                    else
                    {
                        cell.Display = false;
                        if (p.Id == _groupCallIdParamId)
                        {
                            // The ID passes through GetUIValue, and that display form is what the
                            // map stores and what member and scan rows receive. Add throws on a
                            // name that is already in the map.
                            cell.DisplayValue = p.GetUIValue(groupCallIdUnrepeatValueList[i]);
                            groupNameIdDicionary.Add(departmentList[i].DepartmentName, cell.DisplayValue);
                        }
                        else
                        {
                            // Any other parameter takes its template default.
                            cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                        }
                    }
                }
                groupCallTable.Rows.Add(rowUi);
            }
            fileData.Tables.Add(groupCallTable);
            return groupNameIdDicionary;
        }

        /// <summary>
        /// IXSANIX 创建组成员呼叫表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        /// <param name="itemGroups"></param>
        /// <param name="groupCgalsaRexsIdMap"></param>
        private void IxsanixCreatSubgroupTable2D(FileData fileData, TemplateBase template, List<ItemGroup> itemGroups, Dictionary<string, string> groupCgalsaRexsIdMap)
        {
            // Makes one inner table per item group, in list order; visible real and virtual
            // parameters together form the columns.
            Table2dParam param = GetTable2d(template, _subgroupBlockId);
            TableData2D table2D = new TableData2D();
            table2D.Alias = AliasMapHelper.Instance.GetTableAlias(_subgroupBlockId);

            // Virtual parameters are appended after the real ones, so the dial alias column, which
            // has a negative ID, is included.
            List<Data.BusinessData.ParamBase> rowTemplateParams = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();

            foreach (ItemGroup itemGroup in itemGroups)
            {
                TableData subgroupTable = this.IxsanixCreatSubgroupTable(itemGroup, rowTemplateParams, groupCgalsaRexsIdMap);
                table2D.Tables.Add(subgroupTable);
            }

            fileData.Table2Ds.Add(table2D);
        }

        /// <summary>
        /// IXSANIX 按组别创建组成员呼叫列表
        /// </summary>
        /// <param name="itemGroup"></param>
        /// <param name="rowTemplateParams"></param>
        /// <param name="groupCgalsaRexsIdMap"></param>
        /// <returns></returns>
        private TableData IxsanixCreatSubgroupTable(ItemGroup itemGroup, List<Data.BusinessData.ParamBase> rowTemplateParams, Dictionary<string, string> groupCgalsaRexsIdMap)
        {
            TableData subgroupTable = new TableData();
            // Each sub-group table is named after its group. IxsanixCreatSubgroupList relies on the
            // first table's alias.
            subgroupTable.Alias = itemGroup.GroupName;
            // Every sub-group table gets the same columns, because all use the same parameter
            // list.
            rowTemplateParams.ForEach(p => subgroupTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            // One row per member; an empty group yields a table with columns and no rows.
            for (int i = 0; i < itemGroup.Items.Count; i++)
            {
                List<ParamData> rowUi = new List<ParamData>();
                foreach (var p in rowTemplateParams)
                {
                    var cell = new ParamData();
                    rowUi.Add(cell);
                    cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                    if (p.Id == _subgroupCgalsaRexsParamId)
                    {
                        // Shows the member's department name; this is the only visible cell in the
                        // row.
                        cell.DisplayValue = itemGroup.Items[i].Department.DepartmentName;
                    }
                    else
                    {
                        cell.Display = false;
                        if (p.Id == _subgroupContactIdParamId)
                        {
                            // Looks up the group call ID by department name; a name absent from
                            // the map makes the indexer throw KeyNotFoundException.
                            cell.DisplayValue = groupCgalsaRexsIdMap[itemGroup.Items[i].Department.DepartmentName];
                        }
                        else if (p.Id == _subgroupPhoneNumberParamId)
                        {
                            // The phone number takes the template's current UI value rather than
                            // its default, so every row gets the same number.
                            cell.DisplayValue = p.UiValue;
                        }
                        else
                        {
                            cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                        }
                    }
                }
                subgroupTable.Rows.Add(rowUi);
            }

            return subgroupTable;
        }

        /// <summary>
        /// IXSANIX 创建组成员列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void IxsanixCreatSubgroupList(FileData fileData, TemplateBase template)
        {
            // Builds a hidden one-row table that refers to the first sub-group table by its alias.
            TableParam param = GetTable(template, _subgroupListBlockId);
            TableData subgroupListTable = new TableData();
            subgroupListTable.Display = false;
            subgroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_subgroupListBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            paramList.ForEach(p => subgroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));
            // Finds the member 2D table by the block alias that IxsanixCreatSubgroupTable2D gave
            // it.
            string subgroupAlias = AliasMapHelper.Instance.GetTableAlias(_subgroupBlockId);
            string tableName = fileData.Table2Ds.FirstOrDefault(p => p.Alias == subgroupAlias).Tables.FirstOrDefault().Alias;
            List<ParamData> rowUi = new List<ParamData>();
            foreach (var p in paramList)
            {
                var cell = new ParamData();
                rowUi.Add(cell);
                cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                if (p.Id == _subgroupListGroupAliasParamId)//组别名
                {
                    // Example: sub-groups Sales and East, in that order, put "Sales" here.
                    cell.DisplayValue = tableName;
                }
                else
                {
                    // Any other column takes its template default.
                    cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                }
            }
            subgroupListTable.Rows.Add(rowUi);
            fileData.Tables.Add(subgroupListTable);
        }

        /// <summary>
        /// IXSANIX 创建确认组和取消确认组列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void IxsanixCreatAckGroupAndBackGroupList(FileData fileData, TemplateBase template)
        {
            // Builds two hidden, header-only tables the same way, one per block; neither gets
            // rows.
            TableParam param = GetTable(template, _ackGroupBlockId);
            TableData ackGroupListTable = new TableData();
            ackGroupListTable.Display = false;
            ackGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_ackGroupBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            paramList.ForEach(p => ackGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            fileData.Tables.Add(ackGroupListTable);

            // param is reused for the back group block.
            param = GetTable(template, _backGroupBlockId);
            TableData backGroupListTable = new TableData();
            backGroupListTable.Display = false;
            backGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_backGroupBlockId);

            paramList = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            paramList.ForEach(p => backGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            fileData.Tables.Add(backGroupListTable);
        }

        /// <summary>
        /// IXSANIX 创建扫描组列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        /// <param name="groupCgalsaRexsIdMap"></param>
        private void IxsanixCreatScanGroupList(FileData fileData, TemplateBase template, Dictionary<string, string> groupCgalsaRexsIdMap)
        {
            // Builds a hidden 2D table with one inner table and a single row.
            Table2dParam param = GetTable2d(template, _scanGroupListBlockId);
            TableData2D table2D = new TableData2D();
            table2D.Display = false;
            table2D.Alias = AliasMapHelper.Instance.GetTableAlias(_scanGroupListBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            TableData scanGroupTable = new TableData();
            // The inner table is named after the first entry in the 2D parameter's TableParams.
            scanGroupTable.Alias = param.TableParams.FirstOrDefault().Name;

            paramList.ForEach(p => scanGroupTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));
            List<ParamData> rowUi = new List<ParamData>();
            foreach (var p in paramList)
            {
                var cell = new ParamData();
                rowUi.Add(cell);
                cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                if (p.Id == _scanGroupListGroupIdParamId)//群组ID
                {
                    // Uses the first pair the map enumerates; an empty map gives a default pair
                    // whose key and value are both null.
                    cell.DisplayValue = groupCgalsaRexsIdMap.FirstOrDefault().Value;
                }
                else if (p.Id == _scanGroupListGroupAliasParamId)//群组名
                {
                    // Key and value come from the same pair, so the name and the ID match.
                    cell.DisplayValue = groupCgalsaRexsIdMap.FirstOrDefault().Key;
                }
                else
                {
                    // Any other column takes its template default.
                    cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                }
            }
            scanGroupTable.Rows.Add(rowUi);
            table2D.Tables.Add(scanGroupTable);
            fileData.Table2Ds.Add(table2D);
        }

        /// <summary>
        /// IXSANIX 创建参数
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void IxsanixCreatParams(FileData fileData, TemplateBase template)
        {
            // Adds two hidden groups: dial information with three parameters, then all-call
            // information with four.
            GroupData groupData = new GroupData();
            groupData.Display = false;
            // An exact comparison with "zh-CN"; any other language type gets the English alias.
            groupData.Alias = "zh-CN" == LanguagePackage.CurrentLanguageType ? _dialInformationCn : _dialInformationEn;
            fileData.Groups.Add(groupData);

            ParamData param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_dialRulesParamId);
            // Each value copies the template parameter's current UiValue rather than its default.
            param.DisplayValue = template.GetParamBase(_dialRulesParamId, false).UiValue;
            groupData.Params.Add(param);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_provinceNPParamId);
            param.DisplayValue = template.GetParamBase(_provinceNPParamId, false).UiValue;
            groupData.Params.Add(param);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_policeNPParamId);
            param.DisplayValue = template.GetParamBase(_policeNPParamId, false).UiValue;
            groupData.Params.Add(param);

            groupData = new GroupData();
            groupData.Display = false;
            // The all-call group's alias follows the same language test as the dial group's.
            groupData.Alias = "zh-CN" == LanguagePackage.CurrentLanguageType ? _allCallInformationCn : _allCallInformationEn;
            fileData.Groups.Add(groupData);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallTxAdmitParamId);
            param.DisplayValue = template.GetParamBase(_allCallTxAdmitParamId, false).UiValue;
            groupData.Params.Add(param);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInStationParamId);
            param.DisplayValue = template.GetParamBase(_allCallInStationParamId, false).UiValue;
            groupData.Params.Add(param);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInAreaParamId);
            param.DisplayValue = template.GetParamBase(_allCallInAreaParamId, false).UiValue;
            groupData.Params.Add(param);

            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_allCallInSystemParamId);
            param.DisplayValue = template.GetParamBase(_allCallInSystemParamId, false).UiValue;
            groupData.Params.Add(param);
        }

        #endregion

        #region TFTSB数据处理

        /// <summary>
        /// TFTSB预处理
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void LorbenoPretreatment(FileData fileData, TemplateBase template)
        {
            // Reads the department tree from the file's first table before that table is cleared
            // below.
            Department department = this.GetDepartmentDate(fileData);
            if (department == null)
            {
                throw new ErrorCodeException(FileDataErrorCode.ADDataInvalid);//数据无效
            }

            // The steps follow the same order as the IXSANIX path: check totals, take groups, check
            // per-folder limits, rename duplicates, then build.
            this.LorbenoCheckDepartmentCount(department);

            List<ItemGroup> subGroups = this.GetItemGroupDate(department);

            // This may shrink subGroups in place through the reselect dialog.
            this.LorbenoCheckFolderCount(subGroups);

            this.HandleRepeatDepartmentName(department);

            fileData.Groups.Clear();
            fileData.Tables.Clear();
            fileData.Table2Ds.Clear();
            AliasMapHelper.Instance.LoadTemplateAliasData(template);

            // The group list is built first, because the folder tables need its name-to-GSSI map.
            Dictionary<string, string> dicGroupNameGssi = this.LorbenoCreateGroupList(fileData, template, department);
            this.LorbenoCreatFolderTable2D(fileData, template, subGroups, dicGroupNameGssi);

            // Adds one hidden header-only table and two empty hidden 2D tables.
            this.LorbenoCreatBackGroupAndScanListAndNtgList(fileData, template);

            this.LorbenoCreatParams(fileData, template);
        }

        /// <summary>
        /// 检查部门个数，超出规定个数需用户重新选择
        /// </summary>
        /// <param name="department"></param>
        private void LorbenoCheckDepartmentCount(Department department)
        {
            // The limit is the group list block's XLength, with one row per department.
            DBBlock groupListBlock = DataBaseAdapter.Instance.FindBlock(_groupListBlockId);

            // The limit is the row capacity of the group-list block. Unlike the IXSANIX check, a null
            // department throws here, although the caller has already checked for null.
            if (department.GetAllDepartmentCount(false) <= groupListBlock.XLength)
            {
                return;
            }

            AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("TotalDepOverMax"), groupListBlock.XLength), 100, 300);

            bool ret = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ADPretreatTotalCntIsOverView msgview = new ADPretreatTotalCntIsOverView();
                msgview.TitleName = LanguagePackage.FindKey("ReSelect");
                // As in the IXSANIX check, only the top-level children are offered and filtered.
                Messenger.Default.Send<TotalCntIsOverMessageInfo>(new TotalCntIsOverMessageInfo()
                {
                    DepartmentList = department.Children,
                    TotalCnt = groupListBlock.XLength,
                }, PretreatmenterViewModel.MessageInfo.TotalCntIsOver);

                if (msgview.ShowDialog().Value)
                {
                    FilterDepartment(department.Children);
                }
                else
                {
                    ret = false;
                    return;
                }
            }));
            // A cancelled dialog stops the pretreatment here.
            if (!ret)
            {
                throw new ErrorCodeException(CommonErrorCode.TemplateGenerateCancelAction);
            }
        }

        /// <summary>
        /// 检查文件夹个数
        /// </summary>
        /// <param name="subGroups"></param>
        private void LorbenoCheckFolderCount(List<ItemGroup> subGroups)
        {
            // The folder member block length caps the number of folders, and the folder list block
            // length caps the members in each folder. The dialog receives them as the top and item
            // limits.
            DBBlock folderMemberBlock = DataBaseAdapter.Instance.FindBlock(_folderMemberBlockId);
            DBBlock folderListBlock = DataBaseAdapter.Instance.FindBlock(_folderListBlockId);

            // 最里面部门列表块的个数大于组成员的个数，弹出重新选择界面
            if (subGroups.Count > folderMemberBlock.XLength)
            {
                // Too many folders: the dialog opens, and the method returns without checking
                // member counts.
                ChooseAndFilterItemGroup(subGroups, folderMemberBlock.XLength, folderListBlock.XLength,
                    string.Format(LanguagePackage.FindKey("ChooseToGenFolders"), folderMemberBlock.XLength));
                return;
            }

            // 检查最里面部门列表下的人员是否超出了表格个数
            foreach (ItemGroup group in subGroups)
            {
                // Flags are only set to true here and stay set on the groups.
                if (group.Items.Count > folderListBlock.XLength)
                {
                    group.IsOverCount = true;
                }
            }

            if (!subGroups.Any(p => p.IsOverCount))
            {
                return;
            }

            // Names of the flagged folders are joined with ';' for the message.
            string msg = string.Empty;
            subGroups.Where(p => p.IsOverCount)
                        .ToList()
                        .ForEach(group => msg += group.Department.DepartmentName + ";");

            ChooseAndFilterItemGroup(subGroups, folderMemberBlock.XLength, folderListBlock.XLength,
                string.Format(LanguagePackage.FindKey("TotalSubordinateDepOverMax"), msg, folderListBlock.XLength));
        }

        /// <summary>
        /// TFTSB创建群组表，并返回群组名称和GSSI的映射字典
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        /// <param name="department"></param>
        private Dictionary<string, string> LorbenoCreateGroupList(FileData fileData, TemplateBase template, Department department)
        {
            // Builds the same shape as the IXSANIX group call table: the name is visible, while
            // the GSSI and the other columns are hidden.
            TableParam param = GetTable(template, _groupListBlockId);
            TableData groupListTable = new TableData();
            groupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_groupListBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Where(p => p.Visiable).ToList();
            paramList.ForEach(p => groupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            Data.BusinessData.ParamBase _groupListGssiParam = param.DataTemplate.GetParamByParamId(_groupListGssiParamId);
            List<Department> departmentList = department.GetAllDepartments();
            // GSSI values are generated, one per department, with nothing excluded; row i takes
            // value i.
            List<string> groupListGssiUnrepeatValueList = ParamValueHandleServer.Instance.GetNoRepeatParamValues(template, _groupListGssiParam, new SortedSet<string>(), departmentList.Count);

            Dictionary<string, string> groupNameGssiDicionary = new Dictionary<string, string>();
            for (int i = 0; i < departmentList.Count; i++)
            {
                List<ParamData> rowUi = new List<ParamData>();
                foreach (var p in paramList)
                {
                    // A null department or name adds no cells, but the empty row is still added,
                    // keeping rows aligned with departmentList.
                    if (departmentList[i] == null || departmentList[i].DepartmentName == null)
                    {
                        continue;
                    }
                    var cell = new ParamData();
                    rowUi.Add(cell);
                    cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                    if (p.Id == _groupListNameParamId)
                    {
                        // Shows the department name; this is the only visible cell.
                        cell.DisplayValue = departmentList[i].DepartmentName;
                    }
                    else
                    {
                        cell.Display = false;
                        if (p.Id == _groupListGssiParamId)
                        {
                            cell.DisplayValue = p.GetUIValue(groupListGssiUnrepeatValueList[i]);
                            // As in the IXSANIX path, null department names are skipped above. A
                            // duplicate key makes Add throw.
                            groupNameGssiDicionary.Add(departmentList[i].DepartmentName, cell.DisplayValue);
                        }
                        else
                        {
                            // Any other column takes its template default.
                            cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                        }
                    }
                }
                groupListTable.Rows.Add(rowUi);
            }
            fileData.Tables.Add(groupListTable);
            return groupNameGssiDicionary;
        }

        /// <summary>
        /// TFTSB创建文件夹表2D，包含文件夹成员列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        /// <param name="itemGroups"></param>
        /// <param name="groupNameGssiMap"></param>
        private void LorbenoCreatFolderTable2D(FileData fileData, TemplateBase template, List<ItemGroup> itemGroups, Dictionary<string, string> groupNameGssiMap)
        {
            // Makes one inner table per folder. Rows use the visible real and virtual parameters,
            // and the attach parameters become header values for each folder.
            Table2dParam param = GetTable2d(template, _folderMemberBlockId);
            TableData2D table2D = new TableData2D();
            table2D.Alias = AliasMapHelper.Instance.GetTableAlias(_folderMemberBlockId);

            List<Data.BusinessData.ParamBase> rowTemplateParams = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            // AttachDataTemplate is filtered directly, without GetParamList.
            List<Data.BusinessData.ParamBase> attachTemplateParams = param.AttachDataTemplate.Where(p => p.Visiable).ToList();

            foreach (ItemGroup itemGroup in itemGroups)
            {
                TableData folderTable = this.LorbenoCreatFolderTable(itemGroup, attachTemplateParams, rowTemplateParams, groupNameGssiMap);
                table2D.Tables.Add(folderTable);
            }

            fileData.Table2Ds.Add(table2D);
        }

        /// <summary>
        /// LORBENO 创建文件夹列表
        /// </summary>
        /// <param name="itemGroup"></param>
        /// <param name="attachTemplateParams"></param>
        /// <param name="rowTemplateParams"></param>
        /// <param name="groupNameGssiMap"></param>
        /// <returns></returns>
        private TableData LorbenoCreatFolderTable(ItemGroup itemGroup, List<Data.BusinessData.ParamBase> attachTemplateParams, List<Data.BusinessData.ParamBase> rowTemplateParams, Dictionary<string, string> groupNameGssiMap)
        {
            TableData folderTable = new TableData();
            // Each folder table is named after its group, like the IXSANIX member tables.
            folderTable.Alias = itemGroup.GroupName;

            rowTemplateParams.ForEach(p => folderTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));
            // Each attach parameter becomes one header value in folderTable.Params at its default,
            // the same in every folder.
            attachTemplateParams.ForEach(p =>
            {
                ParamData headerData = new ParamData();
                folderTable.Params.Add(headerData);
                headerData.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                headerData.DisplayValue = p.GetUIValue(p.DefaultValue);
            });

            // One row per member; an empty group gives a folder table with headers and no rows.
            for (int i = 0; i < itemGroup.Items.Count; i++)
            {
                List<ParamData> rowUi = new List<ParamData>();
                foreach (var p in rowTemplateParams)
                {
                    var cell = new ParamData();
                    rowUi.Add(cell);
                    cell.Alias = AliasMapHelper.Instance.GetParamAlias(p.Id);
                    if (p.Id == _folderListGrpAliasParamId)//部门名，不写入文件
                    {
                        cell.DisplayValue = itemGroup.Items[i].Department.DepartmentName;
                    }
                    else
                    {
                        cell.Display = false;
                        if (p.Id == _folderListGrpIdParamId)//GSSI
                        {
                            // The GSSI is looked up by department name; a name missing from the
                            // map throws KeyNotFoundException.
                            cell.DisplayValue = groupNameGssiMap[itemGroup.Items[i].Department.DepartmentName];
                        }
                        else
                        {
                            // Any other column takes its template default.
                            cell.DisplayValue = p.GetUIValue(p.DefaultValue);
                        }
                    }
                }
                folderTable.Rows.Add(rowUi);
            }

            return folderTable;
        }

        /// <summary>
        /// TFTSB创建回组列表，扫描组列表，公告组列表
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void LorbenoCreatBackGroupAndScanListAndNtgList(FileData fileData, TemplateBase template)
        {
            // The back group table is hidden and header-only, with no rows.
            TableParam param = GetTable(template, _dranonoBackGroupBlockId);
            TableData backGroupListTable = new TableData();
            backGroupListTable.Display = false;
            backGroupListTable.Alias = AliasMapHelper.Instance.GetTableAlias(_dranonoBackGroupBlockId);

            List<Data.BusinessData.ParamBase> paramList = param.DataTemplate.GetParamList().Concat(param.DataTemplate.GetVirtualParamList()).Where(p => p.Visiable).ToList();
            paramList.ForEach(p => backGroupListTable.ColumnNames.Add(AliasMapHelper.Instance.GetParamAlias(p.Id)));

            fileData.Tables.Add(backGroupListTable);

            // The scan and NTG lists are empty 2D tables that carry only an alias and no inner
            // tables.
            TableData2D scanList = new TableData2D();
            scanList.Display = false;
            scanList.Alias = AliasMapHelper.Instance.GetTableAlias(_scanListBlockId);
            fileData.Table2Ds.Add(scanList);

            TableData2D ntgList = new TableData2D();
            ntgList.Display = false;
            ntgList.Alias = AliasMapHelper.Instance.GetTableAlias(_ntgListBlockId);
            fileData.Table2Ds.Add(ntgList);
        }

        /// <summary>
        /// TFTSB创建参数
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void LorbenoCreatParams(FileData fileData, TemplateBase template)
        {
            // Adds one hidden group whose alias comes from the language package and that holds
            // five parameters.
            GroupData groupData = new GroupData();
            groupData.Display = false;
            groupData.Alias = LanguagePackage.FindKey("DRANONOGroupSetting");
            fileData.Groups.Add(groupData);

            // The selected folder and default group values are formatted from "-1" through
            // GetUIValue, not from the template default.
            Data.BusinessData.ParamBase baseParam = template.GetParamBase(_selectedFolderParamId, false);
            ParamData param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_selectedFolderParamId);
            param.DisplayValue = baseParam.GetUIValue("-1");//默认为-1
            groupData.Params.Add(param);

            baseParam = template.GetParamBase(_defaultGroupParamId, false);
            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_defaultGroupParamId);
            param.DisplayValue = baseParam.GetUIValue("-1");//默认为-1
            groupData.Params.Add(param);

            // The remaining three parameters take their template defaults.
            baseParam = template.GetParamBase(_selectedScanListParamId, false);
            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_selectedScanListParamId);
            param.DisplayValue = baseParam.GetUIValue(baseParam.DefaultValue);
            groupData.Params.Add(param);

            baseParam = template.GetParamBase(_homeFolderParamId, false);
            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_homeFolderParamId);
            param.DisplayValue = baseParam.GetUIValue(baseParam.DefaultValue);
            groupData.Params.Add(param);

            baseParam = template.GetParamBase(_homeGroupParamId, false);
            param = new ParamData();
            param.Alias = AliasMapHelper.Instance.GetParamAlias(_homeGroupParamId);
            param.DisplayValue = baseParam.GetUIValue(baseParam.DefaultValue);
            groupData.Params.Add(param);
        }

        #endregion

        #region 公用数据处理方法

        /// <summary>
        /// 获取部门树数据
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        private Department GetDepartmentDate(FileData fileData)
        {
            // Only the first table, and only the first cell of each row, are read. A null or empty
            // table list, or a first table without rows, gives null.
            if (fileData.Tables == null || !fileData.Tables.Any())
            {
                return null;
            }

            var root = fileData.Tables.FirstOrDefault();
            if (root.Rows == null || !root.Rows.Any())
            {
                return null;
            }

            Department department = null;
            List<Department> departmentList = new List<Department>();
            List<string> deptNameList = new List<string>();
            foreach (var row in root.Rows)
            {
                //群组OU格式数据
                string departmentAD = row[0].DisplayValue;

                // Example: "OU=Sales,OU=East,DC=corp,DC=com" splits into four parts, is reversed
                // to run from the root down, and loses the DC= parts, leaving "OU=East" and
                // "OU=Sales".
                List<string> sAry = departmentAD.Split(',').ToList();
                sAry.Reverse();
                sAry.RemoveAll(p => p.StartsWith("DC="));
                int i = 0;
                // Each segment loses its OU= prefix, is trimmed, and is cut to 16 characters; the
                // example becomes East and Sales.
                while (i < sAry.Count)
                {
                    string value = sAry[i];
                    //LDAP协议的OU格式数据
                    if (value.StartsWith("OU="))
                    {
                        //去掉"OU="进行处理
                        sAry[i] = value.Substring(3);
                    }
                    sAry[i] = sAry[i].Trim();
                    // Example: "ResearchAndDevelopment" becomes "ResearchAndDevel".
                    // HandleRepeatDepartmentName keeps the same 16-character limit when it adds
                    // number suffixes.
                    if (sAry[i].Length > 16)
                    {
                        sAry[i] = sAry[i].Substring(0, 16);
                    }
                    i++;
                }

                // Empty segments are removed so that the join below never makes doubled "-"
                // separators. A row with no segment left is skipped.
                sAry.RemoveAll(p => string.IsNullOrEmpty(p));
                if (!sAry.Any())
                {
                    continue;
                }

                string wholeDeptName = sAry.Aggregate((m, n) => m.ToString() + "-" + n.ToString());
                // The whole path joined with '-' (for example "East-Sales") is checked here; a
                // path seen before is skipped, so duplicate rows add nothing.
                if (!deptNameList.Contains(wholeDeptName))
                {
                    deptNameList.Add(wholeDeptName);
                    string deptName = sAry.FirstOrDefault();

                    // Top-level departments are shared by their first segment, matched against
                    // DepartmentName as it stands after earlier rows were processed.
                    department = departmentList.FirstOrDefault(p => p.DepartmentName == deptName);
                    if (department == null)
                    {
                        department = new Department();
                        departmentList.Add(department);
                    }

                    // The full segment list, root first, goes to GetOrCreatDepartment on the
                    // chosen top-level department.
                    department.GetOrCreatDepartment(sAry);
                }
            }

            // No usable row gives null, which the callers turn into ADDataInvalid.
            if (!departmentList.Any())
            {
                return null;//数据无效
            }

            // A single top-level department is returned as the root itself.
            if (departmentList.Count == 1)
            {
                return departmentList.FirstOrDefault();
            }

            // Several top-level departments get a new root created here without a name being set,
            // and each child's back-link is pointed to it.
            department = new Department();
            department.Children = departmentList;
            department.Children.ForEach(p => p.FatherDepartment = department);
            return department;
        }

        /// <summary>
        /// 获取子组数据
        /// </summary>
        /// <param name="department"></param>
        /// <returns></returns>
        private List<ItemGroup> GetItemGroupDate(Department department)
        {
            // Null gives null; the callers never pass null, because they throw first.
            if (department == null)
            {
                return null;
            }

            List<ItemGroup> itemGroups = new List<ItemGroup>();
            // The root's children become the groups. Example: a root with children East and West
            // gives two groups; one child East gives one group for East; no children gives one
            // group for the root itself.
            if (department.Children != null && department.Children.Count > 1)
            {
                department.Children.ForEach(p => itemGroups.Add(new ItemGroup(p)));
            }
            else if (department.Children != null && department.Children.Count == 1)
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
        /// 处理重复部门名
        /// </summary>
        /// <param name="department"></param>
        private void HandleRepeatDepartmentName(Department department)
        {
            // Groups departments by exact name, in GetAllDepartments order; null names are
            // skipped.
            List<Department> departmentList = department.GetAllDepartments();

            Dictionary<string, List<Department>> dictionary = new Dictionary<string, List<Department>>();
            foreach (var p in departmentList)
            {
                if (p.DepartmentName != null)
                {
                    if (dictionary.ContainsKey(p.DepartmentName))
                    {
                        dictionary[p.DepartmentName].Add(p);
                    }
                    else
                    {
                        dictionary.Add(p.DepartmentName, new List<Department>() { p });
                    }
                }
            }

            foreach (var p in dictionary)
            {
                if (p.Value.Count > 1)
                {
                    string name = p.Key;
                    // length is the number of digits in the duplicate count. Example: 3
                    // departments named Sales give length 1 and the names Sales1, Sales2 and
                    // Sales3; 12 give length 2 and Sales01 to Sales12.
                    int length = p.Value.Count.ToString().Length;
                    // The name is cut so that name plus suffix stays within 16 characters.
                    // Example: a 16-character name shared by 2 departments is cut to 15 characters
                    // and gets 1 or 2.
                    if ((name.Length + length) > 16)
                    {
                        name = name.Substring(0, 16 - length);
                    }

                    // Numbers start at 1 and are zero-padded to length; every department in the
                    // set is renamed, including the first.
                    for (int i = 1; i <= p.Value.Count; i++)
                    {
                        p.Value[i-1].DepartmentName = name + i.ToString().PadLeft(length,'0');
                    }
                }
            }
        }

        /// <summary>
        /// 获取模板指定表块数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <returns></returns>
        private TableParam GetTable(TemplateBase template, int blockId)
        {
            // Searches every product file with tables in every parameter store and returns the
            // first table whose BlockID matches, or null when none does.
            IEnumerable<ProductFile> productFiles = template.ParamStores.SelectMany(p => p.ProductFiles).Where(p => p.Tables != null && p.Tables.Any());
            if (productFiles == null || !productFiles.Any())
            {
                return null;
            }
            TableParam param = productFiles.SelectMany(p => p.Tables).FirstOrDefault(p => p.BlockID == blockId);
            return param;
        }

        /// <summary>
        /// 获取模板指定二维表块数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <returns></returns>
        private Table2dParam GetTable2d(TemplateBase template, int blockId)
        {
            // Each product file has at most one Table2D. The first file whose Table2D carries the
            // block ID supplies it; otherwise the result is null.
            ProductFile productFile = template.ParamStores.SelectMany(p => p.ProductFiles).FirstOrDefault(p => p.Table2D != null && p.Table2D.BlockID == blockId);
            if (productFile == null)
            {
                return null;
            }
            return productFile.Table2D;
        }

        #endregion

    }
}
