namespace WELRITO.ParamControls
{
    /// <summary>
    /// 元素模式
    /// </summary>
    public enum ElementMode
    {
        //未定义
        None,
        //普通
        Normal,
        //设置标识和文本两部分
        MarkText,
        //图片+文本
        ContainImage,
        //单一元素：仅当前元素可设置，隐藏相关的
        SingleElement,
        //附属参数：当前元素的设置与否对父类参数元素值没有影响
        AttachElement
    }
}
