/*
 * Keeps a 16-by-8 table of spacing options and uses it to rebuild the option lists of passive
 * parameters whenever the first initiative parameter selects a row. Only rows 3 to 9 are filled,
 * in the constructor. The other rows stay null, so they yield no options. Both apply methods read
 * the initiative value as a row index and pass that row's options, from GetUIValue, to SetRange.
 * They then put back the passive parameter's previous value. The parameter-level path updates
 * every passive parameter. The block path updates each block's template parameter and then each of
 * its rows. GetValue maps a displayed text back to its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class DuplexSpacingRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取关联类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4001;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// Only rows 3 to 9 get entries, and even those leave some columns unset. Column 7 of each
        /// filled row holds the localized duplex text, looked up once here when the rule is
        /// created.
        /// </summary>
        public DuplexSpacingRule()
        {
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
        }

        /// <summary>
        /// A row is chosen by the integer initiative value and a column index becomes the option
        /// key. Null cells produce no option, so sparse rows give short option lists.
        /// </summary>
        string[,] _dilexSpacingArray = new string[16, 8];
        /// <summary>  
        /// 应用规则  至 被动参数项。  
        /// </summary>  
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // If any input is missing or empty, null is returned and nothing is changed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            if (args != null)
            {              
                if (args.Source == UpdateSource.ParamModify )  // 如果是规则自动改变的，则不再起作用
                {
                    return null;
                }
            }

            ParamBase pb = initiativeParamBases.FirstOrDefault();
            // Convert.ToInt32 throws on a non-numeric string. The result must lie in 0 to 15, or
            // GetUIValue throws IndexOutOfRangeException when it indexes the table.
            int i = Convert.ToInt32(pb.Value);

            IDictionary<string, string> values = GetUIValue(i);
            passivityParamBases.ToList().ForEach(x =>
            {
                string valueTemp = x.Value;
                // Saving and restoring Value around SetRange keeps the parameter's current
                // selection while its option list is replaced.
                x.SetRange(values, true); x.Value = valueTemp;
            });

            return passivityParamBases;
        }

        /// <summary>  
        /// 应用规则 至 被动方的参数块。    
        /// </summary>  
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The same guard as the parameter path: missing or empty input returns null with no
            // change.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }
            if (args!=null)
            {
                // With non-null args, block updates proceed only for block-visible or block-enable
                // sources.
                if (args.Source != UpdateSource.BlockVisible && args.Source != UpdateSource.BlockEnable)
                {
                    return null;
                }
            }

            // Only the Id of the first initiative parameter is used. Each block's own copy of that
            // parameter, found by Id, provides the row index.
            ParamBase duplexParamBase = initiativeParamBases.FirstOrDefault();  //关联主控参数

            passivityBlockDatas.ToList().ForEach(x => 
            {
                ParamBase initiativeTemp;
                List<int> passivityIdTemps;
                // Null blocks and blocks without a Table are skipped.
                if (x!=null && x.Table != null)
                {
                    initiativeTemp = x.Table.DataTemplate.GetParamList().Where(param => param.Id == duplexParamBase.Id).FirstOrDefault();  // 主控参数。
                    // Only the passive entries whose BlockId matches this block count. This gives
                    // the parameter Ids that the rule controls inside this block.
                    passivityIdTemps = relation.PassivityBlockCollection.Where(a => a.BlockId == x.Table.BlockID).Select(a => a.ParamId).ToList();
                    // Only the first template parameter whose Id is in that list is updated.
                    ParamBase passivityParamBase = x.Table.DataTemplate.GetParamList().Where(param => passivityIdTemps.Contains(param.Id)).FirstOrDefault(); // 被动参数 
                    UpdatePassivityParamBase(initiativeTemp, passivityParamBase);
                    // Each row holds its own copies of the parameters. The same update is repeated
                    // per row, using that row's initiative value, so rows can get different option
                    // lists.
                    x.Table.RowParams.ToList().ForEach(a => {
                        ParamBase initiativeParamBase = (a.GetParamList()).Where(b => b.Id == duplexParamBase.Id).FirstOrDefault();
                        ParamBase rowPassivityParamBase = a.GetParamList().Where(b => passivityIdTemps.Contains(b.Id)).FirstOrDefault();
                        UpdatePassivityParamBase(initiativeParamBase, rowPassivityParamBase);
                    });
                }
            });
            return passivityBlockDatas;
        }

        /// <summary>
        /// Returns without change when either parameter is missing, so a block or row that lacks
        /// one of them is left alone. The value is saved and restored as in the parameter path, but
        /// SetRange gets false here.
        /// </summary>
        private void UpdatePassivityParamBase(ParamBase initiativeparamBase, ParamBase passivityparamBase)
        {
            if (initiativeparamBase == null || passivityparamBase == null)
            {
                return;
            }

            int i = Convert.ToInt32(initiativeparamBase.Value);
            IDictionary<string, string> values = GetUIValue(i);
            string valueTemp = passivityparamBase.Value;
            passivityparamBase.SetRange(values,false);
            passivityparamBase.Value = valueTemp;
        }

        public IDictionary<string, string> GetUIValue(int freqBand)
        {
            IDictionary<string, string> dicts = new Dictionary<string, string>();

            // Walks columns 0 to 7 of the selected row.
            for(int i = _dilexSpacingArray.GetLowerBound(1); i <= _dilexSpacingArray.GetUpperBound(1) ; i++)
            {
                string value = _dilexSpacingArray[freqBand, i];
                // Blank cells are skipped, and so is any value equal to one already kept. For row
                // 3 the result is keys "0","1","2","3","4","7" with values "10","36","0","8","18"
                // and the duplex text. For row 5 it is only "0","2" and "7".
                if (string.IsNullOrWhiteSpace(value) == false && dicts.ContainsKey(i.ToString()) == false && dicts.Values.Contains(value)==false)
                {
                    // Column 7 is looked up again from the language package rather than read from
                    // the table.
                    if (i== 7)
                    {
                        dicts.Add(i.ToString(), LanguagePackage.FindKey("DUXDuplex"));
                    }
                    else
                    {
                        dicts.Add(i.ToString(), _dilexSpacingArray[freqBand, i].ToString());
                    }

                }
            }
            return dicts;
        }


        /// <summary>
        /// Reverse lookup that returns the first column whose cell equals uiValue. For example
        /// GetValue(4, "9.5") returns 5. A text that is not found also gives 0, the same as a match
        /// in column 0. The row must be 0 to 15, and uiValue must not be null, since Equals is
        /// called on it.
        /// </summary>
        public int GetValue(int freqBand, string uiValue)
        {
            int value = 0;
            for (int i = _dilexSpacingArray.GetLowerBound(1); i <= _dilexSpacingArray.GetUpperBound(1); i++)
            {
                if (uiValue.Equals(_dilexSpacingArray[freqBand, i]))
                {
                    value = i;
                    break;
                }
            }
            return value;
        }

    }
}
