/*
 * Holds the data read from or written to a workbook: key/value blocks grouped by sheet name, and
 * lists of table blocks. AddBasicDataModel is the single path for appending a block under a sheet
 * name, and InsertPages feeds pager entries through it in order. Merge builds a model with new
 * containers, but the block objects inside are shared with its two inputs.
 */
namespace WELRITO.Office
{
    using System.Collections.Generic;
    using System.Data;

    public class DataModel
    {
        /// <summary>
        /// Maps a sheet name to that sheet's key/value blocks in the order they were added. A null
        /// list is replaced with an empty one before anything is appended.
        /// </summary>
        public Dictionary<string, List<BasicDataModel>> BasicDataModels;
        public List<TableDataModel> TableDataModels;
        public List<Table2dDataModel> Table2dDataModels;

        public DataModel()
        {
            this.BasicDataModels = new Dictionary<string, List<Office.BasicDataModel>>();
            this.TableDataModels = new List<TableDataModel>();
            this.Table2dDataModels = new List<Table2dDataModel>();
        }
        /// <summary>
        /// A null list is ignored. Pagers with the same sheet name end up in one list, in pager
        /// order.
        /// </summary>
        public void InsertPages(List<BasicDataModelPager> pageinfo)
        {
            if (pageinfo == null)
            {
                return;
            }


            foreach (var pager in pageinfo)
            {
                this.AddBasicDataModel(pager.SheetName, pager.Model);
            }

        }

        /// <summary>
        /// Tables from data1 come before those from data2. The per-sheet lists are merged through
        /// copies, so appending data2's blocks never changes data1's lists.
        /// </summary>
        public static DataModel Merge(DataModel data1, DataModel data2)
        {
            var result = new DataModel();
            result.TableDataModels.AddRange(data1.TableDataModels);
            result.Table2dDataModels.AddRange(data1.Table2dDataModels);
            result.BasicDataModels = MergeDictionary(data1.BasicDataModels, data2.BasicDataModels);
            result.TableDataModels.AddRange(data2.TableDataModels);
            result.Table2dDataModels.AddRange(data2.Table2dDataModels);
            return result;
        }

        public void AddBasicDataModel(string sheetName, BasicDataModel dic)
        {
            if (this.BasicDataModels.ContainsKey(sheetName))
            {
                if (this.BasicDataModels[sheetName] == null)
                {
                    this.BasicDataModels[sheetName] = new List<BasicDataModel>();
                }

                this.BasicDataModels[sheetName].Add(dic);
            }
            else
            {
                this.BasicDataModels.Add(sheetName, new List<BasicDataModel> { dic });
            }
        }

        /// <summary>
        /// Starts from a copy of dic1 and appends dic2's list only under keys that dic1 already
        /// has. A null dic1 yields an empty dictionary whatever dic2 holds.
        /// </summary>
        private static Dictionary<string, List<BasicDataModel>> MergeDictionary(Dictionary<string, List<BasicDataModel>> dic1, Dictionary<string, List<BasicDataModel>> dic2)
        {
            if (dic1 == null)
            {
                return new Dictionary<string, List<BasicDataModel>>();
            }

            if (dic2 == null)
            {
                return CopyDictionary(dic1);
            }

            var result = CopyDictionary(dic1);
            foreach (var keyValueItem in dic2)
            {
                if (result.ContainsKey(keyValueItem.Key))
                {
                    if (result[keyValueItem.Key] == null)
                    {
                        result[keyValueItem.Key] = new List<BasicDataModel>();
                    }
                    result[keyValueItem.Key].AddRange(keyValueItem.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Each list is copied into a new list and the key comparer is kept, so a later AddRange on
        /// the copy leaves the source lists as they were. The BasicDataModel objects themselves are
        /// shared.
        /// </summary>
        private static Dictionary<string, List<BasicDataModel>> CopyDictionary(Dictionary<string, List<BasicDataModel>> source)
        {
            var copy = new Dictionary<string, List<BasicDataModel>>(source.Comparer);
            foreach (var item in source)
            {
                copy.Add(item.Key, item.Value == null ? null : new List<BasicDataModel>(item.Value));
            }

            return copy;
        }
    }
    /// <summary>
    /// One block: an optional heading in Node followed by key/value pairs. The reader fills Node
    /// from a one-cell row and ParamInfo from two-cell rows.
    /// </summary>
    public class BasicDataModel
    {
        public string Node;
        public Dictionary<string, string> ParamInfo;
        public BasicDataModel()
        {
            this.ParamInfo = new Dictionary<string, string>();
        }
    }
    /// <summary>
    /// A table block: key/value rows written above it, and the DataTable whose column names form
    /// its header row.
    /// </summary>
    public class TableDataModel
    {
        public TableDataModel()
        {
            this.BasicData = new List<BasicDataModel>();
            this.Table = new DataTable();
        }
        public List<BasicDataModel> BasicData { get; set; }
        public DataTable Table { get; set; }
    }
    public class Table2dDataModel
    {
        public Table2dDataModel()
        {
            this.BasicData = new List<BasicDataModel>();
            this.Table = new DataTable();
        }
        public List<BasicDataModel> BasicData { get; set; }
        public DataTable Table { get; set; }
    }
}
