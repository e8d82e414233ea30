using System;

namespace WELRITO.Config
{
    /// <summary>
    /// Members without values number on from 0, so Range is 1 and DeleteSourceFromTable is 12;
    /// reordering shifts later values.
    /// </summary>
    public enum SetterRuleType
    {
        Normal = 0x00,
        Range, //范围
        Action,//动作
        Remove,//直接移除
        Add,//直接添加
        SourceFormTable,//从表格赋值(定长)
        SourceFormTable2D,//从表格赋值(非定长)
        SetDefault,//设置默认值
        SourceFormTableIndex,//从表格中赋值,只需要Index索引
        AddKey,             //添加主键属性
        ContinueRemove,     //继续移除,直至下一标识
        SourceFormTableByType,  //根据类型参数ID到表格中读取新值(二维表格用，同TYPE值填写，当然可以用默认的了)
        DeleteSourceFromTable, //根据TYPE参数，通过DATA参数进行删除
    }
}
