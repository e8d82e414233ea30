/*
 * Keeps the row limits of several scan tables in line with three count parameters, found at
 * initiative indices 0, 1 and 2, and refuses edits that break those limits. With null arguments it
 * only pushes the current counts into the tables as maximum row counts. With ValueChangedArgs it
 * first checks the sum of the three counts against MaxCount. It then branches on which count was
 * edited: the new value is refused if existing rows already exceed it, and otherwise it becomes
 * the new row limit. A refusal raises a localized message and writes ChangedValue into the edited
 * parameter.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class DRANONOStaticScanDynBGGroupRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Upper bound on the sum of the three counts; for example 20 + 20 + 25 = 65 exceeds it, so
        /// that edit is refused.
        /// </summary>
        private const int MaxCount = 60;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Adp;
        }

        public override int GetLinkType()
        {
            return 4246;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null ||
                !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            // With no arguments, the static scan count becomes the row limit of the passive index
            // 0 and index 2 two-dimensional tables, and the background count becomes the limit of
            // the index 1 table. Control then skips the ValueChangedArgs branch and returns the
            // passive collection.
            if (args == null)
            {
                InitiativeParam scancountProperty =
                    relation.InitiativeParamCollection.Where(x => x.Index == 2).FirstOrDefault();
                ParamBase scancountParamBase = initiativeParamBases.FirstOrDefault(i => i.Id == scancountProperty.ParamId);
                Table2dParam allscangroupTable = BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template)
                        .Table2D;
                // int.Parse throws on text that is not an integer, so the count parameters must
                // hold plain numeric text.
                int maxscancount = int.Parse(scancountParamBase.Value);
                allscangroupTable.SetMaxRow(maxscancount);
                // Each sub-table gets the same limit as the outer table, so every sub-table can
                // hold up to the scan count.
                allscangroupTable.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));

                InitiativeParam bggroupcountProperty =
                    relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
                ParamBase bgcountParamBase = initiativeParamBases.FirstOrDefault(i => i.Id == bggroupcountProperty.ParamId);
                BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).BlockId, template)
                        .Table.SetMaxRow(int.Parse(bgcountParamBase.Value));

                Table2dParam dynscantable = BlockDataFactory.Instance.FindBlockData(
                       relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template)
                       .Table2D;
                dynscantable.SetMaxRow(maxscancount);
                dynscantable.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));
            }

            if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                InitiativeParam bggroupcountProperty =
                    relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
                ParamBase bggroupcount = initiativeParamBases.FirstOrDefault(i => i.Id == bggroupcountProperty.ParamId);
                InitiativeParam dynscangroupcountProperty =
                    relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
                ParamBase dynscangroupcount = initiativeParamBases.FirstOrDefault(i => i.Id == dynscangroupcountProperty.ParamId);
                InitiativeParam scancountProperty =
                     relation.InitiativeParamCollection.Where(x => x.Index == 2).FirstOrDefault();
                ParamBase scancount = initiativeParamBases.FirstOrDefault(i => i.Id == scancountProperty.ParamId);
                // The total check runs before the per-parameter checks, so an edit that breaks the
                // total is refused even when its own table would allow it.
                if (int.Parse(bggroupcount.Value) + int.Parse(dynscangroupcount.Value) + int.Parse(scancount.Value) > MaxCount)
                {
                    ParamBase cvalue = initiativeParamBases.FirstOrDefault(i => i.Id == valueChangedArgs.CurrentParamBase.Id);
                    string message = string.Format(DotNet.Language.LanguagePackage.FindKey("OverTotalGroupsCountLimit"));
                    this.OnMessageHandler(new MessageEventArgs(message));
                    cvalue.Value = valueChangedArgs.ChangedValue;
                    return passivityParamBases;
                }

                // Only the edited parameter is checked: its id is matched against the three count
                // ids, and an id matching none of them changes nothing.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(scancountProperty.ParamId))
                {
                    //如果静态扫描总数被调小以后 需要确保四个扫描组中的各条扫描组的组员个数都不能超过设置的值
                    Table2dParam allscangroupTable = BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template)
                        .Table2D;
                    Table2dParam backdynscangroupTable = BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template)
                        .Table2D;
                    // The flags allvalid and backvalid are set when any sub-table of the index 0
                    // or index 2 table already has more rows than the new count. For example,
                    // lowering the count to 10 while one sub-table holds 12 rows sets a flag.
                    bool allvalid = false;
                    foreach (var tableParam in allscangroupTable.TableParams)
                    {
                        if (tableParam.RowParams.Count > int.Parse(scancount.Value))
                        {
                            allvalid = true;
                            break;
                        }
                    }
                    bool backvalid = false;
                    foreach (var tableParam in backdynscangroupTable.TableParams)
                    {
                        if (tableParam.RowParams.Count > int.Parse(scancount.Value))
                        {
                            backvalid = true;
                            break;
                        }
                    }

                    if (allvalid || backvalid)
                    {
                        //属性恢复初始值
                        string message = string.Format(DotNet.Language.LanguagePackage.FindKey("OverStaticGroupsAssociatedGroupsCountLimit"));
                        this.OnMessageHandler(new MessageEventArgs(message));
                        scancount.Value = valueChangedArgs.ChangedValue;
                    }
                    else
                    {
                        // The new count is applied as the limit of both tables and all their
                        // sub-tables only when every sub-table fits.
                        int maxscancount = int.Parse(scancount.Value);
                        allscangroupTable.SetMaxRow(maxscancount);
                        allscangroupTable.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));
                        backdynscangroupTable.SetMaxRow(maxscancount);
                        backdynscangroupTable.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));
                    }
                }
                else if (valueChangedArgs.CurrentParamBase.Id.Equals(bggroupcountProperty.ParamId))
                {
                    //如果后台扫描组总数被调小以后 需要确保所有后台扫描组的成员个数都不超过设置的值
                    BlockData backscangroupBlockData = BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).BlockId, template);
                    // The background table is one-dimensional, so its own row count is compared
                    // with the new value; for example, 8 rows against a new count of 6 is refused.
                    if (backscangroupBlockData.Table.RowParams.Count > int.Parse(bggroupcount.Value))
                    {
                        //属性恢复初始值
                        string message = string.Format(DotNet.Language.LanguagePackage.FindKey("OverBackGroundGroupsCountLimit"));
                        this.OnMessageHandler(new MessageEventArgs(message));
                        bggroupcount.Value = valueChangedArgs.ChangedValue;
                    }
                    else
                    {
                        backscangroupBlockData.Table.SetMaxRow(int.Parse(bggroupcount.Value));
                    }
                }
                else if (valueChangedArgs.CurrentParamBase.Id.Equals(dynscangroupcountProperty.ParamId))
                {
                    //如果动态扫描组总数被调小以后 需要确保所有动态扫描组的成员个数都不超过设置的值
                    Table2dParam dynscangroupTable = BlockDataFactory.Instance.FindBlockData(
                        relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 6).BlockId, template)
                        .Table2D;
                    int curmaxcnt = int.Parse(dynscangroupcount.Value);
                    // If any sub-table has more rows than the new count, the change is refused;
                    // otherwise the count becomes the limit of the table and of each sub-table.
                    if (dynscangroupTable.TableParams.Any(tb => tb.RowParams.Count > curmaxcnt))
                    {
                        //属性恢复初始值
                        string message = string.Format(DotNet.Language.LanguagePackage.FindKey("OverDynamicScanGroupsCountLimit"));
                        this.OnMessageHandler(new MessageEventArgs(message));
                        dynscangroupcount.Value = valueChangedArgs.ChangedValue;
                    }
                    else
                    {
                        dynscangroupTable.SetMaxRow(curmaxcnt);
                        dynscangroupTable.TableParams.ToList().ForEach(tb => tb.SetMaxRow(curmaxcnt));
                    }
                }
            }
            // Every path except the opening guard ends here, including argument types that are not
            // handled.
            return passivityParamBases;
        }
    }
}
