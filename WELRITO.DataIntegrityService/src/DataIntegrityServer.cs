/*
 * Checks a file's business data against the configured import items and records every gap in a
 * DataIntegrityError. CheckDataIntegrity first flattens all nonzero parameter ids, taken from
 * parameter pages, one-dimension tables and the first inner table of each two-dimension table, and
 * it flattens all table block ids. Each parameter and each table block that has a matching import
 * item then has its dependencies checked against those two flat lists, and tables also have their
 * key parameters checked. Every check runs even after one fails, so the error gathers all missing
 * items, and the return value is false if any check failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DotNet.Log4Net;
using LP = DotNet.Language.LanguagePackage;
using Common = DBService.Common;
using Data = WELRITO.Data;
using BD = WELRITO.Data.BusinessData;
using DM = WELRITO.DataManager;
using LibBDEx = WELRITO.BusinessData;
using WELRITO.BusinessData;

namespace WELRITO.DataIntegrityService
{
    public class DataIntegrityServer
    {
        private static DataIntegrityServer _instance = null;
        private static object _thisLock = new object();
        public static DataIntegrityServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        // The check is repeated under the lock so a waiting caller does not
                        // construct a second instance.
                        if (_instance == null)
                        {
                            _instance = new DataIntegrityServer();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 检查数据完整性
        /// </summary>
        /// <param name="data"></param>
        /// <param name="error">错误信息</param>
        /// <returns>至少一条依赖数据不满足则返回false</returns>
        public bool CheckDataIntegrity(LibBDEx.FileBusinessData data, BD.TemplateBase template, ref DataIntegrityError error)
        {
            // This only ever moves to false, so a single failing check decides the result while
            // later checks still add to error.
            bool isValid = true;

            if (data == null)
            {
                // Null data returns false without creating or touching error.
                return false;
            }

            // Because error is passed by ref, a null comes back as a new object. An existing
            // object keeps its entries and gains more.
            if (error == null)
            {
                error = new DataIntegrityError();
            }

            List<ImportItem> itemInfos = DataIntegrityConfigHelper.Instance.Config.ImportItems;

            // Duplicates stay in this list, so a parameter that appears in several places is
            // checked once per appearance; the sorted sets in error absorb the repeats.
            List<int>  paramIds = GetAllParamIds(data);

            // Holds the block ids of both one- and two-dimension tables, since a dependency may
            // name either kind.
            List<int> blockIds = data.TablesData.Select(x => x.BlockId).ToList();
            blockIds.AddRange(data.Table2DsData.Select(x => x.BlockId));

            foreach (int paramId in paramIds)
            {
                // The first import item with a matching ParamId is used; later items with the same
                // ParamId are ignored.
                ImportItem paramItemInfo = itemInfos.FirstOrDefault(x => x.ParamId == paramId);
                if (paramItemInfo != null)
                {
                    if (!CheckDependencyItems(paramItemInfo, blockIds, paramIds, ref error))
                    {
                        isValid = false;
                    }
                }
            }

            foreach (TableInformation table in data.TablesData)
            {
                // Tables are matched to import items by BlockId, not by ParamId.
                ImportItem tableItemInfo = itemInfos.FirstOrDefault(x => x.BlockId == table.BlockId);
                if (tableItemInfo != null)
                {
                    if (!CheckDependencyItems(tableItemInfo, blockIds, paramIds, ref error))
                    {
                        isValid = false;
                    }

                    if (!CheckTableKeyParams(tableItemInfo, table, paramIds, ref error))
                    {
                        isValid = false;
                    }
                }
            }

            foreach (Table2DInformation table2d in data.Table2DsData)
            {
                ImportItem tableItemInfo = itemInfos.FirstOrDefault(x => x.BlockId == table2d.BlockId);
                if (tableItemInfo != null)
                {
                    if (!CheckDependencyItems(tableItemInfo, blockIds, paramIds, ref error))
                    {
                        isValid = false;
                    }

                    // Only the first inner table is checked for key parameters, the same table
                    // GetTable2DIds collects ids from; a two-dimension table with no inner table
                    // gets only its dependency check.
                    TableInformation table = table2d.TablesData.FirstOrDefault();
                    if (table  != null)
                    {
                        if (!CheckTableKeyParams(tableItemInfo, table, paramIds, ref error))
                        {
                            isValid = false;
                        }
                    }
                }
            }

            return isValid;
        }

        private List<int> GetAllParamIds(LibBDEx.FileBusinessData data)
        {
            List<int> paramIds = new List<int>();
            if (data == null)
            {
               return paramIds;
            }

            // Null groups are skipped before their parameters are flattened.
            IEnumerable<int> pgParamIds = data.ParamPagesData.SelectMany(x => x.GroupData)
                .Where(x => x != null).SelectMany(x => x.ParamsData)
                .Select(x => x.Id);
            paramIds.AddRange(pgParamIds);

            IEnumerable<int> tabParamIds = data.TablesData.SelectMany(x => GetTableParamIds(x));
            paramIds.AddRange(tabParamIds);

            IEnumerable<int> tab2dParamIds = data.Table2DsData.SelectMany(x => GetTable2DIds(x));
            paramIds.AddRange(tab2dParamIds);

            // Zero ids are dropped, so 0 can never satisfy a dependency; in the config, 0 means
            // "unset".
            paramIds = paramIds.Where(x => x != 0).ToList();
            return paramIds;
        }

        /// <summary>
        /// 获取表格所有参数
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private List<int> GetTableParamIds(TableInformation table)
        {
            List<int> paramIds = new List<int>();

            // Ids from attached parameter groups, skipping null parameter entries; the column
            // header's ids are added after them when a header exists.
            IEnumerable<int> clsParamIds = table.AttachParams
                .SelectMany(x => x.ParamsData)
                .Where(x => x != null)
                .Select(x => x.Id);
            paramIds.AddRange(clsParamIds);

            ParamGroupInformation bppGroup = table.TableColumnHeader;
            if (bppGroup == null)
            {
                return paramIds;
            }

            IEnumerable<int> bppParamIds = bppGroup.ParamsData.Select(x => x.Id);
            paramIds.AddRange(bppParamIds);

            return paramIds;
        }

        private List<int> GetTable2DIds(Table2DInformation table)
        {
            List<int> paramIds = new List<int>();

            TableInformation curveTable = table.TablesData.FirstOrDefault();
            if (curveTable == null)
            {
                return paramIds;
            }

            paramIds = GetTableParamIds(curveTable);

            return paramIds;
        }

        /// <summary>
        /// 检查依赖数据是否都有
        /// </summary>
        /// <param name="itemInfo"></param>
        /// <returns></returns>
        private bool CheckDependencyItems(ImportItem itemInfo, List<int> blockIds, List<int> paramIds, ref DataIntegrityError error)
        {
            bool isValid = true;

            if (itemInfo == null)
            {
                return isValid;
            }

            // A dependency entry with ParamId 0 is not a parameter requirement. Example: entries
            // {Param 7} and {Block 3} with 7 absent from paramIds and 3 present in blockIds add 7
            // to MissingParams, add no table, and return false.
            IEnumerable<int> missingParamIds = itemInfo.DependencyItems
                .Where(x => x.ParamId != 0).Select(x => x.ParamId)
                .Where(x => !paramIds.Contains(x));

            if (missingParamIds.Any())
            {
                isValid = false;
            }

            foreach (int paramId in missingParamIds)
            {
                if(!error.MissingParams.Contains(paramId))
                {
                    error.MissingParams.Add(paramId);
                }
            }

            // The same rule applies to blocks: BlockId 0 is skipped, and each remaining id must
            // appear among the file's table block ids.
            IEnumerable<int> missingblockIds = itemInfo.DependencyItems
                .Where(x => x.BlockId != 0).Select(x => x.BlockId)
                .Where(x => !blockIds.Contains(x));

            if (missingblockIds.Any())
            {
                isValid = false;
            }

            foreach (int blockId in missingblockIds)
            {
                if (!error.MissingTables.Contains(blockId))
                {
                    error.MissingTables.Add(blockId);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Key parameters are tested against all parameter ids in the file, not only this table's.
        /// An entry for the block is written even when nothing is missing; it is then an empty set,
        /// which GetShowText skips.
        /// </summary>
        private bool CheckTableKeyParams(ImportItem itemInfo, TableInformation table, List<int> paramIds, ref DataIntegrityError error)
        {
            bool isValid = true;

            List<int> keyParamIds = itemInfo.KeyParams;
            if (keyParamIds == null || !keyParamIds.Any())
            {
                return isValid;
            }
            // Example: KeyParams {4, 8} with only 4 present gives {8} for this block and returns
            // false.
            IEnumerable<int> missingParamIds = keyParamIds.Where(x => !paramIds.Contains(x));
            if (missingParamIds.Any())
            {
                isValid = false;
            }

            SortedSet<int> missingParamIdSet = new SortedSet<int>();
            foreach (int id in missingParamIds)
            {
                if (!missingParamIdSet.Contains(id))
                {
                    missingParamIdSet.Add(id);
                }
            }

            // The set replaces any earlier one rather than merging with it, so if one block id is
            // checked twice, only the second result is kept.
            if (!error.MissingKeyParams.ContainsKey(table.BlockId))
            {
                error.MissingKeyParams.Add(table.BlockId, missingParamIdSet);
            }
            else
            {
                 error.MissingKeyParams[table.BlockId] = missingParamIdSet;
            }

            return isValid;
        }
    }
}
