/*
 * For link type 2026 on XPT products, this rule keeps selection parameters that point at a table
 * by 1-based position in step with that table list. Each selection's dropdown is rebuilt as "0"
 * for None plus one entry per table. When tables are deleted, batch-deleted or moved, the stored
 * position is shifted or reset so it names the same table as before. AppliedPassivityParamRule
 * handles the single parameter _dynamicScanListParamId against block _scanGroupListBlockId.
 * AppliedPassivityBlockRule handles the template and row parameters of block _subGroupBlockId
 * against both list blocks. Both route through UpdateParam, and GetInt parses the stored position.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 应用于联系人管理-动态扫描名单的复杂规则。
    /// </summary>
    class ScanGroupListChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 动态扫描名单参数。
        /// </summary>
        readonly int _dynamicScanListParamId = 2123;
        /// <summary>
        /// 扫描组名单参数。
        /// </summary>
        readonly int _scanGroupListParamId = 3735;
        /// <summary>
        /// 手动和自动漫游名单参数。
        /// </summary>
        readonly int _homeGroupListParamId = 5995;
        /// <summary>
        /// 子表块。
        /// </summary>
        readonly int _subGroupBlockId = 545;
        /// <summary>
        /// 扫描组名单块。
        /// </summary>
        readonly int _scanGroupListBlockId = 786;
        /// <summary>
        /// 配置名单块。
        /// </summary>
        readonly int _homeGroupListBlockId = 890;

        /// <summary>
        /// 规则类型。
        /// </summary>
        /// <returns>规则类型。</returns>
        public override int GetLinkType()
        {
            return 2026;
        }

        /// <summary>
        /// 产品类型。
        /// </summary>
        /// <returns>产品类型。</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }

        /// <summary>
        /// 应用于被改变参数的复杂规则。
        /// </summary>
        /// <param name="initiativeParamBases">改变源参数集合。</param>
        /// <param name="passivityParamBases">被改变目标参数集合。</param>
        /// <param name="relation">复杂关系。</param>
        /// <param name="args">源参数列表。</param>
        /// <param name="template">模板。</param>
        /// <returns>目标参数改变之后的集合。</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // A null args means a full refresh; otherwise only table add, delete, batch delete,
            // move and copy events go on, and every other change leaves the parameters untouched.
            if (args != null && UpdateSource.DeleteTableParam != args.Source &&
                UpdateSource.DeleteBatchTableParam != args.Source && UpdateSource.AddTableParam != args.Source &&
                UpdateSource.MoveTable2DParam != args.Source && UpdateSource.CopyTableParam != args.Source)
            {
                return null;
            }

            // The rule applies only when some initiative parameter comes from the
            // _scanGroupListBlockId block.
            if (!relation.InitiativeParamCollection.Any(p => p.BlockId.Equals(_scanGroupListBlockId)))
            {
                return null;
            }

            if (!passivityParamBases.Any(p => p.Id.Equals(_dynamicScanListParamId)))
            {
                return null;
            }
            
            ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(p => p.Id.Equals(_dynamicScanListParamId));
            BlockData initiativeParamBlockData = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);

            if (initiativeParamBlockData == null)
            {
                return null;
            }

            // UpdateParam returns false for a missing parameter or table set, for a None choice,
            // or for a non-positive value; the range may already have been rebuilt, but the
            // parameter is not reported as changed.
            if (UpdateParam(passivityParamBase, initiativeParamBlockData.Table2D.TableParams, args) == false)
            {
                return null;
            }

            return new List<ParamBase> { passivityParamBase };
        }

        /// <summary>
        /// 应用于被改变块的复杂规则。
        /// </summary>
        /// <param name="initiativeParamBases">改变源参数集合。</param>
        /// <param name="passivityBlockDatas">被改变目标块集合。</param>
        /// <param name="relation">复杂关系。</param>
        /// <param name="args">源参数列表。</param>
        /// <param name="template">模板。</param>
        /// <returns>目标块改变之后的集合。</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Same event filter as in AppliedPassivityParamRule, so both entry points react to the
            // same set of sources.
            if (args != null && UpdateSource.DeleteTableParam != args.Source &&
                UpdateSource.DeleteBatchTableParam != args.Source && UpdateSource.AddTableParam != args.Source &&
                UpdateSource.MoveTable2DParam != args.Source && UpdateSource.CopyTableParam != args.Source)
            {
                return null;
            }

            if (!relation.InitiativeParamCollection.Any(p => p.BlockId.Equals(_scanGroupListBlockId)))
            {
                return null;
            }
            
            BlockData initiativeParamBlockData = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);
            if (initiativeParamBlockData == null)
            {
                return null;
            }

            // Both list blocks must be present, because each one feeds a different selection
            // column of the sub block.
            BlockData hlInitiativeParamBlockData = BlockDataFactory.Instance.FindBlockData(_homeGroupListBlockId, template, false);
            if (hlInitiativeParamBlockData == null)
            {
                return null;
            }

            BlockData passivityBlockData = null;

            // Only the _subGroupBlockId block is handled; its instance is fetched again from the
            // factory by ID and may differ from the one passed in.
            foreach (var blockData in passivityBlockDatas)
            {
                if (blockData.ID.Equals(_subGroupBlockId))
                {
                    passivityBlockData = BlockDataFactory.Instance.FindBlockData(blockData.ID, template, false);
                    break;
                }
            }

            if (passivityBlockData == null)
            {
                return null;
            }
            // Pairs each list block with the template parameter whose choices name that block's
            // tables: _scanGroupListBlockId with _scanGroupListParamId, and _homeGroupListBlockId
            // with _homeGroupListParamId.
            Dictionary<BlockData,ParamBase> paramBases = new Dictionary<BlockData,ParamBase>();
            paramBases.Add(initiativeParamBlockData,passivityBlockData.Table2D.DataTemplate.GetParamByParamId(_scanGroupListParamId));
            paramBases.Add(hlInitiativeParamBlockData, passivityBlockData.Table2D.DataTemplate.GetParamByParamId(_homeGroupListParamId));
            foreach (var paramBase in paramBases)
            {
                ParamBase tempParamBase=paramBase.Value;
                BlockData tempInitiativeParamBlockData=paramBase.Key;
                // A missing template parameter ends the rule with null, even if an earlier pair
                // was already updated.
                if (tempParamBase == null)
                {
                    return null;
                }
                
                // Args pass on only when their block is this pair's list block, so deleting or
                // moving a table in one list shifts only the choices into that list; choices into
                // the other list just get a range refresh. A null args stays null.
                BaseSourceArgs blockArgs = args == null || args.GetBlockId() == tempInitiativeParamBlockData.ID ? args : null;
                // The template parameter is updated first, and then every row's parameter with the
                // same id is updated the same way.
                UpdateParam(tempParamBase, tempInitiativeParamBlockData.Table2D.TableParams, blockArgs);

                foreach (var table in passivityBlockData.Table2D.TableParams)
                {
                    foreach (var itemTable in table.RowParams)
                    {
                        ParamBase itemParamBase = itemTable.GetParamByParamId(tempParamBase.Id);
                        // Rows that lack the parameter are skipped.
                        if (itemParamBase != null)
                        {
                            UpdateParam(itemParamBase, tempInitiativeParamBlockData.Table2D.TableParams, blockArgs);
                        }
                    }
                }
            }

            // The sub block is reported as changed whenever both pairs were processed, whether or
            // not any value moved.
            return new List<BlockData> { passivityBlockData };
        }

        /// <summary>
        /// 更新动态扫描名单框的下拉列表。
        /// </summary>
        /// <param name="param">被改变的目标参数。</param>
        /// <param name="tables">扫描组名单数据集。</param>
        /// <param name="args">源参数列表。</param>
        /// <returns>true:正常更新,false:更新异常。</returns>
        private bool UpdateParam(ParamBase param, System.Collections.ObjectModel.ObservableCollection<TableParam> tables, BaseSourceArgs args)
        {
            if (param==null || tables == null)
            {
                return false;
            }
           
            // Keys are 1-based table positions as strings, with "0" kept for None; for example,
            // tables named X and Y give {"0": None, "1": X, "2": Y}.
            Dictionary<string,string> dics = new Dictionary<string,string>();
            dics.Add("0",LanguagePackage.FindKey("None"));
            for (int i=0;i<tables.Count;i++)
            {
                if (!dics.ContainsKey((i + 1).ToString()))
                {
                    dics.Add((i + 1).ToString(),tables[i].Name);
                }
            }

            param.SetRange(dics,true);
            
            // A None choice needs no remapping.
            if(param.Value.Equals("0"))
            {
                return false;
            }

            // A value that does not parse falls back to 0 and is treated like None.
            int index=GetInt(param.Value,0);
            
            if (index <= 0)
            {
                return false;
            }

           
            // With no args, only the range refresh was needed and the stored position is kept.
            if (args == null)
            {
                return true;
            }
            else
            {
                if (UpdateSource.DeleteTableParam == args.Source)
                {
                    DeleteTableArgs args1 = args as DeleteTableArgs;
                    // The stored value is 1-based and DeletedIndex is 0-based, hence the minus
                    // one. Deleting the chosen table resets the choice to None, and deleting an
                    // earlier one moves it down by one: value 3 with DeletedIndex 0 becomes 2.
                    // Deleting a later table leaves it unchanged.
                    int deleteIndex = index - 1;
                    if (deleteIndex.Equals(args1.DeletedIndex))
                    {
                        param.SetRamValue("0", false);
                    }
                    else if (deleteIndex > args1.DeletedIndex)
                    {
                        param.SetRamValue((index-1).ToString(), false);
                    }
                }
                else if (UpdateSource.DeleteBatchTableParam == args.Source)
                {
                    BatchDeleteTableArgs args1 = args as BatchDeleteTableArgs;
                    // A deleted table matches the choice when its index plus one equals it, and a
                    // match resets the choice to None. Otherwise the choice drops by the number of
                    // deleted indexes below it. For example, with value 4 and deleted {0,1}, the
                    // result is 2.
                    int count = args1.DeletedIndexs.Count(p => (p + 1).Equals(index));
                    if (count > 0)
                    {
                        param.SetRamValue("0", false);
                    }
                    else
                    {
                        int deleteIndex = index - 1;
                        int temp = args1.DeletedIndexs.Count(p => p < deleteIndex);
                        // When no deleted index lies below the choice, the value is left as it is.
                        if (0 < temp)
                        {
                            param.SetRamValue((index - temp).ToString(), false);
                        }
                    }
                    
                }
                else if (UpdateSource.MoveTable2DParam == args.Source)
                {
                    Table2DMoveArgs args1 = args as Table2DMoveArgs;
                    // currentIndex is the moved table's position in tables, and PreviousPos is its
                    // position before the move; both are 0-based.
                    int currentIndex = tables.IndexOf(args1.CurrentTable);
                    int dynamicScanGroupListIndex = index - 1;
                    // If the chosen table itself moved, the choice follows it: PreviousPos 1 and
                    // currentIndex 3 turn value 2 into 4.
                    if (dynamicScanGroupListIndex.Equals(args1.PreviousPos))
                    {
                        param.SetRamValue((currentIndex + 1).ToString(), false);
                    }
                    else if (args1.PreviousPos > dynamicScanGroupListIndex && currentIndex <= dynamicScanGroupListIndex)
                    {
                        param.SetRamValue((index + 1).ToString(), false);
                    }
                    else if (args1.PreviousPos < dynamicScanGroupListIndex && currentIndex >= dynamicScanGroupListIndex)
                    {
                        param.SetRamValue((index - 1).ToString(), false);
                    }
                }
            }
            // Add and copy events also end here with the value unchanged, because new tables are
            // not counted in this remapping.
            return true;
        }

        /// <summary>
        /// 根据value得到int整型数值。
        /// </summary>
        /// <param name="value">int参数值。</param>
        /// <param name="defaultValue">默认值。</param>
        /// <returns>转换之后值。</returns>
        private int GetInt(string value, int defaultValue)
        {
            // TryParse returns false for null or non-numeric text and sets res to 0 in that case,
            // so defaultValue is returned from the success check instead.
            int res = defaultValue;
            bool success = false;
            try
            {
                success = Int32.TryParse(value, out res);
            }
            catch { }
            if (!success)
            {
                return defaultValue;
            }
            return res;
        }
    }
}
