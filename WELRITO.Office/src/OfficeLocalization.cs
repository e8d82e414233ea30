/*
 * Converts between FileContentData and the sheet-based DataModel in both directions. Export
 * flattens terminal info, parameter groups, plain tables and 2D table blocks into DataModel pages
 * and TableDataModels, then NpoiExcleExportHelper writes them. Import reads a DataModel and
 * rebuilds FileContentData from it. Both directions store each value under a "Name(Id)" key, and
 * the id part is either a number or a number with a letter in front: V for a negative
 * parameter-group id, T for a table, G for a 2D block, and N for a 2D block with no sub-tables. On
 * the way back, ParamTitleInfo splits these keys, and the letter decides whether a table model
 * goes into TablesData or is grouped into Table2DsData by its block id. Terminal info travels as
 * the first model of the first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using WELRITO.InterActionData;

namespace WELRITO.Office
{
    public class OfficeLocalization
    {
        /// <summary>
        /// Returns the read status. When the read succeeds, result is reassigned to the converted
        /// content, so the object created for a null argument is discarded.
        /// </summary>
        public static ExcleOperateResult Import(string file, ref FileContentData result)
        {
            if (result == null)
                result = new FileContentData();
            DataModel dataModel = new DataModel();
            // ReadExcel fills dataModel through ref. Any status other than Sucesses is returned
            // unchanged, and result is then left as it was after the null replacement above.
            ExcleOperateResult op= NpoiExcleExportHelper.ReadExcel(file,ref dataModel);
            if (op != ExcleOperateResult.Sucesses)
                return op;

            result= DataModel2FileContentData(dataModel); 
            return op;
        }

        /// <summary>
        /// Returns PathNotEmpty for a null or empty path. Otherwise it returns Sucesses once
        /// WriteDataModel has been called, because op is never reassigned. A null data argument is
        /// exported as an empty FileContentData.
        /// </summary>
        public static ExcleOperateResult Export(FileContentData data, string file)
        {
            ExcleOperateResult op = ExcleOperateResult.Sucesses;

            if (data == null)
                data = new FileContentData();
            if (string.IsNullOrEmpty(file))
                return ExcleOperateResult.PathNotEmpty;

            // Missing parent folders are created first. A bare file name has an empty directory
            // part and skips this step.
            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            DataModel dataModel = FileContentData2DataModel(data);
            if (dataModel != null)
            {
                NpoiExcleExportHelper.WriteDataModel(dataModel, file);
            }
            return op;
        }

        /// <summary>
        /// Builds the output in a fixed order: terminal info under "BasicInfo", then the
        /// parameter-group pages, then plain tables followed by 2D table blocks.
        /// DataModel2FileContentData takes terminal info from the first model of the first page,
        /// and here that model is added before any other page.
        /// </summary>
        static DataModel FileContentData2DataModel(FileContentData data)
        {
            DataModel dataModel = new DataModel();
            if (data != null)
            {
                //Terminal
                //Page1 
                BasicDataModel termainlBasicData = TerminalData2BasicData(data.TerminalData);
                dataModel.AddBasicDataModel("BasicInfo", termainlBasicData);
                //Paramsdatas
                var paramPages = ParamGroups2BasicModels(data.ParamGroupsData);
                dataModel.InsertPages(paramPages);

                //Tables
                var tableModels = TablesData2TableDataModels(data.TablesData);
                dataModel.TableDataModels.AddRange(tableModels);
                var table2dModeles = Table2DsData2TableDataModels(data.Table2DsData);
                dataModel.TableDataModels.AddRange(table2dModeles);

            }
            return dataModel;
        }

        /// <summary>
        /// Each group becomes one page. Node holds the group name, SheetName holds the group's
        /// PageName, and each parameter is stored under a "Name(Id)" key.
        /// </summary>
        static List<BasicDataModelPager> ParamGroups2BasicModels(List<ParamGroupInformation> paramGroupInfos)
        {
            List<BasicDataModelPager> models = new List<BasicDataModelPager>();
            foreach (var paramGroupInfo in paramGroupInfos)
            {
                BasicDataModelPager basicDataModel = new BasicDataModelPager();          
                basicDataModel.Model.Node = paramGroupInfo.Name;
                foreach (var itemParam in paramGroupInfo.ParamsData)
                {
                    string key = string.Empty;
                    // Negative ids get a V prefix: Id 5 gives "Gain(5)" and Id -3 gives
                    // "Gain(V-3)". If two parameters in one group share both name and Id, they
                    // produce the same key twice.
                    if (itemParam.Id < 0)
                        key = string.Format("{0}(V{1})", itemParam.Name, itemParam.Id);
                    else
                        key = string.Format("{0}({1})", itemParam.Name, itemParam.Id);
                    string value = itemParam.Value;
                    basicDataModel.Model.ParamInfo.Add(key, value);
                }
                basicDataModel.SheetName = paramGroupInfo.PageName;
                models.Add(basicDataModel);
            }
            return models;
        }

        /// <summary>
        /// Flattens every 2D block into its sub-table models, so one dictionary entry can yield
        /// several TableDataModels, all tagged with the same block id.
        /// </summary>
        static List<TableDataModel> Table2DsData2TableDataModels(Dictionary<int, Table2DInformation> table2dsData)
        {
            List<TableDataModel> table2DModels = new List<TableDataModel>();
            foreach (var data in table2dsData)
            {
                var table2DModel = Table2DsData2TableDataModel(data.Key, data.Value);
                table2DModels.AddRange(table2DModel);
            }
            return table2DModels;
        }
        /// <summary>
        /// Each sub-table gets a model whose first BasicDataModel starts with
        /// "TableName(G{blockId})" holding the block name. TablesData2TableDataModel then adds the
        /// sub-table's attached parameters and "Name(T{blockId})" to that same model.
        /// </summary>
        static List<TableDataModel> Table2DsData2TableDataModel(int blockId, Table2DInformation tablesDatas)
        {
            List<TableDataModel> tableModels = new List<TableDataModel>();
            foreach (var tableData in tablesDatas.TablesData)
            {
                TableDataModel tableDataModel = new TableDataModel();

                // Both this key and the later T key carry the block id. On import, the G letter
                // switches the type to Table2D, so the sub-table is filed under its block rather
                // than as a plain table.
                string tableNameKey = string.Format("{0}(G{1})", "TableName", blockId);
                BasicDataModel basicInfo = new BasicDataModel();
                basicInfo.ParamInfo.Add(tableNameKey, tablesDatas.Name);
                tableDataModel.BasicData.Add(basicInfo);
                TablesData2TableDataModel(blockId, tableData, ref tableDataModel);

                tableModels.Add(tableDataModel);
            }

            // A block with no sub-tables still emits one model with the key
            // "TableName(N{blockId})" and no table, so the block and its name survive. On import,
            // HasNoSubTables recognizes the N and the block is created with an empty TablesData.
            if (!tableModels.Any())
            {
                TableDataModel tableDataModel = new TableDataModel();
                string tableNameKey = string.Format("{0}(N{1})", "TableName", blockId);
                BasicDataModel basicInfo = new BasicDataModel();
                basicInfo.ParamInfo.Add(tableNameKey, tablesDatas.Name);
                tableDataModel.BasicData.Add(basicInfo);
                tableModels.Add(tableDataModel);
            }

            return tableModels;      
        }

        /// <summary>
        /// Produces one model per plain table. The dictionary key becomes the id in "Name(T{id})".
        /// </summary>
        static List<TableDataModel> TablesData2TableDataModels(Dictionary<int, TableInformation> tablesData)
        {
            List<TableDataModel> tableModels = new List<TableDataModel>();
            foreach (var data in tablesData)
            {
                var nableModel =TablesData2TableDataModel(data.Key, data.Value);
                tableModels.Add(nableModel);
            }
            return tableModels;
        }
        /// <summary>
        /// The name key comes first: block 4 named "Limits" gives "Name(T4)" = "Limits". The
        /// attached parameters follow in the same BasicDataModel, and the grid is rebuilt with
        /// "Name(Id)" column headers.
        /// </summary>
        static TableDataModel TablesData2TableDataModel(int blockId,TableInformation tableInfo )
        {
            TableDataModel tableDataModel = new TableDataModel();
            //Name
            BasicDataModel BasicData = new BasicDataModel();
            string NameKey = string.Format("{0}(T{1})", "Name", blockId);
            BasicData.ParamInfo.Add(NameKey, tableInfo.Name);

            //basic data
            ParamsData2BasicData(tableInfo.AttacParamsData.ParamsData, ref BasicData);
            tableDataModel.BasicData.Add(BasicData);

            //tabledata
            var table = CreateTable(tableInfo.TableDataColunms, tableInfo.TableData);
            tableDataModel.Table = table;
            return tableDataModel;
        }

        /// <summary>
        /// This overload is used for 2D sub-tables. It extends the BasicDataModel already at the
        /// front of tableModel instead of creating a new one, so the caller's G key and the
        /// sub-table's own keys end up in a single model.
        /// </summary>
        static void TablesData2TableDataModel(int blockId, TableInformation tableInfo, ref TableDataModel tableModel)
        {
            if (tableModel == null)
            {
               tableModel = new TableDataModel();
            }

            BasicDataModel BasicData = tableModel.BasicData.FirstOrDefault();
            ParamsData2BasicData(tableInfo.AttacParamsData.ParamsData, ref BasicData);

            string NameKey = string.Format("{0}(T{1})", "Name", blockId);
            BasicData.ParamInfo.Add(NameKey, tableInfo.Name);

            var table = CreateTable(tableInfo.TableDataColunms, tableInfo.TableData);
            tableModel.Table = table;
        }

        /// <summary>
        /// Returns null when there is no terminal data. Otherwise it stores the four terminal
        /// fields under fixed keys, which FirstBasicDataModel2TerminalInfo looks up by the same
        /// names.
        /// </summary>
        static BasicDataModel TerminalData2BasicData(TerminalInformation data)
        {
            BasicDataModel basicModel = null;
            if (data != null)
            {
                basicModel = new BasicDataModel();

                basicModel.Node = "TerminalInfo";
                basicModel.ParamInfo.Add("DeviceType", data.DeviceType);
                basicModel.ParamInfo.Add("ModeNumber", data.ModeNumber);
                basicModel.ParamInfo.Add("RcdbVersion", data.RcdbVersion);
                basicModel.ParamInfo.Add("Language", data.Language);
            }
            return basicModel;
        }

        /// <summary>
        /// A parameter with a null or empty Value is not stored as a value. Instead its Name
        /// becomes the model's Node, so if there are several such parameters the last one wins.
        /// Other parameters are stored under "Name(Id)" with the plain id: Id -2 gives
        /// "Offset(-2)", which ParamTitleInfo parses straight back to -2.
        /// </summary>
        static void ParamsData2BasicData(List<ParamInformation> data, ref BasicDataModel basicModel)
        {
            if (basicModel == null)
            {
                basicModel = new BasicDataModel();
            }

            foreach (var itemParam in data)
            {
                if (string.IsNullOrEmpty(itemParam.Value))
                {
                    if (basicModel != null)
                    {
                        basicModel.Node = itemParam.Name;
                    }
                    continue;
                }
                else
                {
                    string key = string.Format("{0}({1})", itemParam.Name, itemParam.Id);
                    string value = itemParam.Value;
                    basicModel.ParamInfo.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Column headers come from TableDataColunms, in order, as "Name(Id)". Each source row is
        /// copied by position, so it must have at least as many columns as there are column
        /// parameters, and any extra source columns are dropped. For example, parameters Speed/7
        /// and Load/8 give headers "Speed(7)" and "Load(8)", filled from source columns 0 and 1.
        /// </summary>
        static DataTable CreateTable(ParamGroupInformation TableDataColunms, DataTable TableData)
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < TableDataColunms.ParamsData.Count; i++)
            {
                var col = TableDataColunms.ParamsData[i];
                string colName = string.Format("{0}({1})", col.Name, col.Id);

                dt.Columns.Add(colName);
            }
            foreach (DataRow row in TableData.Rows)
            {
                DataRow r = dt.NewRow();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    r[i] = row[i];
                }
                dt.Rows.Add(r);
            }
            return dt;
        }

        //DataModel Convert to Base fileCotentData
        public static FileContentData DataModel2FileContentData(DataModel dataModel)
        {
            FileContentData fileContentData = new FileContentData();

            // Only the first entry of BasicDataModels is read. Its first model becomes the
            // terminal info and is then removed from the list, and the remaining models become
            // parameter groups named by that entry's key. The removal changes the caller's
            // DataModel. If BasicDataModels is empty, or its first list is empty, this throws.
            fileContentData.TerminalData = FirstBasicDataModel2TerminalInfo(dataModel.BasicDataModels.ElementAt(0).Value.FirstOrDefault());
            dataModel.BasicDataModels.ElementAt(0).Value.RemoveAt(0);
            var dataGroup = BasicDataModel2ParamsDataInfo(dataModel.BasicDataModels.ElementAt(0).Key, dataModel.BasicDataModels.ElementAt(0).Value);

            fileContentData.ParamGroupsData.AddRange(dataGroup);

            // Tables are converted after the parameter groups. Each one goes into TablesData or
            // Table2DsData depending on the letter in its keys.
            ConvertDataModelTables(dataModel, ref fileContentData);

            return fileContentData;
        }

        /// <summary>
        /// Plain tables are added to TablesData under their T id, so two tables with the same id
        /// make Dictionary.Add throw. For 2D tables, the first model seen for a block id creates
        /// the Table2DInformation and sets its name, and later models with that id append their
        /// sub-table. The N placeholder creates the block without adding a table.
        /// </summary>
        static void ConvertDataModelTables(DataModel dataModel, ref FileContentData fileContentData)
        {
            if (dataModel == null || fileContentData == null)
                return;


            foreach (var tableModel in dataModel.TableDataModels)
            {
                var tableInfoExtend = ConvertDataModelTable(tableModel);
                if (tableInfoExtend.TableType == TableInformationExtend.TableEnmu.Table)
                {
                    if (fileContentData.TablesData != null)
                    {
                        fileContentData.TablesData.Add(tableInfoExtend.ID, tableInfoExtend.TableInfo);
                    }
                }
                else
                {
                    if (fileContentData.Table2DsData != null)
                    {
                        if (!fileContentData.Table2DsData.ContainsKey(tableInfoExtend.ID))
                        {
                            Table2DInformation table2DInformation = new Table2DInformation();
                            table2DInformation.Name = tableInfoExtend.Name;
                            table2DInformation.TablesData = new List<TableInformation>();
                            if (!HasNoSubTables(tableModel))
                                table2DInformation.TablesData.Add(tableInfoExtend.TableInfo);
                            fileContentData.Table2DsData.Add(tableInfoExtend.ID, table2DInformation);
                        }
                        else
                        {
                            fileContentData.Table2DsData[tableInfoExtend.ID].TablesData.Add(tableInfoExtend.TableInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any key in the model's basic data has an id part containing N, such as
        /// "TableName(N3)". That key marks the placeholder for a 2D block with no sub-tables.
        /// </summary>
        private static bool HasNoSubTables(TableDataModel tableModel)
        {
            return tableModel.BasicData.Any(b => b.ParamInfo.Any(p =>
            {
                var info = ParamTitleInfo.ConvertParamTitleInfo(p.Key);
                return info.IsTrue && info.IDStr.Contains("N");
            }));
        }
        /// <summary>
        /// Sorts each "Name(Id)" key by the letter in its id part. A G or N key marks a 2D block
        /// and supplies its name and id. A T key sets the table name, and sets the id only if no G
        /// or N key came before it. A plain numeric id becomes an attached parameter. Keys that do
        /// not split into a name and an id are skipped.
        /// </summary>
        static TableInformationExtend GetTableInformationExtend(List<BasicDataModel> basicModels)
        {
            TableInformationExtend tableExtend = new TableInformationExtend();
          
            foreach (var basicModel in basicModels)
            {
                for (int i = 0; i < basicModel.ParamInfo.Count; i++)
                {
                    var item = basicModel.ParamInfo.ElementAt(i);

                    var titleInfo = ParamTitleInfo.ConvertParamTitleInfo(item.Key); ;
                    if (!titleInfo.IsTrue)
                        continue;
                    if (titleInfo.IDStr.Contains("G"))
                    {
                        tableExtend.TableType = TableInformationExtend.TableEnmu.Table2D;
                        tableExtend.Name = item.Value;
                        tableExtend.ID = titleInfo.ID;
                        continue;
                    }
                    else if (titleInfo.IDStr.Contains("T"))
                    {
                        tableExtend.TableInfo.Name = item.Value;
                        if (tableExtend.TableType == TableInformationExtend.TableEnmu.Table)
                        {
                            tableExtend.ID = titleInfo.ID;
                        }
                        continue;
                    }
                    else if (titleInfo.IDStr.Contains("N"))
                    {
                        tableExtend.TableType = TableInformationExtend.TableEnmu.Table2D;
                        tableExtend.Name = item.Value;
                        tableExtend.ID = titleInfo.ID;
                        continue;
                    }
                    else
                    {
                        // For example, "Offset(-2)" = "1.5" becomes a parameter with Id -2, Name
                        // "Offset" and Value "1.5".
                        ParamInformation info = new ParamInformation();
                        info.Id = titleInfo.ID;
                        info.Name = titleInfo.Name;
                        info.Value = item.Value;
                        tableExtend.TableInfo.AttacParamsData.ParamsData.Add(info);
                    }
                }
            }
            return tableExtend;
        }

        /// <summary>
        /// Only headers of the form "Name(Id)" are kept. Each one becomes a column parameter and a
        /// column of the new TableData named by its numeric id, so "Speed(7)" becomes column "7".
        /// Two headers with the same id make Columns.Add throw.
        /// </summary>
        static TableInformationExtend ConvertDataModelTable(TableDataModel tableDataModel)
        {
            TableInformationExtend tableExtend = GetTableInformationExtend(tableDataModel.BasicData);
            if (tableDataModel == null)
                return tableExtend;

            // Maps each parsed header to its original header text, which is used below to read the
            // source row by column name.
            Dictionary<ParamTitleInfo, string> columns = new Dictionary<ParamTitleInfo, string>();

            foreach (var item in tableDataModel.Table.Columns)
            {
                var currentInfo = ParamTitleInfo.ConvertParamTitleInfo(item.ToString());
                if (!currentInfo.IsTrue)
                    continue;
                var param = new ParamInformation() { Id = currentInfo.ID, Name = currentInfo.Name };
                tableExtend.TableInfo.TableDataColunms.ParamsData.Add(param);
                columns.Add(currentInfo, item.ToString());

                // TableData is created on the first kept column, and only if TableInformation did
                // not already provide one.
                if (tableExtend.TableInfo.TableData == null)
                {
                    tableExtend.TableInfo.TableData = new DataTable();
                }

                tableExtend.TableInfo.TableData.Columns.Add(currentInfo.ID.ToString());
            }

            // Each source row is copied into a new row by matching every kept header to its id
            // column.
            foreach (DataRow row in tableDataModel.Table.Rows)
            {
                DataRow newRow = tableExtend.TableInfo.TableData.NewRow();

                foreach (var item in columns)
                {
                    newRow[item.Key.ID.ToString()] = row[item.Value];
                }
                tableExtend.TableInfo.TableData.Rows.Add(newRow);
            }
            return tableExtend;
        }

        /// <summary>
        /// Any key missing from the model leaves the matching TerminalInformation field at its
        /// default. A null model throws.
        /// </summary>
        static TerminalInformation FirstBasicDataModel2TerminalInfo(BasicDataModel basicModel)
        {
            TerminalInformation terminalInformation = new TerminalInformation();
            if (basicModel.ParamInfo.ContainsKey("DeviceType"))
            {
                terminalInformation.DeviceType = basicModel.ParamInfo["DeviceType"];
            }
            if (basicModel.ParamInfo.ContainsKey("ModeNumber"))
            {
                terminalInformation.ModeNumber = basicModel.ParamInfo["ModeNumber"];
            }
            if (basicModel.ParamInfo.ContainsKey("RcdbVersion"))
            {
                terminalInformation.RcdbVersion = basicModel.ParamInfo["RcdbVersion"];
            }
            if (basicModel.ParamInfo.ContainsKey("Language"))
            {
                terminalInformation.Language = basicModel.ParamInfo["Language"];
            }
            return terminalInformation;
        }
        /// <summary>
        /// Every group gets the same PageName: the key of the page the models came from.
        /// </summary>
        static List<ParamGroupInformation> BasicDataModel2ParamsDataInfo(string sheetName, List<BasicDataModel> basicModels)
        {
            List<ParamGroupInformation> paramsInfos = new List<ParamGroupInformation>();
            foreach (var basicModel in basicModels)
            {
                var info = BasicModel2ParamGroupInfo(basicModel);
                info.PageName = sheetName;
                paramsInfos.Add(info);
            }
            return paramsInfos;
        }

        /// <summary>
        /// "Speed(7)" gives Name "Speed" and Id 7. A key without parentheses keeps the default Id.
        /// The text inside the parentheses must be an integer, optionally after a "V", or int.Parse throws.
        /// </summary>
        static ParamGroupInformation BasicModel2ParamGroupInfo(BasicDataModel basicModel)
        {
            ParamGroupInformation paramInfo = new ParamGroupInformation();
            paramInfo.Name = basicModel.Node;
            paramInfo.ParamsData = new List<ParamInformation>();
            foreach (var itemPara in basicModel.ParamInfo)
            {
                ParamInformation param = new ParamInformation();
                param.Value = itemPara.Value;
                // For example, "Gain(V-3)" becomes "Gain|V-3", so Name is "Gain" and
                // TrimStart('V') leaves "-3", giving Id -3, the value ParamGroups2BasicModels
                // wrote. With "A(1)(2)", only the first id, 1, is used.
                var temp = itemPara.Key.Replace(")", "").Replace("(", "|").Split('|');
                param.Name = temp[0].Trim();
                if (temp.Length > 1)
                    param.Id = int.Parse(temp[1].Trim().TrimStart('V'));
                paramInfo.ParamsData.Add(param);
            }
            return paramInfo;
        }
    }
}
