using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    //添加表格的新的数据条目时获得已经存在的数据中的指定（IDS）的值
    internal delegate List<string> CreatNewIncreseParamValuesHandler(TemplateBase template, ParamBase paramBase, SortedSet<string> usedValues, int addCount, double step = 1);
    //获取一个未曾出现的唯一值（在唯一组合中使用）
    internal delegate string GetNextUniqueParamValueHandler(TemplateBase template, ParamBase param, string startValue, SortedSet<string> usedValues, double step = 1);
    //使一个唯一组合集合中的一个参数的值以从此参数的起始值为开始遍历唯一的值
    internal delegate bool MoveNextUniqueParamsValuesHandler(TemplateBase template, List<SearchItem> searchItems);
}
