/*
 * Keeps three group counts and their dependent tables in step for DRANONO templates. Initiative
 * indexes are background count (0), dynamic-scan count (1) and static-scan count (2). Passive
 * indexes 0 and 2 are static-scan 2D tables, 1 is the background table and 6 is the dynamic-scan
 * 2D table. With null args, as for a new task, it sets table row limits from the current counts.
 * On a value change it first checks that the three counts sum to at most MaxCount, then resizes
 * only the tables tied to the changed count, refusing when existing rows would exceed the new
 * limit.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Link rule for DRANONO products that keeps the background, dynamic-scan and static-scan group
    /// counts within MaxCount in total and sizes the dependent tables to those counts.
    /// </summary>
    public class DRANONOStaticScanDynBGGroupRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Upper bound on the background, dynamic-scan and static-scan counts together. For
        /// example, 20 + 20 + 21 = 61 is refused.
        /// </summary>
        private const int MaxCount = 60;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4246;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A template is required here because every branch resolves block data through it.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            // Null args is treated as initialization. The count values must parse as integers, or
            // int.Parse throws.
            if (args == null)
            {
                //新建任务给2个表的默认值和最大行数赋值
                var scancount = relation.InitiativeParamCollection.Where(x => x.Index == 2).FirstOrDefault();//静态扫描 组 数量 
                var scancountParam = initiativeParamBases.FirstOrDefault(i => i.Id == scancount.ParamId);
                var ssjd = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0);
                var cdsblocTb_Table2d = BlockDataFactory.Instance.FindBlockData(ssjd.BlockId, template, false).Table2D;
                var maxscancount = int.Parse(scancountParam.Value);
                // The 2D table and each of its inner tables get the same limit, so every inner
                // table is capped at the static-scan count.
                cdsblocTb_Table2d.SetMaxRow(maxscancount);
                cdsblocTb_Table2d.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));

                var bggroupcount = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();//后台 数量 
                var bggroupcountParam = initiativeParamBases.FirstOrDefault(i => i.Id == bggroupcount.ParamId);
                var gsscg = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1);
                var gsscgblocTb = BlockDataFactory.Instance.FindBlockData(gsscg.BlockId, template, false);
                // The background table is a plain table, so one SetMaxRow call covers it.
                gsscgblocTb.Table.SetMaxRow(int.Parse(bggroupcountParam.Value));

                var sskr = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2);
                var sskrblocTb_Table2d = BlockDataFactory.Instance.FindBlockData(sskr.BlockId, template, false).Table2D;
                // Only passive indexes 0, 1 and 2 are sized here. The dynamic-scan table at index
                // 6 gets its limit only when its own count changes.
                sskrblocTb_Table2d.SetMaxRow(maxscancount);
                sskrblocTb_Table2d.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));
            }
            else if (args is ValueChangedArgs)
            {
                var valueChangedArgs = args as ValueChangedArgs;

                //静态扫描、关联后台组、动态扫描groupcount之和不能超过60
                {
                    //获取触发修改的原始参数值  
                    var bggroupcount = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();//后台 数量 
                    var bgcount = initiativeParamBases.FirstOrDefault(i => i.Id == bggroupcount.ParamId);
                    var dynscangroupcount = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();//动态扫描 数量 
                    var dscount = initiativeParamBases.FirstOrDefault(i => i.Id == dynscangroupcount.ParamId);
                    var scancount = relation.InitiativeParamCollection.Where(x => x.Index == 2).FirstOrDefault();//静态扫描 组 数量 
                    var sscount = initiativeParamBases.FirstOrDefault(i => i.Id == scancount.ParamId);

                    //后台数量+动态扫描数量+静态扫描数量>最大数量
                    if (int.Parse(bgcount.Value) + int.Parse(dscount.Value) + int.Parse(sscount.Value) > MaxCount)
                    {
                        var neweParam = initiativeParamBases.FirstOrDefault(i => i.Id == valueChangedArgs.CurrentParamBase.Id);
                        var ovkey = string.Format(LanguagePackage.FindKey("OverTotalGroupsCountLimit"));
                        OnMessageHandler(new MessageEventArgs(ovkey, MessageTypeEnum.WarnMsg));
                        // The changed parameter is given ChangedValue from the args, and the
                        // method returns before any table limit is touched.
                        neweParam.Value = valueChangedArgs.ChangedValue;
                        return passivityParamBases;
                    }




                    // Each branch compares the changed parameter's id with one count parameter. A
                    // change to any other initiative parameter only goes through the sum check.
                    if (valueChangedArgs.CurrentParamBase.Id.Equals(scancount.ParamId)) //修改了静态扫描组 数量，就要修改 静态扫描相关的2个表的最大行数
                    {
                        var ssjd = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0);
                        var cdsblocTb_Table2d = BlockDataFactory.Instance.FindBlockData(ssjd.BlockId, template, false).Table2D;
                        var sskr = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 2);
                        var sskrblocTb_Table2d = BlockDataFactory.Instance.FindBlockData(sskr.BlockId, template, false).Table2D;


                        var isOverLimitCountSSJD = false;

                        // A single inner table with more rows than the new count marks the
                        // static-scan tables as over limit, for example 7 rows against a new count
                        // of 5.
                        foreach (var tp in cdsblocTb_Table2d.TableParams)
                        {
                            if (tp.RowParams.Count > int.Parse(sscount.Value))
                            {
                                isOverLimitCountSSJD = true;
                                break;
                            }
                        }
                        var isOverLimitCountSSKR = false;
                        foreach (var tp in sskrblocTb_Table2d.TableParams)
                        {
                            if (tp.RowParams.Count > int.Parse(sscount.Value))
                            {
                                isOverLimitCountSSKR = true;
                                break;
                            }
                        }

                        if (isOverLimitCountSSJD || isOverLimitCountSSKR)
                        {
                            var ovkey = string.Format(LanguagePackage.FindKey("OverStaticGroupsAssociatedGroupsCountLimit"));
                            OnMessageHandler(new MessageEventArgs(ovkey, MessageTypeEnum.WarnMsg));
                            // When either static-scan 2D table is over, neither table's limits
                            // change and the count is given ChangedValue.
                            sscount.Value = valueChangedArgs.ChangedValue;
                        }
                        else
                        {
                            var maxscancount = int.Parse(sscount.Value);
                            // Both static-scan 2D tables share the same limit, which is applied to
                            // each inner table as well.
                            cdsblocTb_Table2d.SetMaxRow(maxscancount);
                            cdsblocTb_Table2d.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));

                            sskrblocTb_Table2d.SetMaxRow(maxscancount);
                            sskrblocTb_Table2d.TableParams.ToList().ForEach(tb => tb.SetMaxRow(maxscancount));
                        }

                    }
                    else if (valueChangedArgs.CurrentParamBase.Id.Equals(bggroupcount.ParamId)) //修改了后台组 数量，就要修改 后台组相关的表的最大行数,动态扫描不需要
                    {
                        var bggsscg = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1);
                        var bggsscgblocTb = BlockDataFactory.Instance.FindBlockData(bggsscg.BlockId, template, false).Table;


                        // Rows already present must fit the new background count. For 8 rows and a
                        // new count of 6, the warning is shown and no limit is set.
                        if (bggsscgblocTb.RowParams.Count > int.Parse(bgcount.Value))
                        {
                            var ovkey = string.Format(LanguagePackage.FindKey("OverBackGroundGroupsCountLimit"));
                            OnMessageHandler(new MessageEventArgs(ovkey, MessageTypeEnum.WarnMsg));
                            bgcount.Value = valueChangedArgs.ChangedValue;
                        }
                        else
                        {
                            bggsscgblocTb.SetMaxRow(int.Parse(bgcount.Value));
                        }

                    }
                    else if (valueChangedArgs.CurrentParamBase.Id.Equals(dynscangroupcount.ParamId)) //修改了动态扫描 数量，就要修改 动态扫描相关的表的最大行数
                    {
                        var dslzjr = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 6);
                        var dslzjrblocTb_Table2d = BlockDataFactory.Instance.FindBlockData(dslzjr.BlockId, template, false).Table2D;

                        var curmaxcnt = int.Parse(dscount.Value);
                        // Same rule as the static-scan case, but checked over the single
                        // dynamic-scan 2D table at passive index 6.
                        if (dslzjrblocTb_Table2d.TableParams.Any(tb => tb.RowParams.Count > curmaxcnt))
                        {
                            var ovkey = string.Format(LanguagePackage.FindKey("OverDynamicScanGroupsCountLimit"));
                            OnMessageHandler(new MessageEventArgs(ovkey, MessageTypeEnum.WarnMsg));
                            dscount.Value = valueChangedArgs.ChangedValue;
                        }
                        else
                        {
                            dslzjrblocTb_Table2d.SetMaxRow(curmaxcnt);
                            dslzjrblocTb_Table2d.TableParams.ToList().ForEach(tb => tb.SetMaxRow(curmaxcnt));
                        }
                    }
                }


            }
            // Every path past the initial checks returns the passive collection reference
            // unchanged. All effects are on table limits and initiative values.
            return passivityParamBases;
        }
    }

}
