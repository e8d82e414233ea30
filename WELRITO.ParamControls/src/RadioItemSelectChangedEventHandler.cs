using System;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 实现该事件的应用所需要提供的事件接口
    /// </summary>
    /// <param name="sender">产生Item框架</param>
    /// <param name="parent">父（被选择的）Item</param>
    /// <param name="e"></param>
    public delegate void RadioItemSelectChangedEventHandler(object sender, object parent, EventArgs e);
}
