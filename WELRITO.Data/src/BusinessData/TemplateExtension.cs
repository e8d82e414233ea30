/*
 * Extension methods that flatten a template's ParamStores, and each store's ProductFiles, into
 * ParamBase lists, then pick parameters by ID. FindParamBasesFromStore chooses one source per
 * store, in priority order: the first 2D table, then 1D tables not linked to a 2D block, then
 * plain Params. GetParamBasesFromStore gathers every table and 2D table, and can add row-level
 * parameters. Lookups return results in the order of the requested IDs. Missing IDs are skipped,
 * and when IDs repeat in the flattened list the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;

namespace WELRITO.Data.BusinessData
{
    public static class TemplateExtension
    {
        public static ICollection<ParamBase> FindParamBase(this TemplateBase template, ICollection<int> paramIds)
        {
            List<ParamBase> allParams = new List<ParamBase>();
            // A null template or a null store list gives an empty list rather than null.
            if (template == null || template.ParamStores == null)
                return allParams;

            List<ParamBase> items = new List<ParamBase>();
            template.ParamStores.ForEach(x => allParams.AddRange(x.FindParamBasesFromStore()));
            // The output follows the order of paramIds. A duplicated ID yields the same ParamBase
            // twice.
            foreach (int id in paramIds)
            {
                ParamBase paramBase = allParams.FirstOrDefault<ParamBase>(p => p.Id.Equals(id));
                if (paramBase != null)
                {
                    items.Add(paramBase);
                }
            }

            return items;
        }

        public static ICollection<ParamBase> FindParamBasesFromStore(this ParamStore store)
        {
            List<ParamBase> items = new List<ParamBase>();
            if (store == null)
                return items;

            // If any file has a 2D table, only the first such file's table is used. Tables and
            // plain Params in other files are then ignored.
            if (store.ProductFiles.Exists(p => p.Table2D != null))
            {
                Table2dParam table2d = store.ProductFiles.FirstOrDefault<ProductFile>(p => p.Table2D != null).Table2D;
                // Attached data is added before the data template's parameters here, the reverse
                // of GetParamBasesFromStore.
                items.AddRange(table2d.AttachDataTemplate);
                items.AddRange(table2d.DataTemplate.GetParamList());
            }
            else if (store.ProductFiles.Exists(p => (p.Tables != null) && p.Tables.Any()))
            {
                List<TableParam> tableParams = store.ProductFiles.Where(p => p.Tables != null).SelectMany(p => p.Tables).ToList<TableParam>();
                foreach (TableParam table in tableParams)
                {
                    // A 1D table is left out when its BlockID appears as a OneDimenBlockId in the
                    // shared link data. The link list is scanned once per table.
                    if (table != null && !DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == table.BlockID))
                    {
                        items.AddRange(table.DataTemplate.GetParamList());
                    }
                }

            }
            else
            {
                // Reached only when no file has a 2D table or a non-empty table list. Then the
                // plain Params of every file are returned.
                items.AddRange(store.ProductFiles.SelectMany(p => p.Params));
                return items;
            }

            return items;
        }

        public static ICollection<ParamBase> GetParamBase(this TemplateBase template, ICollection<int> paramIds, bool getAllParam = false)
        {
            List<ParamBase> parambases = new List<ParamBase>();

            if (template == null)
                return parambases;

            // Every call flattens all stores again, so repeated lookups pay the full cost each
            // time.
            template.ParamStores.ForEach(x => parambases.AddRange(x.GetParamBasesFromStore(getAllParam)));

            List<ParamBase> returnParams = new List<ParamBase>();
            foreach (var paramid in paramIds)
            {
                var parambase = parambases.FirstOrDefault(p => p.Id == paramid);
                if (parambase != null)
                {
                    returnParams.Add(parambase);
                }
            }

            return returnParams;
        }

        /// <summary>
        /// Same flattening as the collection overload, but returns the first match or null.
        /// </summary>
        public static ParamBase GetParamBase(this TemplateBase template, int paramId, bool getAllParam = false)
        {
            List<ParamBase> parambases = new List<ParamBase>();

            if (template == null)
                return null;

            template.ParamStores.ForEach(x => parambases.AddRange(x.GetParamBasesFromStore(getAllParam)));

            return parambases.FirstOrDefault(x => x.Id == paramId);
        }

        /// <summary>
        /// 从模版中获取Param项
        /// </summary>
        /// <param name="store">模版参数集合</param>
        /// <param name="getAllParam">表格数据项中是否获取具体项</param>
        /// <returns>Param项</returns>
        public static ICollection<ParamBase> GetParamBasesFromStore(this ParamStore store, bool getAllParam)
        {
            if (store == null)
                return new List<ParamBase>();

            List<ParamBase> paramBases = new List<ParamBase>();
            List<TableParam> tables = new List<TableParam>();
            List<Table2dParam> table2ds = new List<Table2dParam>();
            foreach (ProductFile file in store.ProductFiles)
            {
                if ((file.Tables != null) && (file.Tables.Count > 0))
                {
                    tables.AddRange(file.Tables);
                }
                // A 2D table without a DataTemplate is left out entirely, including its attached
                // data.
                if ((file.Table2D != null) && (file.Table2D.DataTemplate != null))
                {
                    table2ds.Add(file.Table2D);
                }
            }
            // Plain Params are used only when no file has tables or 2D tables. If any file has
            // them, other files' plain Params are not included.
            if ((tables.Count() == 0) && (table2ds.Count() == 0))
            {
                paramBases.AddRange(store.ProductFiles.SelectMany(a => a.Params).ToList<ParamBase>());
            }
            else
            {
                // All 1D table parameters come first, then each 2D table's data, attached data
                // and, when requested, its sub-table parameters.
                ICollection<ParamBase> tableParamBases = GetTableParamBse(tables, getAllParam);
                if ((tableParamBases != null) && tableParamBases.Any<ParamBase>())
                {
                    paramBases.AddRange(tableParamBases);
                }
                foreach (Table2dParam table2d in table2ds)
                {
                    if (table2d == null)
                        continue;
                    List<ParamBase> dataParams = table2d.DataTemplate.GetParamList();
                    if ((dataParams != null) && dataParams.Any<ParamBase>())
                    {
                        paramBases.AddRange(dataParams);
                    }
                    if ((table2d.AttachDataTemplate != null) && table2d.AttachDataTemplate.Any<ParamBase>())
                    {
                        paramBases.AddRange(table2d.AttachDataTemplate);
                    }
                    if (getAllParam && (table2d.TableParams != null) && table2d.TableParams.Any<TableParam>())
                    {
                        // The call passes true, which is the same as getAllParam at this point, so
                        // sub-tables also contribute their row parameters.
                        ICollection<ParamBase> subTableParamBases = GetTableParamBse(table2d.TableParams, true);
                        if ((subTableParamBases != null) && subTableParamBases.Any<ParamBase>())
                        {
                            paramBases.AddRange(subTableParamBases);
                        }
                    }
                }
            }
            return paramBases;
        }

        /// <summary>
        /// For each non-null table, adds data-template parameters, then attached data, then the
        /// parameters of every row when getAllParam is true.
        /// </summary>
        public static ICollection<ParamBase> GetTableParamBse(ICollection<TableParam> tables, bool getAllParam)
        {
            if (tables == null)
                return new List<ParamBase>();

            List<ParamBase> paramBases = new List<ParamBase>();
            foreach (TableParam table in tables)
            {
                if (table != null)
                {
                    List<ParamBase> dataParams = table.DataTemplate.GetParamList();
                    if ((dataParams != null) && dataParams.Any<ParamBase>())
                    {
                        paramBases.AddRange(dataParams);
                    }
                    if ((table.AttachedData != null) && table.AttachedData.Any<ParamBase>())
                    {
                        paramBases.AddRange(table.AttachedData);
                    }
                    if (getAllParam && (table.RowParams != null))
                    {
                        foreach (RowItemParam rowParam in table.RowParams)
                        {
                            List<ParamBase> rowParamBases = rowParam.GetParamList();
                            if ((rowParamBases != null) && rowParamBases.Any<ParamBase>())
                            {
                                paramBases.AddRange(rowParamBases);
                            }
                        }
                    }
                }
            }
            return paramBases;
        }
    }
}
