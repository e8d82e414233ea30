/*
 * Fills the passive column of a row table with a drop-down range built from the names of the
 * tables in a 2D table block. The initiative 2D block supplies the names, and relation.Mode picks
 * how they are keyed. Every passive block's rows get the same range through SetRange. When the new
 * range shows different text for a row's stored key, the row is moved to the key whose text
 * matches what it showed before, so a choice survives renumbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;
using WELRITO.DBService.Common.EnumsDefine;
using DotNet.Language;
using WELRITO.DBServices;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    ///Table2D 别名联动
    /// </summary>
    public class Table2DAliasRule : ComlpexRuleBase
    {
        /// <summary>
        /// Index used to pick the first initiative and passive entries of the relation, and also
        /// the key of the "None" choice in mode 1.
        /// </summary>
        private const int DefaultValue = 0;

        public override int GetLinkType()
        {
            return 5;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }


        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null ||
                relation.InitiativeParamCollection == null || !initiativeParamBases.Any() ||
                relation.PassivityBlockCollection == null)
            {
                return null;
            }
            // Only the entries at index 0 are used; any others in the relation are ignored here.
            InitiativeParam initiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == DefaultValue);
            PassivityBlock passivity = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == DefaultValue);

            if (initiative == null || passivity == null)
            {
                return null;
            }

            BlockData initiativeBlock = BlockDataFactory.Instance.FindBlockData(initiative.BlockId, template);
            if (initiativeBlock == null || initiativeBlock.Table2D == null || initiativeBlock.Table2D.TableParams == null)
            {
                return null;
            }

            var dic = new Dictionary<string, string>();
            // Key schemes for tables named "A", "" and "C": mode 0 gives 0→A, 2→C; mode 1 gives
            // 0→None, 1→A, 3→C; mode 2 gives 1→A, 3→C. Keys follow list position, so an unnamed
            // table leaves a gap, and any other mode leaves the range empty.
            switch (relation.Mode)
            {
                case 0:
                    SetRangeModel_0(dic, initiativeBlock);
                    break;
                case 1:
                    SetRangeModel_1(dic, initiativeBlock);
                    break;
                case 2:
                    SetRangeModel_2(dic, initiativeBlock);
                    break;
            }

            foreach (var passivityBlock in passivityBlockDatas)
            {
                // Each passive block is resolved by ID within the template before its rows are
                // edited.
                var passivityData = BlockDataFactory.Instance.FindBlockData(passivityBlock.ID, template);
                for (int i = 0; i < passivityData.Table.RowParams.Count; i++)
                {
                    var row = passivityData.Table.RowParams[i];
                    if (row != null)
                    {
                        var column = row.GetParamByParamId(passivity.ParamId);
                        if (column == null)
                        {
                            // A row without the passive column stops the scan of this block, so
                            // the later rows of that block are left unchanged.
                            break;
                        }
                        // The shown text is remembered so the choice can be found again under its
                        // new key; a renamed choice keeps its stored key.
                        var preValue = column.UiValue;//切换Mode记录当前值是否在枚举值范围内（下拉菜单会情况）
                        // SetRange can change the text shown for the same stored key, and the
                        // comparison below detects exactly that.
                        column.SetRange(dic);
                        if (column.UiValue != preValue)
                        {
                            // If the stored key now shows other text, the old text is looked up by
                            // name. If it was deleted, the column keeps whatever SetRange left it with.
                            var keyString = dic.FirstOrDefault(x => x.Value == preValue).Key;
                            if (keyString != null)
                            {
                                column.SetRamValue(keyString);
                            }
                        }
                    }
                }

            }

            // Returns the input blocks; the range changes were made on the block data found
            // through BlockDataFactory.
            return passivityBlockDatas;
        }

        /// <summary>
        /// 设置一维表格名字的范围(0模式下)
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="initiativeBlock"></param>
        private void SetRangeModel_0(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            // Mode 0 keys each named table by its zero-based position in TableParams.
            dic.Clear();
            for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
            {
                string name = initiativeBlock.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dic.ContainsKey(i.ToString()))
                    {
                        dic.Add(i.ToString(), name);
                    }
                }
            }
        }

        /// <summary>
        /// 设置一维表格名字的范围(1模式下)
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="initiativeBlock"></param>
        private void SetRangeModel_1(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            dic.Clear();
            // Key 0 is reserved for the localized "None" entry, so table names start at key 1 and
            // the table at position i gets key i+1.
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
            {
                string name = initiativeBlock.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dic.ContainsKey((i + 1).ToString()))
                    {
                        dic.Add((i + 1).ToString(), name);
                    }
                }
            }
        }

        /// <summary>
        /// 设置一维表格名字的范围(2模式下)
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="initiativeBlock"></param>
        private void SetRangeModel_2(Dictionary<string, string> dic, BlockData initiativeBlock)
        {
            // Uses the same one-based keys as mode 1 but has no "None" entry, so key 0 is not a
            // valid choice.
            dic.Clear();
            for (int i = 0; i < initiativeBlock.Table2D.TableParams.Count; i++)
            {
                string name = initiativeBlock.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dic.ContainsKey((i + 1).ToString()))
                    {
                        dic.Add((i + 1).ToString(), name);
                    }
                }
            }
        }
    }
}
