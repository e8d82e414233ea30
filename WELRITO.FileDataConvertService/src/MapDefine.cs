using System.Collections.Generic;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 新旧文件之间的映射关系
    /// </summary>
    public abstract class MapBase
    {
        //中文参数名或者参数组名或者表名
        public List<string> AliasCn { get; set; }

        //英文参数名或者参数组名或者表名
        public List<string> AliasEn { get; set; }
        
        //目标中文参数名或者参数组名或者表名 
        public string DestAliasCn { get; set; }

        //目标英文参数名或者参数组名或者表名
        public string DestAliasEn { get; set; }
    }

    /// <summary>
    /// 新旧文件之间参数和参数组的映射关系
    /// </summary>
    public abstract class ParamMapBase : MapBase
    {
        //参数值映射
        public ParamValueMapBase ParamValueMap { get; set; }
    }
}
