/*
 * Two serializable data holders: a parameter row with an integer id, two name strings and a string
 * value, and a range value string paired with an integer version number.
 */
using System;
using System.Runtime.CompilerServices;
using DBService.Common;
using DBService.Services;

namespace DBService.DBData.OtherData
{
    [Serializable]
    public class RowParamModel
    {
        public int Id { get; set; }

        public string Name_cn { get; set; }

        public string Name_en { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public string Value { get; set; }
    }

    [Serializable]
    public class ParamRangeModel
    {
        public string RangeValue { set; get; }
        public int DifVersion { set; get; }
    }
}
