/*
 * One flow table: a block Id, a name, groups of attached parameters, a header group and one group
 * per data row, plus table-level validation results. DeepClone can copy the structure alone or the
 * structure together with its rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个流程表格式
    /// </summary>
    public class TableInformation : ImportDataBase
    {
        private List<ValidationItem> _validationItems;

        public TableInformation()
        {
            BlockId = 0;

            Name = string.Empty;

            AttachParams = new List<ParamGroupInformation>();

            TableColumnHeader = new ParamGroupInformation();

            TableData = new List<ParamGroupInformation>();

            _validationItems = new List<ValidationItem>();
        }

        /// <summary>
        /// Block Id
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 表格名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 挂载参数集合
        /// </summary>
        public List<ParamGroupInformation> AttachParams { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        public ParamGroupInformation TableColumnHeader { get; set; }

        /// <summary>
        /// 表数据
        /// </summary>
        public List<ParamGroupInformation> TableData { get; set; }

        public List<ValidationItem> ValidationItems
        {
            get
            {
                return _validationItems;
            }
        }

        public List<ParamInformation> AttachParamInformations
        {
            get
            {
                // Builds a new flat list on every read, in group order; LINQ throws if
                // AttachParams has been set to null.
                return this.AttachParams.SelectMany(x => x.ParamsData).ToList();
            }
        }

        /// <param name="cloneTableData">是否拷贝流程表数据</param>
        public TableInformation DeepClone(bool cloneTableData=true)
        {
            // The header and each attached group are cloned through
            // ParamGroupInformation.DeepClone, so the copy shares no groups or parameters with
            // this table.
            TableInformation tableCopy = new TableInformation();
            tableCopy.BlockId = this.BlockId;
            tableCopy.Name = this.Name; 
            tableCopy.TableColumnHeader = this.TableColumnHeader.DeepClone();
            foreach (ParamGroupInformation paramGroup in this.AttachParams)
            {
                tableCopy.AttachParams.Add(paramGroup.DeepClone());
            }
            //是否拷贝流程表数据
            if (!cloneTableData)
            {
                // Returning here gives a table that has its header and attached parameters but an
                // empty TableData.
                return tableCopy;
            }
            foreach (ParamGroupInformation row in this.TableData)
            {
                // Rows are cloned in order, so row index i in the copy matches row index i here.
                tableCopy.TableData.Add(row.DeepClone());
            }
            tableCopy.HadImportToTemplate = this.HadImportToTemplate;
            return tableCopy;
        }
    }
}
