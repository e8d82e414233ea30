/*
 * Adds missing options to several parameters' value ranges and makes some parameters visible in a
 * template. Each region fetches one block from BlockDataFactory by number for the given template
 * and changes that block's parameters in place, through SetRange or the Visiable flag. Every added
 * option label is chosen by the current language type: Chinese text for "zh-CN", English
 * otherwise. The regions share no data and run one after another.
 */
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using NPOI.SS.Formula;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        private void PureDigitalClose(TemplateBase template)
        {
            #region 数字切换模拟
            var blockData = BlockDataFactory.Instance.FindBlockData(50, template, false);
            int[] lstpid = new int[] { 6105, 6106, 1466, 1461, 6124, 6125, 6126, 6127, 6128, 6129, 6468, 6469 };
            // Only parameters whose Id is listed in lstpid are changed; ids the block lacks are
            // simply not matched.
            var lstparams = blockData.Params.Where(x => lstpid.Contains(x.Id));
            if (lstparams != null && lstparams.Count() > 0)
            {
                foreach (var x in lstparams)
                {
                    // Parameters with no range, or an empty one, are skipped. The range is copied
                    // so that it changes only through SetRange.
                    if (x.CollectionRange == null || x.CollectionRange.Values == null || x.CollectionRange.Values.Count == 0) continue;
                    var values = new Dictionary<string, string>(x.CollectionRange.Values);
                    var oldvalue = x.Value;
                    // Each key is added only when absent, so a second call adds no duplicates and
                    // keeps any label already present.
                    if (!values.ContainsKey("7")) values.Add("7", LanguagePackage.CurrentLanguageType == "zh-CN" ? "扰频" : "Scrambler");
                    if (!values.ContainsKey("9")) values.Add("9", LanguagePackage.CurrentLanguageType == "zh-CN" ? "静噪打开" : "Squelch Open");
                    if (!values.ContainsKey("10")) values.Add("10", LanguagePackage.CurrentLanguageType == "zh-CN" ? "监听" : "Monitor");
                    if (!values.ContainsKey("31")) values.Add("31", LanguagePackage.CurrentLanguageType == "zh-CN" ? "调整静噪级别" : "Adjust Squelch Level");
                    // The product check ignores case, so products starting with "BP51" or "bp51"
                    // both get keys 13 and 14.
                    if (template.Product.ToLower().StartsWith("bp51"))
                    {
                        if (!values.ContainsKey("13")) values.Add("13", LanguagePackage.CurrentLanguageType == "zh-CN" ? "呼叫记录" : "Call Log");
                        if (!values.ContainsKey("14")) values.Add("14", LanguagePackage.CurrentLanguageType == "zh-CN" ? "联系人" : "Contact");
                    }
                    //1.重新排序
                    values = values.OrderBy(kv => Convert.ToInt32(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
                    //2.设置值
                    x.SetRange(values, true);
                }
            }
            #endregion
            #region 数字模式显示
            var bitems = BlockDataFactory.Instance.FindBlockData(904, template, false);
            var disItem = bitems.Params.FirstOrDefault(x => x.Id == 6460);
            var modeItem = bitems.Params.FirstOrDefault(x => x.Id == 6461);
            // The display item is shown only if it is hidden and the product starts with neither
            // "bp56" nor "bp3"; the mode item is shown for every product.
            if (!disItem.Visiable && !template.Product.ToLower().StartsWith("bp56") && !template.Product.ToLower().StartsWith("bp3")) disItem.Visiable = true;
            modeItem.Visiable = true;
            #endregion
            #region 数字频道的模拟选项
            var cblock = BlockDataFactory.Instance.FindBlockData(807, template, false);
            // Every row's 6446 parameter gets option "2". SetRange runs only when the key was
            // added, so rows that already have it are left unchanged.
            foreach (var ri in cblock.Table.RowParams)
            {
                var vitem = ri.GetParamByParamId(6446);
                var values = new Dictionary<string, string>(vitem.CollectionRange.Values);
                var oldvalue = vitem.Value;
                if (!values.ContainsKey("2"))
                {
                    values.Add("2", LanguagePackage.CurrentLanguageType == "zh-CN" ? "模拟" : "Analog");
                    vitem.SetRange(values, true);
                }
            }
            #endregion
            #region 数字HG菜单栏选中
            var hgitem = BlockDataFactory.Instance.FindBlockData(619, template, false);
            // Each cell's attached list gets the same edits, plus the template list, so later rows
            // get them too.
            var hgitemlist = new List<List<ParamBase>>(hgitem.Table2D.TableParams.Select(x => x.AttachedData));//属性集合
            hgitemlist.Add(hgitem.Table2D.AttachDataTemplate);//添加表格下方的栏目
            foreach (var v in hgitemlist)
            {
                var xxx = v.FirstOrDefault(x => x.Id == 1191);//键盘映射
                var oldvalue = xxx.Value;
                var xxxvalues = new Dictionary<string, string>(xxx.CollectionRange.Values);
                if (!xxxvalues.ContainsKey("1"))
                {
                    xxxvalues.Add("1", LanguagePackage.CurrentLanguageType == "zh-CN" ? "模拟" : "Analog");
                    xxx.SetRange(xxxvalues, true);
                }
                // 1187 is shown in every list, whether or not option "1" was added.
                var shutdonw = v.FirstOrDefault(x => x.Id == 1187);//自动关机
                shutdonw.Visiable = true;
            }
            #endregion
        }
    }
}
