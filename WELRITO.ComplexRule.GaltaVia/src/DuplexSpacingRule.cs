/*
 * Holds a fixed table of duplex spacing options indexed by frequency band, and turns one band's
 * row into the option list of the parameters tied to a duplex link for the GDRRU product. The
 * constructor fills the table once. GetUIValue reads a row, and both rule overrides pass its
 * dictionary to SetRange on the passive parameters while keeping each parameter's current value.
 * AppliedPassivityParamRule works on loose parameters and skips the self-link save step;
 * AppliedPassivityBlockRule walks block tables and their rows and acts only on open and paste.
 * GetValue maps a shown text back to its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class DuplexSpacingRule : ComlpexRuleBase
    {
        /// <summary>
        /// Rows are frequency band numbers (0 to 15) and columns (0 to 7) become option keys. A
        /// null cell means the band offers no option at that column, so rows 0–2 and 10–15, left
        /// unset, give an empty option list.
        /// </summary>
        private string[,] _dilexSpacingArray = new string[16, 8];

        public DuplexSpacingRule()
            : base()
        {

            #region Cell的初始化
            // Each row fills only some columns: column 7 holds the localized duplex text in every
            // filled row, column 5 is set only in row 4, and column 6 is never set.
            _dilexSpacingArray[3, 0] = "10";
            _dilexSpacingArray[3, 1] = "36";
            _dilexSpacingArray[3, 2] = "0";
            _dilexSpacingArray[3, 3] = "8";
            _dilexSpacingArray[3, 4] = "18";
            _dilexSpacingArray[3, 7] = LanguagePackage.FindKey("DUXDuplex");


            _dilexSpacingArray[4, 0] = "10";
            _dilexSpacingArray[4, 1] = "7";
            _dilexSpacingArray[4, 2] = "0";
            _dilexSpacingArray[4, 3] = "8";
            _dilexSpacingArray[4, 4] = "5";
            _dilexSpacingArray[4, 5] = "9.5";
            _dilexSpacingArray[4, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[5, 0] = "10";
            _dilexSpacingArray[5, 2] = "0";
            _dilexSpacingArray[5, 7] = LanguagePackage.FindKey("DUXDuplex");


            _dilexSpacingArray[6, 0] = "10";
            _dilexSpacingArray[6, 2] = "0";
            _dilexSpacingArray[6, 4] = "30";
            _dilexSpacingArray[6, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[7, 2] = "0";
            _dilexSpacingArray[7, 4] = "30";
            _dilexSpacingArray[7, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[8, 1] = "45";
            _dilexSpacingArray[8, 2] = "0";
            _dilexSpacingArray[8, 3] = "18";
            _dilexSpacingArray[8, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[9, 1] = "45";
            _dilexSpacingArray[9, 2] = "0";
            _dilexSpacingArray[9, 3] = "18";
            _dilexSpacingArray[9, 4] = "39";
            _dilexSpacingArray[9, 7] = LanguagePackage.FindKey("DUXDuplex");
            #endregion
        }
        /// <summary>
        /// 获取业务关系类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return (int)LinkType.G2OMC_LINKRULE_DUPLEXSPACING;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GDRRU;
        }

        /// <summary>
        /// 载波关系应用于关联参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Nothing is done, and null is returned, when any input is missing or either
            // collection is empty.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                initiativeParamBases.Any()==false|| passivityParamBases.Any()==false)
            {
                return null;
            }

            if(args!=null)
            {
                // The self-link save step leaves the ranges as they are, while a null args goes on
                // like any other source.
                if (args.Source == UpdateSource.UpdateSource_Init_SaveSelfLink) return null;
            }

            // Only the first initiative parameter is read, and its value selects the band row; for
            // example, a value of "4" selects row 4.
            int duplexType = Convert.ToInt32(initiativeParamBases.FirstOrDefault().Value);

            IDictionary<string, string> uivalue = GetUIValue(duplexType);

            // SetRange replaces the option list, then the earlier value is written back so the
            // parameter keeps its value under the new list. The flag passed here is true, while
            // the block path passes false.
            passivityParamBases.ToList().ForEach(x =>
            {
                string value = x.Value;
                x.SetRange(uivalue, true);
                x.Value = value;
            });

            return passivityParamBases;
        }

        /// <summary>
        /// 双工间隔二次计算
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                 initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }
            if (args != null)
            {
                // With args present, only the open and paste steps go on; a null args runs the
                // rule anyway.
                if (args.Source != UpdateSource.UpdateSource_Init_Open && args.Source != UpdateSource.UpdateSource_Init_Paste) return null;
            }
            //主动参数
            var duplexParam = initiativeParamBases.FirstOrDefault();
            passivityBlockDatas.ToList().ForEach(x =>
            {
                if(x!=null&&x.Table!=null)
                {
                    // Collects the passive parameter ids configured for this table's block; the
                    // query is lazy and is re-run for each Contains call below.
                    var paramId = relation.PassivityBlockCollection.Where(a=>a.BlockId==x.Table.BlockID).Select(a=>a.ParamId);
                    // In the table template, the parameter with the initiative id supplies the
                    // band, and the first template parameter whose id is listed for this block
                    // takes the new options. If either is missing, UpdatePassivityParamBase does
                    // nothing.
                    var passivtParam = x.Table.DataTemplate.GetParamList()
                        .Where(b=>b.Id==duplexParam.Id).FirstOrDefault();

                    var c = x.Table.DataTemplate.GetParamList()
                        .Where(b => paramId.Contains(b.Id)).FirstOrDefault();
                    UpdatePassivityParamBase(passivtParam, c);

                    // Each row repeats the same pairing on its own parameter list, so every row's
                    // passive parameter gets the options for that row's own band value.
                    x.Table.RowParams.ToList().ForEach(a =>
                    {
                        var p1 = a.GetParamList().Where(b => b.Id == duplexParam.Id).FirstOrDefault();
                        var p2 = a.GetParamList().Where(b => paramId.Contains(b.Id)).FirstOrDefault();
                        UpdatePassivityParamBase(p1, p2);
                    });
                }
            });
            return passivityBlockDatas;
        }

        /// <summary>
        /// 更新覆盖参数
        /// </summary>
        /// <param name="initiativeparamBase">数据源参数</param>
        /// <param name="passivityparamBase">目标参数</param>
        private void UpdatePassivityParamBase(ParamBase initiativeparamBase, ParamBase passivityparamBase)
        {
            // If either parameter is missing, everything is left unchanged.
            if(initiativeparamBase==null||passivityparamBase == null)
            {
                return;
            }
            // Convert.ToInt32 turns a null value into 0 and throws on non-numeric text; a result
            // outside 0 to 15 makes GetUIValue throw IndexOutOfRangeException.
            int duplexType = Convert.ToInt32(initiativeparamBase.Value);
            IDictionary<string, string> uivalue = GetUIValue(duplexType);
            string value = passivityparamBase.Value;
            passivityparamBase.SetRange(uivalue, false);
            passivityparamBase.Value = value;
        }



        /// <summary>
        /// 更新UI上的值
        /// </summary>
        /// <param name="freqBand"></param>
        /// <returns></returns>
        public IDictionary<string, string> GetUIValue(int freqBand)
        {
            IDictionary<string, string> keys = new Dictionary<string, string>();
            // Walks columns 0 to 7 of the band's row and adds one entry per filled cell, keyed by
            // the column number. For band 4 this gives "0"→"10", "1"→"7", "2"→"0", "3"→"8",
            // "4"→"5", "5"→"9.5" and "7"→ the duplex text.
            for (int index = _dilexSpacingArray.GetLowerBound(1); index <= _dilexSpacingArray.GetUpperBound(1); index++)
            {
                string value = _dilexSpacingArray[freqBand, index];
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // A cell whose text already appears under an earlier column is skipped, so the
                    // first column with a given text wins. Column 7 gets a fresh lookup of the
                    // duplex text rather than the stored cell.
                    if(!keys.ContainsKey(index.ToString())&&!keys.Values.Contains(value))
                    {
                        if (index == 7)
                        {
                            keys.Add(index.ToString(), LanguagePackage.FindKey("DUXDuplex"));
                            continue;
                        }
                       
                        keys.Add(index.ToString(), _dilexSpacingArray[freqBand, index].ToString());
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// 根据频带信息得到双工间隔的UI显示值
        /// </summary>
        public int GetValue(int freqBand, string uiValue)
        {
            // Returns the first column whose cell equals uiValue; for example, GetValue(4, "9.5")
            // gives 5. It returns 0 both for a match in column 0 and for no match at all, and a
            // null uiValue throws.
            int value = 0;
            for (int index = _dilexSpacingArray.GetLowerBound(1); index <= _dilexSpacingArray.GetUpperBound(1); index++)
            {
                if (uiValue.Equals(_dilexSpacingArray[freqBand, index]))
                {
                    value = index;
                    break;
                }
            }
            return value;
        }

        

        
    }
}
