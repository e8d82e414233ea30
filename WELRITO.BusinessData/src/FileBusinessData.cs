/*
 * Holds everything read from one import: device details, parameter pages made of groups of
 * parameters, flow tables and 2D tables. The constructor fills each collection with an empty
 * instance so callers can add to them at once. AllParams and AllParamIds rebuild flat views of the
 * page parameters on every read rather than caching them.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一次导入的文件数据
    /// </summary>
    public class FileBusinessData
    {
        public FileBusinessData()
        {
            TerminalData = new TerminalInformation();

            ParamPagesData = new List<ParamPageInformation>();

            TablesData = new List<TableInformation>();

            Table2DsData = new List<Table2DInformation>();
        }

        /// <summary>
        /// 设备相关信息（单例）
        /// </summary>
        public TerminalInformation TerminalData { get; set; }

        /// <summary>
        /// 参数页面数据集合
        /// </summary>
        public List<ParamPageInformation> ParamPagesData { get; set; }

        /// <summary>
        /// 流程表数据集合
        /// </summary>
        public List<TableInformation> TablesData { get; set; }

        /// <summary>
        /// 2维表数据集合
        /// </summary>
        public List<Table2DInformation> Table2DsData { get; set; }

        /// <summary>
        /// 返回所有参数
        /// </summary>
        public List<ParamInformation> AllParams
        {
            get
            {
                // A null page list, which the setter allows, yields an empty list instead of an
                // exception.
                if (this.ParamPagesData == null)
                {
                    return new List<ParamInformation>();
                }

                return ParamPagesData
                    .SelectMany(x => x.GroupData)
                    .SelectMany(x => x.ParamsData)
                    .ToList();
            }
        }

        /// <summary>
        /// 返回所有参数的Id
        /// </summary>
        public List<int> AllParamIds
        {
            get
            {
                // Ids keep the order of AllParams, and duplicates are not removed.
                return this.AllParams.Select(x => x.Id).ToList();
            }
        }
    }
}
