using System.Collections.Generic;

/// <summary>
/// 行定位数据项
/// 包含信息： 源定位参数别名集合
///            目的定位参数别名
/// </summary>
public class RowOrientateItem
{
    /// <summary>
    /// 源定位参数中文别名集合
    /// </summary>
    public List<string> SourceOrientateParamAliasCn { get; set; }
    /// <summary>
    /// 源定位参数英文别名集合
    /// </summary>
    public List<string> SourceOrientateParamAliasEn { get; set; }

    /// <summary>
    /// 目的定位参数中文别名
    /// </summary>
    public string DestOrientateParamAliasCn { get; set; }
    /// <summary>
    /// 目的定位参数英文别名
    /// </summary>
    public string DestOrientateParamAliasEn { get; set; }
}
