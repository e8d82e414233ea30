/*
 * Builds a DataTable from a TableParam for display. It first adds a localized index column, then
 * columns for the requested parameter ids, an extra CHIndex column for S35 models on block 7, and
 * virtual-parameter columns. After that it fills one row per row item. Hidden rows are kept but
 * numbered -1, and their positions are reported to the caller.
 */
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using DotNet.Language;
using DBService.DBData;

namespace WELRITO.ParamControls
{
   public static class TableParam2DataTable
    {
       /// <summary>
       /// A language key, looked up each time to get the localized title of the index column.
       /// </summary>
       private static string Index = "Index";

        /// <summary>
        /// columnNames holds parameter ids, not titles. Columns follow this list's order, and ids
        /// missing from the table's usable params are skipped. hiddenIndexs is appended to, never
        /// cleared.
        /// </summary>
        public static DataTable ToDataTable(this TableParam table,TemplateBase CurrentTemplate, List<int>  columnNames, ref List<int> hiddenIndexs)
       {
           

           var dataTable = new DataTable();
            string _index= LanguagePackage.FindKey(Index);
            dataTable.Columns.Add(_index);

            List<ParamBase> LstAttachedData = table.GetUsableParams();

            List<ParamBase> lstAttchedDatas = new List<ParamBase>();

            foreach (var paramid in columnNames)
            {
                var attcheData = LstAttachedData.FirstOrDefault(p => p.Id == paramid);
                if (attcheData != null)
                {
                    lstAttchedDatas.Add(attcheData);
                }
            }

            SetDataTableColumns(dataTable, lstAttchedDatas);
            // CHIndex exists only for S35 models on block 7. SetDataTableRow fills it only when
            // the column is present.
            if (ModelNumberHelper.IsS35(CurrentTemplate.ModelNumber))
            {
                if (table.BlockID == 7)
                {
                    dataTable.Columns.Add(LanguagePackage.FindKey("CHIndex"));
                }
            }
            // Virtual columns come after the real ones. A title already used by an earlier column
            // is not added again.
            SetDataTableVirtualColumns(dataTable, table.GetUsableVirtualParams());
           
            SetDataTableFilterRows(dataTable, table, CurrentTemplate, ref hiddenIndexs);
            return dataTable;
        }


        /// <summary>
        /// Numbers every row from 1 and does not treat hidden rows differently.
        /// </summary>
        private static void SetDataTableRows(DataTable dataTable, TableParam table, TemplateBase CurrentTemplate)
        {
            if (table == null || table.RowParams == null || !table.RowParams.Any())
            {
                return;
            }
            int index = 1;
            string _Index = LanguagePackage.FindKey(Index);
            table.RowParams.ToList().ForEach(rowItem =>
            {
                var dataRow = dataTable.NewRow();
                dataRow[_Index] = index++;
                SetDataTableRow(dataRow, rowItem,table, CurrentTemplate);
                dataTable.Rows.Add(dataRow);
            });
        }

        private static void SetDataTableFilterRows(DataTable dataTable, TableParam table, TemplateBase CurrentTemplate, ref List<int> hiddenIndexs)
        {
            if (table == null || table.RowParams == null || !table.RowParams.Any())
            {
                return;
            }
            int index = 1;
            string _index = LanguagePackage.FindKey(Index);
            // Hidden rows are still added, so a DataTable row's position equals its RowParams
            // position. For example, rows hidden, visible, hidden, visible get index -1, 1, -1, 2,
            // and hiddenIndexs receives 0 and 2.
            for (int i = 0; i < table.RowParams.Count; i++)
            {
                var rowItem = table.RowParams[i];
                var dataRow = dataTable.NewRow();
                if (rowItem.IsHidden)
                {
                    dataRow[_index] = -1;
                    hiddenIndexs.Add(i);
                }
                else
                {
                    dataRow[_index] = index++;
                }
                SetDataTableRow(dataRow, rowItem, table, CurrentTemplate);
                dataTable.Rows.Add(dataRow);
            }
        }

        private static void SetDataTableRow(DataRow dataRow, RowItemParam rowItem,TableParam table, TemplateBase CurrentTemplate)
        {
            // Row values are matched to columns by UI title. The first usable param with a
            // column's title fills it, and params whose titles have no column are ignored.
            var usableParams = rowItem.GetParamList();
            usableParams = ParamBaseHelper.GetUsableParams(usableParams);
            if (usableParams != null && usableParams.Any())
            {
                foreach (DataColumn columnName in dataRow.Table.Columns)
                {
                    var param = usableParams.FirstOrDefault(x => ParamBaseHelper.GetUITitle(x).Equals(columnName.ColumnName));
                    if (param != null)
                    {
                        dataRow[columnName] = param.UiValue;
                    }
                }
            }

            if (ModelNumberHelper.IsS35(CurrentTemplate.ModelNumber))
            {
                if(dataRow.Table.Columns.Contains(LanguagePackage.FindKey("CHIndex")))
                {
                    // The CHIndex text joins the table's attached parameter with id 6906 and the
                    // row's parameter with id 135 with a hyphen, so values 2 and 5 give "2-5".
                    var zc_id = table.AttachedData.FirstOrDefault(x => x.Id == 6906);
                    var zc = zc_id.Value;
                    var ap = rowItem.GetParamByParamId(135).Value;
                    dataRow[LanguagePackage.FindKey("CHIndex")] = zc + "-" + ap;
                }
               
            }
          
            SetDataRowVirtualParams(dataRow, rowItem);
        }

        private static void SetDataRowVirtualParams(DataRow dataRow, RowItemParam rowItem)
        {
            if (rowItem.VirtualParams != null && rowItem.VirtualParams.Any())
            {
                foreach (var item in rowItem.VirtualParams)
                {
                    string name = ParamBaseHelper.GetUITitle(item);
                    // Writes the raw Value rather than UiValue, by title, into columns built from
                    // the table's usable virtual params. A row virtual param whose title has no
                    // column makes the DataRow indexer throw.
                    dataRow[name] = ((ParamBase)item).Value;
                }
            }
        }



        private static void SetDataTableVirtualColumns(DataTable dataTable, List<VirtualParam> usableParams)
        {
            // Columns added by name alone are string columns, so index values such as 1 and -1 are
            // stored as text.
            usableParams.ForEach(param => 
            {
               var columnName = ParamBaseHelper.GetUITitle(param);
                if (!dataTable.Columns.Contains(columnName))
                {
                    dataTable.Columns.Add(columnName);
                }
            } );
            
        }

        private static void SetDataTableColumns(DataTable dataTable, List<ParamBase> usableParams)
        {
            if (usableParams != null && usableParams.Any())
            {
                usableParams.ForEach(x =>
                {
                    var columnName = ParamBaseHelper.GetUITitle(x);
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                });
            }
        }

    }
}
