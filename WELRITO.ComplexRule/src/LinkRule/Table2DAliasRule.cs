/*
 * Fills a column in one or more tables with a choice list built from the names of the tables in a
 * 2D table block. It also keeps each row's choice pointing at the same table name after that list
 * changes. The relation entries with index 0 give the source block and the target column, and
 * relation.Mode selects how the keys are numbered. AppliedPassivityBlockRule builds the map once
 * and then sets it on every row of every passive block.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule
{
    public class Table2DAliasRule : ComlpexRuleBase
    {
        /// <summary>
        /// The relation entry index used to pick both the initiative parameter and the passivity
        /// block.
        /// </summary>
        private const int DefaultValue = 0;

        public override int GetLinkType()
        {
            return 5;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.None;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule
            (ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null || relation.InitiativeParamCollection == null || !initiativeParamBases.Any()
                || relation.PassivityBlockCollection == null)
            {
                return null;
            }
            InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == DefaultValue);
            PassivityBlock passivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == DefaultValue);
            

            if (initiativeParam == null || passivityBlock == null)
            {
                return null;
            }
            BlockData initiativeBlock = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);

            if (initiativeBlock == null || initiativeBlock.Table2D == null || initiativeBlock.Table2D.TableParams == null)
            {
                return null;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Modes 0, 1 and 2 each build a map; any other mode leaves it empty, so every row gets
            // an empty choice list.
            if (relation.Mode == 0)
            {
                SetRangeModel_0(dic,initiativeBlock);
            }
            else if (relation.Mode == 1)
            {
                SetRangeModel_1(dic, initiativeBlock);
            }
            else if (relation.Mode == 2)
            {
                SetRangeModel_2(dic, initiativeBlock);
            }
            foreach (BlockData blockData in passivityBlockDatas)
            {
                // Each passed block is looked up again through the factory for the given template,
                // and its rows are updated there.
                BlockData tableData = BlockDataFactory.Instance.FindBlockData(blockData.ID, template);
                for (int i = 0; i < tableData.Table.RowParams.Count; i++)
                {
                    RowItemParam row = tableData.Table.RowParams[i];
                    if (row == null)
                    {
                        continue; 
                    }
                    ParamBase pb = row.GetParamByParamId(passivityBlock.ParamId);
                    if (pb == null)
                    {
                        // A row lacking the target column stops the loop for this block, leaving
                        // the rows after it as they are.
                        break;
                    }

                    // The shown text is kept before the range is replaced. When the stored key then
                    // shows other text (a table moved or was deleted), the value is re-picked by
                    // that text, taking the first key with that name; a renamed table keeps its key.
                    string preValue = pb.UiValue;
                    pb.SetRange(dic);
                    // Example in mode 1: tables "A", "B" and "C" give {"0": None, "1": "A", "2":
                    // "B", "3": "C"}. After "A" is deleted the map is {"0": None, "1": "B", "2":
                    // "C"}, so a row holding "2" now shows "C" instead of "B" and is set to "1".
                    if (pb.UiValue != preValue && dic.ContainsValue(preValue))
                    {
                        string rameValue = dic.FirstOrDefault(x => x.Value == preValue).Key.ToString();
                        pb.SetRamValue(rameValue);
                    }
                }
            }
            // The passed collection is returned as given.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Mode 表格数据 表名
        /// </summary>
        /// <param name="dic"></param>
        private void SetRangeModel_0(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            // Keys are table indexes from 0 with no None entry; tables with empty names get no
            // key, so the keys can have gaps.
            dic.Clear();
            
            for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
            {
	            string name = initiativeBlock.Table2D.TableParams[i].Name;
                //文本等于空时？
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                if (!dic.ContainsKey(i.ToString()))
                {
                    dic.Add(i.ToString(), name);
                }
            }
        }

        
        /// <summary>
        /// Same numbering as mode 0 shifted by one, so key "0" is free for the None entry.
        /// </summary>
        private void SetRangeModel_1(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            dic.Clear();
            dic.Add(0.ToString(), LanguagePackage.FindKey("None"));

              for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
              {
                  string name = initiativeBlock.Table2D.TableParams[i].Name;
                  //文本等于空时？
                  if (string.IsNullOrEmpty(name))
                  {
                      continue;
                  }
                  if (!dic.ContainsKey((i + 1).ToString()))
                  {
                      dic.Add((i + 1).ToString(), name);
                  }
              }
        }

        /// <summary>
        /// Keys start at 1 as in mode 1, but no None entry is added, so key "0" has no text.
        /// </summary>
        private void SetRangeModel_2(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            dic.Clear();
            for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
            {
                string name = initiativeBlock.Table2D.TableParams[i].Name;
                //文本等于空时？
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                if (!dic.ContainsKey((i + 1).ToString()))
                {
                    dic.Add((i + 1).ToString(), name);
                }
            }
        }
    }
}
