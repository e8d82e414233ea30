/*
 * A named group of parameters, used as a page group, a table header, an attached-parameter group
 * or one table row. Lookups by Id or Name scan ParamsData in order and return the first match,
 * turning any exception into false or null rather than throwing. ValidationItems collects
 * group-level results that ValidationHelper checks alongside each parameter's own result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个组数据
    /// </summary>
    public class ParamGroupInformation : ImportDataBase
    {
        private string _groupName;

        private List<ParamInformation> _paramsData;

        private List<ValidationItem> _validationItems;

        public ParamGroupInformation()
        {
            _groupName = string.Empty;

            _paramsData = new List<ParamInformation>();

            _validationItems = new List<ValidationItem>();
        }

        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
            }
        }

        /// <summary>
        /// 参数数据集合
        /// </summary>
        public List<ParamInformation> ParamsData
        {
            get
            {
                return _paramsData;
            }
            set
            {
                _paramsData = value;
            }
        }

        /// <summary>
        /// Read-only reference to the list created in the constructor; callers add results to it,
        /// but the list itself cannot be replaced.
        /// </summary>
        public List<ValidationItem> ValidationItems
        {
            get
            {
                return _validationItems;
            }
        }

        /// <summary>
        /// 判断是否存在某个Id的参数
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>存在返回true,否则false</returns>
        public bool Exist(int id)
        {
            bool result = false;
            try
            {
                // Exists returns false for an empty list; a null ParamsData, which the setter
                // allows, throws and is caught as false.
                result = this.ParamsData.Exists(p => p.Id == id);
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 判断是否存在某个名字的参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <returns>存在返回true,否则false</returns>
        public bool Exist(string name)
        {
            bool result = false; 
            try
            {
                // string.Equals here is ordinal and case-sensitive, so "Speed" does not match
                // "speed".
                result = this.ParamsData.Exists(p => p.Name.Equals(name));
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 获取某个ID的Param
        /// </summary>
        public ParamInformation GetParamInformation(int id)
        {
            ParamInformation result = null;
            try
            {
                // First throws InvalidOperationException when no Id matches, and the catch turns
                // that into null; with duplicate Ids the earliest parameter wins.
                result = this.ParamsData.First(p => p.Id == id);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 获取某个名称的Param
        /// </summary>
        public ParamInformation GetParamInformation(string name)
        {
            ParamInformation result = null;
            try
            {
                result = this.ParamsData.First(p => p.Name.Equals(name));
            }
            catch
            {
                result = null;
            } 
            return result;
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public ParamGroupInformation DeepClone()
        {
            // The copy starts with an empty ValidationItems list from the constructor, and each
            // parameter is cloned, so edits to the copy leave this group untouched.
            ParamGroupInformation groupDataCopy = new ParamGroupInformation();
            groupDataCopy.GroupName = this.GroupName;
            foreach (ParamInformation param in this.ParamsData)
            {
                groupDataCopy.ParamsData.Add(param.DeepClone());
            }
            return groupDataCopy;
        }
    }
}
