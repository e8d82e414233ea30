using System.ComponentModel.Composition;
using DotNet.Log4Net;
using System;
namespace WELRITO.PlugFrame
{
    /// <summary>
    /// 菜单插件接口
    /// </summary>
    public interface IMenuPlug
    {
        /// <summary>
        /// 菜单名称
        /// </summary>
        string MenuName { get;}
        /// <summary>
        /// 菜单图片
        /// </summary>
        string MenuImage { get;}
        /// <summary>
        /// 菜单序号
        /// </summary>
        int Index { get;}

        /// <summary>
        /// 菜单是否显示
        /// </summary>
        bool IsShow { get; }

        /// <summary>
        /// 菜单窗体类型
        /// </summary>
        Type FrmType { get;}
    }
}
