/*
 * Fills a Table2DInfo from a Table2D. The data is parsed into named tables using binary and text
 * comparers plus the current product's horizontal and vertical names. Each table becomes a
 * TableInfo with unit-suffixed headers and one row per X header value. The previously current
 * table is kept by name when the model is rebuilt. Left and right commands step CurrentTable
 * through TablesData and are enabled only when a neighbouring table exists.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataIntegrityService;
using WELRITO.DataManager;
using WELRITO.DataViewService.Helpers;
using WELRITO.DataViewService.Helpers.TemplateParse;
using WELRITO.DataViewService.Models;
using WELRITO.DataViewService.Models.Message;
using WELRITO.DataViewService.UserControls;
using WELRITO.DataViewService.ViewModels.UserControls;
using System;
using Sharp.Common;
using WELRITO.Framework;

namespace WELRITO.DataViewService.ViewModels
{
    public class Table2DViewModel : BaseViewModel<Table2D, Table2DInfo>
    {
        #region Constructor
        public Table2DViewModel()
        {
            MoveLeftCommand = new RelayCommand(MoveLeft, CanMoveLeft);
            MoveRightCommand = new RelayCommand(MoveRight, CanMoveRight);
        }
        #endregion

        #region Public properties

        public ICommand MoveLeftCommand { get; set; }
        public ICommand MoveRightCommand { get; set; }



        #endregion

        #region private methods
        protected override void InitDatasource(Table2DInfo oldValue, Table2D data)
        {
            // Both names come from the shared product parameters and steer how GetTable lays out
            // the tables.
            string horName = DataGroup.CurrentProductParams.HorName;
            string verName = DataGroup.CurrentProductParams.VerName;

            var doc = data.GetTable(new ParseBinaryCompare(), new ParseTextCompare(), horName, verName);

            foreach (var name in doc.Keys)
            {
                // The name set here is what later matches the previously current table.
                TableInfo tbInfo = new TableInfo {Name = name};


                foreach (XHeaderName xName in doc[name].HeaderNames)
                {
                    // Name and unit are joined with no separator; for example, "Speed" and "(m/s)"
                    // give "Speed(m/s)".
                    tbInfo.TableHeader.Add(xName.Name + xName.Unit);
                }

                tbInfo.TableData = ToParamGroupInfo(doc[name].ParamGroups, tbInfo);
                // Tables are appended to the existing list. Adding items does not go through the
                // TablesData setter, so CurrentTable is not moved to the first table here.
                datasource.TablesData.Add(tbInfo);
            }
            // CurrentTable is only changed here when an earlier Table2DInfo is given.
            if (oldValue != null)
            {
                // This picks the table from the new list whose name matches the previous current
                // table, so it is an item of TablesData.
                var oldTable = oldValue.CurrentTable;
                // If no new table has the old name, CurrentTable becomes null. IndexOf then
                // returns -1, so left is disabled and MoveRight selects table 0.
                datasource.CurrentTable = oldTable == null ? null : datasource.TablesData.FirstOrDefault(tb => tb.Name == oldTable.Name);
            }
            
        }

        private ObservableCollection<ParamGroupInfo> ToParamGroupInfo(ObservableCollection<TableParamGroup> lists, TableInfo tableInfo)
        {
            ObservableCollection<ParamGroupInfo> dataSource = new ObservableCollection<ParamGroupInfo>();
            foreach (var group in lists)
            {
                // Each group yields one row per X header value. Its first parameter, read as a
                // Table2DParam, supplies the default-checked flag for each index.
                var c = group.HeaderXValues.Count();

                var t =  group.XParams.Params.FirstOrDefault() as Table2DParam;
                for (int i = 0; i < c; i++)
                {

                    var paramGroupInfo = new ParamGroupInfo {
                                                                GroupName = group.Name,
                                                                IsLabelParam = group.IsLabelParam, 
                                                                DefaultChecked = t.GetValue(i) == TableParamDefault.Yes
                    };


                    // A lone empty X value names the row after the group alone. Otherwise the name
                    // is group, separator, X value and unit; for example, "P", "10" and "bar" give
                    // "P" + separator + "10bar".
                    if (c == 1 && string.IsNullOrEmpty(group.HeaderXValues[i]))
                    {
                        paramGroupInfo.ParamName = group.Name;
                    }
                    else
                    {
                        paramGroupInfo.ParamName = group.Name + DataViewResource.Separator + group.HeaderXValues[i] + group.HeaderUnit;
                    }

                    // Row i takes a new list of the Y values at the same index, so YHeaderValues
                    // needs at least as many entries as HeaderXValues.
                    paramGroupInfo.Data = group.YHeaderValues[i].ToList();
                    dataSource.Add(paramGroupInfo);
                }
            }


            return dataSource;
        }

        private void MoveLeft()
        {
            // Does nothing when the current table is first or not in the list (index -1).
            if (datasource.TablesData.IndexOf(datasource.CurrentTable) > 0)
            {
                datasource.CurrentTable = datasource.TablesData[datasource.TablesData.IndexOf(datasource.CurrentTable) - 1];
            }
        }

        private void MoveRight()
        {
            // Stops at the last table. From index -1, meaning no current table in the list, it
            // moves to the first.
            if (datasource.TablesData.IndexOf(datasource.CurrentTable) < datasource.TablesData.Count - 1)
            {
               
               
                datasource.CurrentTable = datasource.TablesData[datasource.TablesData.IndexOf(datasource.CurrentTable) + 1];
            }
        }

        private bool CanMoveLeft()
        {
            // Same test as MoveLeft, so the command is enabled only when that move would change
            // the table.
            return datasource.TablesData.IndexOf(datasource.CurrentTable) > 0;
        }

        private bool CanMoveRight()
        {
            // Same test as MoveRight; it is true with no current table as long as at least one
            // table exists.
            return  datasource.TablesData.IndexOf(datasource.CurrentTable) <  (datasource.TablesData.Count - 1);
        }

        #endregion
    }
}
