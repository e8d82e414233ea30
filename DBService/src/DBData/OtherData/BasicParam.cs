using System;
using System.Collections.Generic;

namespace DBService.DBData.OtherData
{
    /// <summary>
    /// 该块的基本参数免安装
    /// </summary>
    [Serializable]
    public class BasicParam
    {
        /// <summary>
        /// These two lists exist from construction and cannot be replaced from outside, because
        /// their setters are private. Callers fill them with Add or AddRange.
        /// </summary>
        public BasicParam()
        {
            // ConverterHelper relies on these lists being non-null when it calls AddRange.
            RangeIxsanix = new  List<ParamRangeModel>();
            RangeCns = new List<ParamRangeModel>();
        }
        /// <summary>
        /// 参数ID
        /// </summary>
        public int Id { set; get; }

        /// <summary>
        /// 英文别名
        /// </summary>
        public string AliasEn { set; get; }

        /// <summary>
        /// 中文别名
        /// </summary>
        public string AliasCn { set; get; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Len { set; get; }

        /// <summary>
        /// 英文取值范围
        /// </summary>
        public List<ParamRangeModel> RangeIxsanix { get ; private set; }

        /// <summary>
        /// 中文取值范围
        /// </summary>
        public List<ParamRangeModel> RangeCns { get; private set; }

        /// <summary>
        /// 删除标志
        /// </summary>
        public int DeleteFlag { set; get; }

        /// <summary>
        /// 块类型
        /// </summary>
        public int ParamType { set; get; }

        /// <summary>
        /// 默认值英文
        /// </summary>
        public string DefaultValueEn { set; get; }

        /// <summary>
        /// 默认值中文
        /// </summary>
        public string DefaultValueCn { set; get; }

        /// <summary>
        /// 可见
        /// </summary>
        public int Visible { set; get; }

        /// <summary>
        /// 参数单位
        /// </summary>
        public string ParamUnit { set; get; }

        /// <summary>
        /// 中文参数单位
        /// </summary>
        public string ParamUnitCn { set; get; }

        /// <summary>
        /// 计量单位类型
        /// </summary>
        public int DataUnitType { set; get; }

        /// <summary>
        /// 在该块中的索引
        /// </summary>
        public int Index { set; get; }

        /// <summary>
        /// 在该块的UI布局索引
        /// </summary>
        public int UIindex { set; get; }


    }
}
