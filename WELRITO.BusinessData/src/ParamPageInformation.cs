/*
 * One fixed parameter page: a page name and its groups of parameters, with a lookup that searches
 * every group on the page.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述参数固定页面的每页数据
    /// </summary>
    public class ParamPageInformation : ImportDataBase
    {
        /// <summary>
        /// 页面名
        /// </summary>
        public string PageName
        {
            get
            {
                return _pageName;
            }
            set
            {
                _pageName = value;
            }
        }

        /// <summary>
        /// 组参数数据
        /// </summary>
        public List<ParamGroupInformation> GroupData
        {
            get
            {
                return _groupData;
            }
            set
            {
                _groupData = value;
            }
        }
        
        private string _pageName;

        private List<ParamGroupInformation> _groupData;


        public ParamPageInformation()
        {
            _pageName = string.Empty;

            _groupData = new List<ParamGroupInformation>();
            
        }

        /// <summary>
        /// 获取某个Id的参数信息
        /// </summary>
        public ParamInformation GetParamInformationById(int id)
        {
            // Groups are flattened in list order, and the first parameter with the Id is returned,
            // or null when none matches; for example, Id 5 present in both the first and second
            // group yields the first group's parameter.
            return GroupData.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == id);
        }
    }
}
