/*
 * Copies imported source data into the client template's block data for several blocks: the
 * roam-list pages, each digital channel's choice of scan list or roam list, the DMO selected
 * folder and default group, and the group-list frequencies. Each class's constructor registers the
 * param ids, block id and dependency blocks it handles. ImportConvert then checks the type of the
 * source object, finds the destination blocks through BlockDataFactory.Instance and writes values
 * or option ranges. Lists are matched by display text: a source alias or name is looked up among
 * the names in the template and replaced by the key of that entry. When no match exists, a none or
 * current-channel entry is used instead. DigitalChannelScanRoamListImport refers to the roam-list
 * pages written by RoamListImport and to the scan-list pages by their 1-based position, and it
 * throws when either list is not flagged as imported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataIntegrityService;
using WELRITO.DataManager;
using WELRITO.ErrorService;

namespace WELRITO.DataConvertService
{
    //data convert  handle
    //调研单选项,数字信道:漫游列表
    internal class RoamListImport:ImportConvertBase
    {
        // 数字信道:漫游列表
        //   ID:-6        Channel Alias
        //   ID:823       Parameter Index (LIST_INDEX)
        private readonly int _digitalChannelBlockId = 1;
        private readonly int _digitalChannelAliasParamId = 1;
        //调研单 数字信道.别名:通道别名
        private readonly int _scanAliasParamId = -6;
        //调研单 数字信道.漫游列表:参数索引
        private readonly int _channelIndexParamId = 823;

        /// <summary>
        /// Index written into rows that stand for the current channel rather than for a listed
        /// digital channel. It is used both for a source row whose alias is the current-channel
        /// text and for the filler row of an otherwise empty page.
        /// </summary>
        private readonly int _currentChanelIndex = 65535;


        /// <summary>
        /// Registers the alias and list-index param ids and targets block 575, the same roam-list
        /// block id that DigitalChannelScanRoamListImport reads page names from.
        /// </summary>
        public RoamListImport()
        {
            ParamIds.Add(_scanAliasParamId);
            ParamIds.Add(_channelIndexParamId);
            this.BlockId = 575;
            this.DependencyItems.Add(new DependencyItem(_digitalChannelBlockId,_digitalChannelAliasParamId));
        }


      /// <summary>
      /// Expects a Table2DInformation with one TableInformation per roam page; page i of the source
      /// is written into page i of the template's roam-list Table2D.
      /// </summary>
      public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
      {
            // 把文件数据写入客户端

            // 遍历每个漫游表
                // 漫游表名就是本地TableParam的Name
                // 遍历每个行
                    // 取该行的通道别名, 在本地的数字通道下查找该别名,找到后, 在当前表插入一个对应关系
                    // 没有找到且别名为“当前通道”时: 写入一个当前通道
            // 将每个无对应关系的漫游表,写入一个当前通道

            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            // Any other source type is ignored without an error.
            if (!(sourceData is Table2DInformation))
            {
                return;
            }


            Table2DInformation sourceTable = sourceData as Table2DInformation;

            TableInformation sourceDigitalChannelTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);
            // The business data must hold the digital channel table, or an ErrorCodeException is
            // thrown. The table is only checked for presence; the aliases come from the template
            // block below.
            if (sourceDigitalChannelTable == null)
            {
                throw new ErrorCodeException(1245187, "");
            }

            BlockData digitalChannelBlockData = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template, false);
            //通道别名String, 通道索引int
            if (digitalChannelBlockData == null || digitalChannelBlockData.Table == null)
            {
                return;
            }

            // The map runs from the 1-based channel position to the alias shown in the UI. Because
            // it is built from the template and not from the source file, a source alias only
            // matches a channel already present in the client.
            Dictionary<int, string> digitalChannelIndexAliasDictionary = GetAliases(digitalChannelBlockData.Table, _digitalChannelAliasParamId, 1);

            BlockData roamListBlockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            Table2dParam table2D = roamListBlockData.Table2D;

            // This one text both recognises current-channel rows in the source and is written as
            // their alias. The literal key is used when the language package returns nothing.
            string currentChanalKey = LanguagePackage.FindKey("CurrentChanel");
            if (string.IsNullOrEmpty(currentChanalKey))
            {
                currentChanalKey = "CurrentChanel";
            }

            for (int i = 0; i < sourceTable.TablesData.Count; i++)
            {
                TableInformation sourceSignleTable = sourceTable.TablesData[i];

                #region 第一步.将第i个漫游表写入到数字信道的漫游列表中。Table2dParam与TableInformation一一对应，直接按序写入

                TableParam table = null;
                // Pages are paired with source tables by position: an existing page is reused and
                // emptied, otherwise a new page is appended. Template pages past the source count
                // are not touched by this loop.
                if (i < table2D.TableParams.Count)//如果第i个表存在，就取出来，否则先add一个进去
                {
                    table = table2D.TableParams[i];
                    table.RowParams.Clear();//每次写之前，先清空一次
                }
                else
                {
                    table = table2D.AddPage(true);
                }

                // The page name becomes the source table's name; DigitalChannelScanRoamListImport
                // later matches each channel's roam-list choice against these names.
                table.Name = sourceSignleTable.Name;

                #endregion 将第i个漫游表写入到数字信道的漫游列表中。Table2dParam与TableInformation一一对应，直接按序写入

                #region 第二步.按别名写入漫游项

                foreach (ParamGroupInformation signleRow in sourceSignleTable.TableData)
                {
                    List<ParamInformation> paramsData = signleRow.ParamsData;

                    //具有aliasId的参数项，获取对应的index
                    ParamInformation aliasParam = paramsData.FirstOrDefault(p => p.Id == _scanAliasParamId);
                    // Rows without the alias param, or with an empty alias, add no entry to the
                    // page.
                    if (aliasParam == null || string.IsNullOrEmpty(aliasParam.Value))
                    {
                        continue;
                    }

                    //根据别名搜索到对应的index
                    var indexAlias = digitalChannelIndexAliasDictionary.FirstOrDefault(p => p.Value == aliasParam.Value);
                    // FirstOrDefault on a dictionary yields a default pair with a null Value when
                    // nothing matches, so this test means "not found". With duplicate aliases, the
                    // first pair enumerated wins. Example: channels "Ch1" and "Ch2" give {1:"Ch1",
                    // 2:"Ch2"}, so a source alias "Ch2" writes a row with index 2.
                    if (!string.IsNullOrEmpty(indexAlias.Value))
                    {
                        RowItemParam row1 = new RowItemParam(table2D.DataTemplate);

                        //设置行值，打开表时才会显示信道别名
                        SetRowValues(row1, indexAlias.Key, aliasParam.Value);
                        table.RowParams.Add(row1);//完成一次写入
                    }
                    else if (aliasParam.Value.Equals(currentChanalKey))
                    {
                        //如果调研单有“当前通道”，写入客户端的“当前通道”
                        RowItemParam row = new RowItemParam(table2D.DataTemplate);

                        // This branch is reached only when no channel has the alias, so a channel
                        // that carries the current-channel text as its alias takes precedence. An
                        // alias that is neither a channel nor the current-channel text is dropped.
                        SetRowValues(row, _currentChanelIndex, currentChanalKey);
                        table.RowParams.Add(row);//完成一次写入
                    }
                }

                #endregion 按别名写入漫游项

                #region 第三步. 如果没有一行漫游表数据,导入一个带当前通道的漫游项数据

                // The page is empty here when every source row was skipped or the source table had
                // no rows; this filler row means no imported page is left without rows.
                if (!table.RowParams.Any())
                {
                    //如果没有一行漫游表数据,导入一个空的带当前通道的漫游项数据
                    RowItemParam row = new RowItemParam(table2D.DataTemplate);
                    SetRowValues(row, _currentChanelIndex, currentChanalKey);
                    table.RowParams.Add(row);
                }

                #endregion 如果没有一行漫游表数据,导入一个空的带当前通道的漫游项数据


            }//第一步.将第i个漫游表写入到数字通道的漫游列表中。..end for i
        }




        /// <summary>
        /// Writes the channel index into param 823 and the alias into virtual param -6, and links
        /// the alias to the index param through IndexPb. If either param is missing, the row stays
        /// unset, but callers still add it to the page.
        /// </summary>
        private void SetRowValues(RowItemParam row, int index, string alias)
        {
            if (row == null)
            {
                return;
            }

            ParamBase channelIndexParam = row.GetParamByParamId(_channelIndexParamId);
            VirtualParam channelAliasParam = row.GetVirtualParamById(_scanAliasParamId);
            if (channelIndexParam == null || channelAliasParam == null)
            {
                return;
            }

            //关于漫游表项  “参数索引”这个相对特别的地方，暂时先用这种比较不是很规范的赋值方式别名栏的显示才正常
            channelIndexParam.Value = index.ToString();
            channelAliasParam.Value = alias;
            channelAliasParam.IndexPb = channelIndexParam;

            // Imported roam rows are locked against editing.
            row.CanEdit = false;

        }

        /// <summary>
        /// Keys are row position plus startIndex, and values are the alias param's UiValue. Rows
        /// lacking the param are skipped, which leaves gaps: with startIndex 1, if only rows 0 and
        /// 2 carry an alias, the keys are 1 and 3. A null or empty table gives an empty map, so
        /// every source alias then falls through to the current-channel check.
        /// </summary>
        private Dictionary<int, string> GetAliases(TableParam table, int aliasId, int startIndex)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            if (table == null || !table.RowParams.Any())
            {
                return result;
            }

            for (int index = 0; index < table.RowParams.Count; index++)
            {
                ParamBase g2cAlias = table.RowParams[index].GetParamByParamId(aliasId);
                if (g2cAlias != null)
                {
                    result.Add(index + startIndex, g2cAlias.UiValue);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// For each digital channel row (block 1), sets param 29, which selects no list, a scan list or
    /// a roam list, and param 19, which holds the chosen list's 1-based page key.
    /// </summary>
    internal class DigitalChannelScanRoamListImport : ImportConvertBase
    {

        // 数字信道:扫描列表／漫游列表
        //  ID:19            Scan List
        //  ID:29            Roam List

        private readonly int _noneValue;

        /// <summary>
        /// The roam-list and scan-list block ids supply the option names for param 19.
        /// </summary>
        private readonly int _roamListBlockId = 575;
        private readonly int _scanListBlockId = 619;

        // 数字信道中
        private readonly int _scanRoamListParamId = 19;        // Scan List

        private readonly int _useScanRoamListParamId = 29;     // Roam List


        public DigitalChannelScanRoamListImport()
        {
            // Registers the scan/roam list param and targets the digital channel block, with both
            // list blocks as dependencies.
            ParamIds.Add(_scanRoamListParamId);

            this.BlockId = 1;

            this.DependencyItems.Add(new DependencyItem(_roamListBlockId));
            this.DependencyItems.Add(new DependencyItem(_scanListBlockId));
        }


        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            if (!(sourceData is TableInformation))
            {
                return;
            }

            TableInformation sourceTable = sourceData as TableInformation;

            // The source channel table must be flagged as imported, because values are written
            // into the template's existing channel rows by position; otherwise an
            // ErrorCodeException is thrown.
            if (!sourceTable.HadImportToTemplate)
            {
                throw new ErrorCodeException(1245187, "");
            }

            if (!sourceTable.TableData.Any())
            {
                return;
            }


            // 数字信道
            Table2DInformation sourceRoamListTable = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _roamListBlockId);
            Table2DInformation sourceScanListTable = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _scanListBlockId);

            // Both list tables must be present in the business data and flagged as imported, since
            // the option names are read from the template pages rather than from these source
            // tables.
            if (sourceRoamListTable == null || sourceScanListTable == null || !sourceRoamListTable.HadImportToTemplate || !sourceScanListTable.HadImportToTemplate)
            {
                throw new ErrorCodeException(1245187, "");
            }
            string key = LanguagePackage.FindKey("None");
            BlockData roamListBlockData = BlockDataFactory.Instance.FindBlockData(_roamListBlockId, template, false);
            if (roamListBlockData == null || roamListBlockData.Table2D == null)
            {
                return;
            }

            // Roam-list options are keyed "1".."n" by page position. _noneValue is never assigned
            // and so holds 0, and the none entry at "0" cannot collide with these keys.
            Dictionary<string, string> roamListNames = GetTableNames(roamListBlockData.Table2D, 1);
            roamListNames.Add(_noneValue.ToString(), key);

            BlockData scanListBlockData = BlockDataFactory.Instance.FindBlockData(_scanListBlockId, template, false);
            if (scanListBlockData == null || scanListBlockData.Table2D == null)
            {
                return;
            }
            Dictionary<string, string> scanListNames = GetTableNames(scanListBlockData.Table2D, 1);
            scanListNames.Add(_noneValue.ToString(), key);

            BlockData digitalBlockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            TableParam table = digitalBlockData.Table;


            // The template-level param only supplies the option set and proves the param exists;
            // inside the loop, the same variable is reassigned to each row's own param.
            ParamBase useScanRoamListParam = table.DataTemplate.GetParamByParamId(_useScanRoamListParamId);
            if (useScanRoamListParam == null)
            {
                return;
            }

            Dictionary<string, string> psEnumDictory = null;
            if (useScanRoamListParam.CollectionRange == null)
            {
                psEnumDictory = new Dictionary<string, string>();
            }
            else
            {
                // A copy is made so that adding "2" below leaves the template's own range
                // unchanged.
                psEnumDictory = new Dictionary<string, string>(useScanRoamListParam.CollectionRange.Values);
            }
            //没有选项2时，追加RoamList
            if (!psEnumDictory.ContainsKey("2"))
            {
                psEnumDictory.Add("2", LanguagePackage.FindKey("RoamList"));
            }

            // A single-entry range, used for the list param when a channel uses no list.
            Dictionary<string, string> noneValue = new Dictionary<string, string>();
            noneValue.Add(_noneValue.ToString(), key);

            //填写数字信道数据
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                // Template rows past the source row count keep their values, and source rows past
                // the template row count are ignored.
                if (i > sourceTable.TableData.Count - 1)
                {
                    continue;
                }
                ParamInformation useScanRoamListParamImport =
                    sourceTable.TableData[i].ParamsData.FirstOrDefault(p => p.Id == _useScanRoamListParamId);
                if (useScanRoamListParamImport == null)
                {
                    continue;
                }

                RowItemParam rowParam = table.RowParams[i];

                //填写 Use Scan/roam list
                useScanRoamListParam = rowParam.GetParamByParamId(_useScanRoamListParamId);
                if (useScanRoamListParam == null)
                {
                    continue;
                }

                ParamBase scanRoamListParam = rowParam.GetParamByParamId(_scanRoamListParamId);
                if (scanRoamListParam == null)
                {
                    continue;
                }

                // The source stores the display text of the choice, which is mapped back to its
                // key. For example, a value equal to the RoamList text added above gives key "2".
                // Text with no match leaves the row unchanged.
                var usingEnumValue = psEnumDictory.FirstOrDefault(p => p.Value == useScanRoamListParamImport.Value);
                if (usingEnumValue.Value == null)
                {
                    continue;
                }
                //设置use项，由于业务模型没有ps项，需要做兼容
                useScanRoamListParam.SetRange(psEnumDictory, true);
                // Key "0" is the none choice: both params are set to none, and the list param is
                // restricted to the single none option.
                if (_noneValue.ToString() == usingEnumValue.Key)
                {
                    useScanRoamListParam.Value = _noneValue.ToString();
                    scanRoamListParam.SetRange(noneValue, true);
                    {
                        scanRoamListParam.Value = _noneValue.ToString();
                        continue;
                    }
                }
                if ("1" == usingEnumValue.Key)
                {
                    useScanRoamListParam.Value = "1";
                    SetRowValues(scanRoamListParam, scanListNames, sourceTable, i);
                    continue;

                }
                // Key "2" picks from the roam-list pages and key "1" picks from the scan-list
                // pages. Any other key leaves only the new option range applied.
                if ("2" == usingEnumValue.Key)
                {
                    useScanRoamListParam.SetRamValue(usingEnumValue.Key.ToString(), false);
                    SetRowValues(scanRoamListParam, roamListNames, sourceTable, i);
                    continue;

                }
            }
        }

        /// <summary>
        /// Restricts the list param to the given names plus none, then resolves the source row's
        /// param 19 display name to its key. A missing row, a missing param or an unknown name
        /// gives the none key. Example: roam pages "Home" and "Field" give {"1":"Home",
        /// "2":"Field", "0":None}, so a source value "Field" writes "2". Since the none entry is in
        /// listNames, a source value equal to the none text also resolves to it. With duplicate
        /// names, the first pair enumerated wins.
        /// </summary>
        private void SetRowValues(ParamBase scanRoamListParam, Dictionary<string, string> listNames, TableInformation table, int rowIndex)
        {
            if (scanRoamListParam == null || listNames == null || table == null || table.TableData == null)
            {
                return;
            }
            scanRoamListParam.SetRange(listNames, true);

            //源表中没有这一行，则 none
            if (rowIndex < 0 || rowIndex > (table.TableData.Count - 1))
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }
            ParamInformation param = table.TableData[rowIndex].ParamsData.FirstOrDefault(p => p.Id == _scanRoamListParamId);
            if (param == null)
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }

            var nameValue = listNames.FirstOrDefault(p => p.Value == param.Value);
            if (nameValue.Value == null)
            {
                scanRoamListParam.Value = _noneValue.ToString();
                return;
            }
            scanRoamListParam.Value = nameValue.Key.ToString();
        }

        /// <summary>
        /// Keys are the page position plus startIndex as a string, and values are the page names. A
        /// null table or page list returns an empty map, leaving only the none entry the caller
        /// adds.
        /// </summary>
        private Dictionary<string, string> GetTableNames(Table2dParam table, int startIndex)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (table == null || table.TableParams == null)
            {
                return result;
            }

            for (int index = 0; index < table.TableParams.Count; index++)
            {
                result.Add((index + startIndex).ToString(), table.TableParams[index].Name);
            }

            return result;
        }
    }

    /// <summary>
    /// Turns the two top-level params 527 (selected folder) and 528 (default group) into comboboxes
    /// whose options are built from the source folder list and group list at import time.
    /// </summary>
    internal class DMODefaultGroupImport : ImportConvertBase
    {
        // 调研单选项selected folder
        //  ID:527         Selected Folder

        // 信道组列表Default Group 
        //  ID:528  Default Group 

        // 信道文件夹
        //  ID:-13    Group Name 


        private readonly int _selectedFolderParamId = 527;
        private readonly int _defaultGroupParamId = 528;
        private readonly int _groupListBlockId = 561;
        private readonly int _groupNameId = 173;
        private readonly int _folderListBlockId = 24;
        private readonly int _folderGroupNameId = -13;
        private readonly int _noneValue = -1;


        public DMODefaultGroupImport()
        {
            ParamIds.Add(_selectedFolderParamId);
            ParamIds.Add(_defaultGroupParamId);
            this.DependencyItems.Add(new DependencyItem(_groupListBlockId));
            this.DependencyItems.Add(new DependencyItem(_folderListBlockId));
        }


        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            // The source here is a flat param collection, not a table.
            if (!(sourceData is IEnumerable<ParamInformation>))
            {
                return;
            }

            IEnumerable<ParamInformation> paramsCollection = sourceData as IEnumerable<ParamInformation>;
            if (!paramsCollection.Any())
            {
                return;
            }

            //找到所需参数
            ParamInformation selectFolderParam = paramsCollection.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            ParamInformation defaultGroupParam = paramsCollection.FirstOrDefault(p => p.Id == _defaultGroupParamId);

            //find folder list
            Table2DInformation sourceFolderListTable = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);


            // Both setters read the source selection directly, and neither reads the other's
            // result.
            SetSelectFolder(businessData, template, sourceFolderListTable, selectFolderParam);
            SetDefaultGroup(businessData, template, sourceFolderListTable, selectFolderParam, defaultGroupParam);
        }

        /// <summary>
        /// 回显"调研单选项:selected folder", 只能选目标"组列表中选中的文件夹列表"中的值. 如果文件夹列表中没找到这个值, 则文件夹None
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="template"></param>
        /// <param name="sourceFolderList"></param>
        /// <param name="sourceSelectFolderParam"></param>
        private void SetSelectFolder(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceSelectFolderParam)
        {
            // When the template lacks the param, nothing is written.
            ParamBase param = template.GetParamBase(_selectedFolderParamId, false);
            if (param == null)
            {
                return;
            }

            string noneKey = LanguagePackage.FindKey("None");

            //源平台文件若无文件夹列表或选项为None, 则设置参数为None
            if (sourceFolderList == null || !sourceFolderList.TablesData.Any()
                || sourceSelectFolderParam == null || sourceSelectFolderParam.Value.Equals(noneKey))
            {
                SetParamValueToNone(param);
                return;
            }

            // Options are "-1" for none, then the folder names keyed by 0-based position; this
            // differs from the 1-based list keys used for scan and roam lists. Example: folders
            // "F1" and "F2" give {"-1":None, "0":"F1", "1":"F2"}, and a selection of "F2" writes
            // "1".
            List<string> sourceNames = sourceFolderList.TablesData.Select(p => p.Name).ToList();
            Dictionary<string, string> dictValue = new Dictionary<string,string>(){{_noneValue.ToString(), noneKey}};
            for (int i = 0; i < sourceNames.Count; i++)
            {
                dictValue.Add(i.ToString(), sourceNames[i]);
            }

            param.SetUiType(ParamUiType.Combobox);
            param.SetRange(dictValue, true);

            // This is an exact string match, and with duplicate folder names the first position is
            // used.
            int index = sourceNames.IndexOf(sourceSelectFolderParam.Value);
            if (index < 0)
            {
                //客户端读到一个不在列表中的值，不安全，赋给一个安全的-1
                param.SetRamValue(_noneValue.ToString(), false);
            }
            else
            {
                param.SetRamValue(index.ToString(), false);
            }
        }

        /// <summary>
        /// 回显"调研单选项:Defaul Group", 只能选目标"组列表中选中的文件夹列表中选中的列表文件"中的值. 如果文件夹列表中没找到这个值, 则文件夹None
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="template"></param>
        /// <param name="sourceFolderList"></param>
        /// <param name="sourceSelectFolderParam"></param>
        /// <param name="sourceDefaultGroupParam"></param>
        private void SetDefaultGroup(FileBusinessData businessData, TemplateBase template, Table2DInformation sourceFolderList,
            ParamInformation sourceSelectFolderParam, ParamInformation sourceDefaultGroupParam)
        {
            ParamBase param = template.GetParamBase(_defaultGroupParamId, false);
            if (param == null)
            {
                return;
            }

            string noneKey = LanguagePackage.FindKey("None");

            //源平台文件的默认组若选项为None, 则设置参数为None
            if (sourceDefaultGroupParam == null || sourceDefaultGroupParam.Value.Equals(noneKey))
            {
                SetParamValueToNone(param);
                return;
            }

            // The group list comes from the business data's table for block 561, which is the
            // block DMOGroupListImport writes frequencies into.
            TableInformation sourceGroupListTable = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);
            //源平台文件若无默认组,文件夹列表或选项为None, 则设置参数为None
            if (sourceGroupListTable == null || !sourceGroupListTable.TableData.Any()
                || sourceFolderList == null || !sourceFolderList.TablesData.Any()
                || sourceSelectFolderParam == null || sourceSelectFolderParam.Value.Equals(noneKey))
            {
                SetParamValueToNone(param);
                return;
            }

            //取出源文件夹的选项, 取出默认组列表中对应于这个选项的Table
            List<string> sourceFolderNames = sourceFolderList.TablesData.Select(p => p.Name).ToList();
            // The folder is found by name, taking the first folder with that name; an unknown name
            // gives none.
            int folderNameIndex = sourceFolderNames.IndexOf(sourceSelectFolderParam.Value);
            if (folderNameIndex < 0)
            {
                SetParamValueToNone(param);
                return;
            }

            // The rows of the folder's page name the groups it contains through param -13.
            TableInformation sourceFolderTable = sourceFolderList.TablesData[folderNameIndex];

            //取出源"选中文件夹"下的所有组名称
            List<string> sourceGroupNames = GetAliases(sourceFolderTable, _folderGroupNameId);
            //取出当前表下的所有组名称
            List<string> currentGroupNames = GetAliases(sourceGroupListTable, _groupNameId); 

            //组合名称成kvp, 保证选项
            if(!sourceGroupNames.Any()|| !currentGroupNames.Any())
            {
                SetParamValueToNone(param);
                return;
            }

            // Options are keyed by each group's position in the full group list, not by its order
            // in the folder. Example: group list ["A","B","C"] and folder ["C","A"] give
            // {"-1":None, "2":"C", "0":"A"}. Folder groups missing from the group list are left
            // out.
            Dictionary<string, string> dictValue = new Dictionary<string, string>(){{_noneValue.ToString(), noneKey}};
            foreach (string groupName in sourceGroupNames)
            {
                int index = currentGroupNames.IndexOf(groupName);
                if (index >= 0)
                {
                    // A group name that appears twice in the folder maps to the same key, so it
                    // is offered once.
                    dictValue[index.ToString()] = groupName;
                }
            }

            //设置参数
            param.SetUiType(ParamUiType.Combobox);
            param.SetRange(dictValue, true);
            // The default group is looked up in the full group list, so with the example above a
            // default of "A" writes "0".
            int selectIndex = currentGroupNames.IndexOf(sourceDefaultGroupParam.Value);
            if (selectIndex < 0)
            {
                //客户端读到一个不在列表中的值，不安全，赋给一个安全的-1
                param.SetRamValue(_noneValue.ToString(), false);
            }
            else
            {
                param.SetRamValue(selectIndex.ToString(), false);
            }
        }

        /// <summary>
        /// Finds the param's position in the first row, then reads that position from every row.
        /// This relies on all rows listing their params in the first row's order. An empty table,
        /// or a first row without the param, returns an empty list, and null entries are skipped.
        /// </summary>
        private List<string> GetAliases(TableInformation table, int aliasId)
        {
            List<string> result = new List<string>();
            if (table == null || !table.TableData.Any())
            {
                return result;
            }

            //判断表中有没有这个参数？
            ParamGroupInformation sourceRow = table.TableData.FirstOrDefault();
            ParamInformation param = sourceRow.GetParamInformation(aliasId);
            if(param == null)
            {
                return result;
            }

            //取得表中这个参数的每一行的值
            int paramIndex = sourceRow.ParamsData.IndexOf(param);
            foreach (ParamGroupInformation item in table.TableData)
            {
                param = item.ParamsData[paramIndex];
                if (param != null)
                {
                    result.Add(param.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Makes the param a combobox whose only option is "-1" for none and selects it; every
        /// fallback in both setters uses it.
        /// </summary>
        private void SetParamValueToNone(ParamBase param)
        {
            Dictionary<string, string> dictValue = new Dictionary<string, string>();
            dictValue.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            param.SetUiType(ParamUiType.Combobox);
            param.SetRange(dictValue, true);
            param.SetRamValue(_noneValue.ToString(), false);
        }
    }

    /// <summary>
    /// Converts each group-list row's frequency into its band, carrier number and channel offset
    /// params, and rewrites the frequency param from those parts.
    /// </summary>
    internal class DMOGroupListImport : ImportConvertBase
    {
        // 信道组列表
        // GroupList.Frequency

        //  ID:498       Frequency Band
        //  ID:497       Carrier Number
        //  ID:496       Channel Offset

        private readonly int _groupListBlockId = 561;

        // Group List
        private readonly int _frequencyParamId = 2113;          // Frequency


        private readonly int _channelOffsetParamId = 496;       // Channel Offset
        private readonly int _carrierNumberParamId = 497;       // Carrier Number
        private readonly int _frequencyBandParamId = 498;       // Frequency Band

        public DMOGroupListImport()
        {
            this.BlockId = _groupListBlockId;
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            if (!(sourceData is TableInformation))
            {
                return;
            }

            //导入数据
            //找到客户端表的3列和平台表的1列
            //循环
            //  源平台一行 => ----->客户端一行的3列
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template, false);
            if (blockData == null || blockData.Table == null)
            {
                return;
            }
            TableParam table = blockData.Table;

            TableInformation sourceTable = sourceData as TableInformation;
            // Rows are paired by position, so the source and template row counts must be equal. A
            // mismatch or an empty source imports nothing.
            if (sourceTable.TableData == null || !sourceTable.TableData.Any()
                || sourceTable.TableData.Count != table.RowParams.Count)
            {
                return;
            }

            //for match each row
            for (int i = 0; i < sourceTable.TableData.Count; i++)
            {
                SetSelectFolder(sourceTable.TableData[i], table.RowParams[i]);
            }

        }

        /// <summary>
        /// Converts one row. Only the source frequency and the three split params are checked
        /// before writing.
        /// </summary>
        private void SetSelectFolder(ParamGroupInformation sourceRow, RowItemParam destRow)
        {
            #region find source param and client params

            ParamInformation sourceFrequency = sourceRow.GetParamInformation(_frequencyParamId);

            ParamBase destFrequency = destRow.GetParamByParamId(_frequencyParamId);
            ParamBase destChannelOffsetParam = destRow.GetParamByParamId(_channelOffsetParamId);
            ParamBase destCarrierNumber = destRow.GetParamByParamId(_carrierNumberParamId);
            ParamBase destFrequencyBand = destRow.GetParamByParamId(_frequencyBandParamId);
            if (sourceFrequency == null || destChannelOffsetParam == null
                 || destCarrierNumber == null || destFrequencyBand == null)
            {
                return;
            }

            #endregion find source param and client params

            /**
             * 已知频率值F(MHz), 求FrequencyBand,CarrierNumber,ChannelOffset
             * 
             * F=FrequencyBand*100+CarrierNumber*0.025+X
             * 
             * step1) FrequencyBand等于F/100取整:FB
             * step2) X依次取0, 0.00625, -0.00625, 0.0125, 使(F-FB*100-X)/0.025为整数; CarrierNumber等于(F-FB*100-X)/0.025的四舍五入值
             * step3) ChannelOffset为X的序号, 没有找到时为-1
             */

            double frequency = double.Parse(sourceFrequency.Value, CultureInfo.InvariantCulture);

            #region step1) FrequencyBand等于F/100取整

            // The cast truncates, so the band is the frequency's hundreds of MHz. Example:
            // 380.0125 gives 3.800125, which becomes band 3.
            int frequencyBandValue = (int)(frequency / 100);

            #endregion //step1) FrequencyBand等于F/100取整

            #region step2) 求X和CarrierNumber

            int offsetValue = -1;
            double ramValue = -1;
            // Tries the four offsets in order and keeps the first that leaves a whole number of
            // 0.025 steps. Example: 380.0125 leaves 80.0125, which gives 3200.5, 3200.25, 3200.75
            // and finally 3200 with offset 0.0125, so offsetValue becomes 3. The test compares the
            // quotient rounded to 6 decimals with its nearest integer, which tolerates floating
            // noise such as 3199.99999999.
            for (int i = 0; i <= 3; i++)
            {
                //提取这个数计算
                double value = (frequency - frequencyBandValue * 100 - GetOffset(i, ref ramValue)) / 0.025;
                //如果实际值是整数，跳出  
                if (Math.Round(value, 6) == Convert.ToInt32(Math.Round(value)))
                {
                    offsetValue = i;
                    break;
                }
            }
            // ramValue holds the offset from the last GetOffset call, which is the matching one
            // when the loop broke early. For 380.0125 this gives (80.0125 - 0.0125) / 0.025 =
            // 3200.
            int carrierNum = (int)Math.Round(((frequency - frequencyBandValue * 100 - ramValue) / 0.025));
            #endregion //step2) 求X和CarrierNumber

            #region step3) ChannelOffset=X的序号

            // The frequency is rebuilt from band, carrier and offset and scaled by 1,000,000.
            // Example: 300 + 3200 × 0.025 + 0.0125 = 380.0125, which gives about 380012500.
            destFrequency.Value = ((frequencyBandValue * 100 + carrierNum * 0.025 + ramValue)*1000000).ToString();
            destFrequencyBand.SetRamValue(frequencyBandValue.ToString(), false);
            destCarrierNumber.SetRamValue(carrierNum.ToString(), false);
            // The channel offset is the position of the matched offset (0 to 3), or -1 when none
            // fitted.
            destChannelOffsetParam.SetRamValue(offsetValue.ToString(), false);

            #endregion //step3) ChannelOffset=X的序号
        }

        /// <summary>
        /// Maps positions 0 to 3 to the offsets 0, 0.00625, -0.00625 and 0.0125 (MHz), returning
        /// the offset and also storing it in ramValue. Any other position yields -1 in both.
        /// </summary>
        private double GetOffset(int val, ref double ramValue)
        {
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return 0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
                default:
                    ramValue = -1;
                    return -1;
            }
        }
    }
}
