/*
 * Gathers parameter definitions from a template's parameter stores and looks them up by id.
 * FindParamBasesFromStore flattens a store by picking one source by priority and consulting the
 * database adapter's 2D link data. GetParamBasesFromStore instead merges every table and 2D table
 * and can add nested row and table parameters. The Find and Get lookups then return the first
 * parameter for each requested id from the concatenated stores.
 */
using WELRITO.Data.ProductDataService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.BusinessData
{
    public static class TemplateExtension
    {
        public static ICollection<ParamBase> FindParamBase(this TemplateBase template, ICollection<int> paramIds)
        {
            List<ParamBase> retList = new List<ParamBase>();
            if (template == null)
            {
                return retList;
            }

            // Stores are flattened in ParamStores order, so when two stores hold the same id the
            // earlier store wins.
            List<ParamBase> allParams = new List<ParamBase>();
            template.ParamStores.ForEach(x => allParams.AddRange(FindParamBasesFromStore(x)));

            // Results follow the order of paramIds, ids with no match are skipped, and a repeated
            // id adds the same parameter again. Example: ids {5, 9, 5} with only 5 present yield
            // two entries.
            foreach (var paramid in paramIds)
            {
                var param = allParams.FirstOrDefault(p => p.Id.Equals(paramid));
                if (param != null)
                {
                    retList.Add(param);
                }
            }

            return retList;
        }

        public static ICollection<ParamBase> FindParamBasesFromStore(this ParamStore store)
        {
            List<ParamBase> retList = new List<ParamBase>();
            if (store == null)
            {
                return retList;
            }

            // The store contains template 2D file
            if (store.ProductFiles.Exists(p => p.Table2D != null))
            {
                // Only the first file with a Table2D is used. Its attached parameters come before
                // its data template parameters, and the tables or plain params of other files are
                // ignored.
                var template = store.ProductFiles.FirstOrDefault(p => p.Table2D != null).Table2D;
                retList.AddRange(template.AttachDataTemplate);
                retList.AddRange(template.DataTemplate.GetParamList());
            }
                // The store contains table file ,so add table 2D parameters
            else if (store.ProductFiles.Exists(p => p.Tables != null && p.Tables.Any()))
            {
                List<TableParam> allTables = store.ProductFiles.Where(p => p.Tables != null).SelectMany(p => p.Tables).ToList();

                // Normal table can't contain edit 2D table link data
                foreach (var table in allTables)
                {
                    if (table != null)
                    {
                        // A table whose BlockID appears as a OneDimenBlockId in the shared
                        // database adapter's 2D link data is skipped. The result therefore depends
                        // on that global state at call time.
                        if (!WELRITO.DataBaseService.DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p =>
                           p.OneDimenBlockId == table.BlockID))
                        {
                            retList.AddRange(table.DataTemplate.GetParamList());
                        }
                    }
                }


            }
                // The store contains common param file
            else
            {
                // Reached only when no file has a 2D table or a non-empty table list.
                retList.AddRange(store.ProductFiles.SelectMany(p => p.Params));
                return retList;
            }

            return retList;
        }


        public static ICollection<ParamBase> GetParamBase(this TemplateBase template, ICollection<int> paramIds, bool getAllParam = false)
        {
            var parambases = new List<ParamBase>();
            if (template == null) return parambases;
            // Uses GetParamBasesFromStore, so the set searched can differ from the one
            // FindParamBase searches for the same template.
            template.ParamStores.ForEach(x => parambases.AddRange(GetParamBasesFromStore(x, getAllParam)));

            List<ParamBase> retList = new List<ParamBase>();

            foreach (var paramid in paramIds)
            {
                var param = parambases.FirstOrDefault(p => p.Id == paramid);
                if (param != null)
                {
                    retList.Add(param);
                }
            }

            return retList;
        }

        public static ParamBase GetParamBase(this TemplateBase template, int  paramId, bool getAllParam = false)
        {
            var parambases = new List<ParamBase>();
            // A null template gives null here but an empty list in the collection overload.
            if (template == null) return null;
            template.ParamStores.ForEach(x => parambases.AddRange(GetParamBasesFromStore(x, getAllParam)));

            return parambases.FirstOrDefault(x => x.Id == paramId);
        }

        public static ICollection<ParamBase> GetParamBasesFromStore(this ParamStore store, bool getAllParam)
        {
            if (store == null)
            {
                return new List<ParamBase>();
            }
            List<ParamBase> m_AllParamlist = new List<ParamBase>();
            List<TableParam> m_Tables = new List<TableParam>();
            List<Table2dParam> m_2DTables = new List<Table2dParam>();

            // Unlike FindParamBasesFromStore, this collects the tables of every file and every 2D
            // table that has a DataTemplate, not just the first one.
            foreach (var file in store.ProductFiles)
            {
                if (file.Tables != null && file.Tables.Count > 0)
                {
                    m_Tables.AddRange(file.Tables);
                }
                if (file.Table2D != null && file.Table2D.DataTemplate != null)
                {
                    m_2DTables.Add(file.Table2D);
                }
            }



            // Plain Params are used only when the store has no tables of either kind. Once any
            // table exists, the files' Params are left out.
            if (m_Tables.Count() == 0 && m_2DTables.Count() == 0)
            {
                m_AllParamlist.AddRange(store.ProductFiles.SelectMany(a => a.Params).ToList());

                // Because the parameters from ProductFile, so don't need to filter the Option parameters any more.
                return m_AllParamlist;
            }

            // All ordinary table parameters come first. Each 2D table then adds its data template,
            // then its attached data and, when getAllParam is set, its nested tables.
            var allTableParamOptions = GetTableParamBse(m_Tables, getAllParam);
            if (allTableParamOptions != null && allTableParamOptions.Any())
            {
                m_AllParamlist.AddRange(allTableParamOptions);
            }

            foreach (var threeDtable in m_2DTables)
            {
                if (threeDtable != null)
                {
                    var paramsOptions = threeDtable.DataTemplate.GetParamList();
                    if (paramsOptions != null && paramsOptions.Any())
                    {
                        m_AllParamlist.AddRange(paramsOptions);
                    }


                    if (threeDtable.AttachDataTemplate != null && threeDtable.AttachDataTemplate.Any())
                    {
                        m_AllParamlist.AddRange(threeDtable.AttachDataTemplate);
                    }


                    if (getAllParam)
                    {
                        if (threeDtable.TableParams != null && threeDtable.TableParams.Any())
                        {
                            // Nested tables always include their row parameters, since getAllParam
                            // is already true in this branch.
                            var tablesOptions = GetTableParamBse(threeDtable.TableParams, true);
                            if (tablesOptions != null && tablesOptions.Any())
                            {
                                m_AllParamlist.AddRange(tablesOptions);
                            }
                        }
                    }
                }
            }

            return m_AllParamlist;
        }

        public static ICollection<ParamBase> GetTableParamBse(ICollection<TableParam> tables, bool getAllParam)
        {
            if (tables == null)
            {
                return new List<ParamBase>();
            }
            List<ParamBase> paramBases = new List<ParamBase>();
            foreach (var item in tables)
            {
                if (item != null)
                {
                    // Each table adds its data template parameters, then its attached data, then,
                    // with getAllParam, the parameters of each row in row order. Null tables are
                    // skipped.
                    var itemOptions = item.DataTemplate.GetParamList();
                    if (itemOptions != null && itemOptions.Any())
                    {
                        paramBases.AddRange(itemOptions);
                    }

                    if (item.AttachedData != null && item.AttachedData.Any())
                    {
                        paramBases.AddRange(item.AttachedData);
                    }
                    if (getAllParam)
                    {
                        if (item.RowParams != null)
                        {
                            foreach (var rowOption in item.RowParams)
                            {
                                var rowParamBase = rowOption.GetParamList();
                                if (rowParamBase != null && rowParamBase.Any())
                                {
                                    paramBases.AddRange(rowParamBase);
                                }
                            }
                        }
                    }
                }
            }

            return paramBases;
        }

    }
}
