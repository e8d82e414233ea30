/*
 * Exported through MEF under the IMenuPlug contract so a host can discover this menu entry. It
 * supplies a localized title, an image path, the order index 1, the page type to open and a flag
 * that always shows the entry. Every value is fixed except the title, which is looked up by key on
 * each read.
 */
using System;
using System.ComponentModel.Composition;
using WELRITO.PlugFrame;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 参数模板菜单插件
    /// </summary>
    [Export(typeof(IMenuPlug))]
    public class TemplateMainMenu : IMenuPlug
    {
        #region IPlug 成员

        /// <summary>
        /// 菜单头
        /// </summary>
        public string MenuName
        {
            // The title is looked up on every get rather than stored, so each read goes back to
            // the language package.
            get { return DotNet.Language.LanguagePackage.FindKey("TemplateMenuName"); }
        }

        /// <summary>
        /// 菜单业务图片
        /// </summary>
        public string MenuImage
        {
            get { return "/image/param.png"; }
        }

        /// <summary>
        /// 菜单顺序索引
        /// </summary>
        public int Index
        {
            get { return 1; }
        }

        /// <summary>
        /// 菜单界面
        /// </summary>
        public Type FrmType
        {
            get { return typeof(TemplatePageView); }
        }

        /// <summary>
        /// 菜单是否显示
        /// </summary>
        public bool IsShow
        {
            get { return true; }
        }
        #endregion
    }
}
