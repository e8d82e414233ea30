/*
 * Bundles one model number string with its basic params and row param blocks; marked Serializable,
 * and both lists stay null until a caller assigns them.
 */
using System;
using System.Collections.Generic;

namespace DBService.DBData.OtherData
{
    [Serializable]
    public class ModelNumberParamsModel
    {
        /// <summary>
        /// 机型序列
        /// </summary>
        public string ModelNumber { get; set; }
        /// <summary>
        /// 机型序列对应的基本参数
        /// </summary>
        public List<BasicParam> BasicParamDatas { get; set; }
        /// <summary>
        /// 机型序列对应的RowParam参数
        /// </summary>
        public List<RowParamData> RowParamDatas { get; set; }
    }
}
