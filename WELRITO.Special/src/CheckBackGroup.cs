/*
 * Checks whether background groups just appended to a table still leave each related group list
 * with at least one entry of its own, and undoes the addition if they do not. Each public method
 * first collects the background group value of every row in the passed table. It then runs
 * independent limit checks, each of which looks up its own block through BlockDataFactory for the
 * same template and strips the collected values from that block's ID list. A check fails only when
 * nothing is left, and a missing block counts as a pass. CheckBackGroup reads Value across three
 * blocks, while CheckBackGroup_MPT reads UiValue across two.
 */
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Special
{
    public class CheckBackGroup
    {
        /// <summary>
        /// Block IDs go to FindBlockData and parameter IDs go to GetParamByParamId.
        /// SubGroupBlockId, GroupCall and HomeGroupList name blocks; the others name columns inside
        /// rows.
        /// </summary>
        const int SubGroupBlockId = 545;
        const int SubGroupContactId = 277;
        const int SubGroupTypeId = 278;
        const int BackGroupId = 1171;
        const int GroupCall = 547;
        const int GroupCallID = 291;
        const int HomeGroupList = 890;
        const int HomeGroupID = 5993;
        /// <summary>
        /// 检查背景组是否可以添加
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="table">背景组表</param>
        /// <param name="addCount">新添数量</param>
        /// <param name="blockId">blockId</param>
        /// <returns></returns>
        public static SpecialResult CheckBackGroupCanAdd(TemplateBase template, TableParam table, int addCount, int blockId)
        {
            SpecialResult result = new SpecialResult();
            // The list includes the rows just appended, so every check sees the table as it would
            // be after the addition.
            List<string> BackGroup_Ids = table.RowParams.Select(x => x.GetParamByParamId(BackGroupId).Value).ToList();
            string msg = string.Empty;
            // All three checks run before any decision, so one failure does not skip the others.
            bool issubgroupCanadd = SubGroupLimit_CanAdd(template, SubGroupBlockId, SubGroupTypeId, SubGroupContactId, BackGroup_Ids);
            bool isGroupCallCanadd = GroupCallLimit_CanAdd(template, BackGroup_Ids);
            bool isHomeCallCanadd = HomeGroupListLimit_CanAdd(template, BackGroup_Ids);
            if (!issubgroupCanadd || !isGroupCallCanadd || !isHomeCallCanadd)
            {
                // Removes addCount rows from the end of the table, which are taken to be the new
                // ones; for example, 5 rows with addCount 2 leave 3.
                for (int i = 1; i <= addCount; i++)
                {
                    table.RowParams.Remove(table.RowParams.LastOrDefault());
                }

                result.IsSucesses = false;
                // Only one message is reported, in priority order: the subgroup limit first, then
                // group call, then home group list.
                if (!issubgroupCanadd)
                {
                    msg = LanguagePackage.FindKey("AddBackGroupMsg");
                }
                else if (!isGroupCallCanadd)
                {
                    msg = LanguagePackage.FindKey("GroupCallLimit_AddBackGroup");
                }
                else if (!isHomeCallCanadd)
                {
                    msg = LanguagePackage.FindKey("HomeGroupListLimit_AddBackGroup");
                }
                result.Msg = msg;
                return result;
            }

            result.IsSucesses = true;
            return result;
        }

        /// <summary>
        /// Returns false when every group call ID in the block's one-dimensional table also appears
        /// among the background group IDs. For example, block IDs {"1","2"} with background {"1"}
        /// leave "2" and pass, while background {"1","2"} fails. An empty block table also fails,
        /// because nothing remains.
        /// </summary>
        private static bool GroupCallLimit_CanAdd(TemplateBase template, List<string> BackGroup_Ids)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(GroupCall, template);
            bool falg = true;

            // With no group call block or table there is nothing to protect, so adding is allowed.
            if (null == blockData || null == blockData.Table)
            {
                return falg;
            }
            List<string> backGroups = blockData.Table.RowParams.Select(x => x.GetParamByParamId(GroupCallID).Value).ToList();
            backGroups.RemoveAll(x => BackGroup_Ids.Contains(x));
            if (!backGroups.Any())
            {
                falg = false;
            }
            return falg;
        }

        /// <summary>
        /// Applies the same remaining-entry test to every table of a two-dimensional block. If any
        /// single table is fully covered, or empty, the result is false; the loop keeps running,
        /// but the result cannot return to true.
        /// </summary>
        private static bool HomeGroupListLimit_CanAdd(TemplateBase template, List<string> BackGroup_Ids)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(HomeGroupList, template);
            bool falg = true;

            if (null == blockData || null == blockData.Table2D)
            {
                return falg;
            }
            foreach (TableParam table in blockData.Table2D.TableParams)
            {
                List<string> backGroups = table.RowParams.Select(x => x.GetParamByParamId(HomeGroupID).Value).ToList();
                backGroups.RemoveAll(x => BackGroup_Ids.Contains(x));
                if (!backGroups.Any())
                {
                    falg = false;
                }
            }
            return falg;
        }

        /// <summary>
        /// Only tables in which every row has type "1" are examined; a table containing any other
        /// type is skipped. The first examined table whose contact values are all covered by the
        /// background group IDs ends the loop with false.
        /// </summary>
        private static bool SubGroupLimit_CanAdd(TemplateBase template, int subGroupBlockId, int SubGroupTypeId, int SubGroupContactId, List<string> BackGroup_Ids)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(subGroupBlockId, template);

            bool falg = true;
            if (null == blockData)
            {
                return falg;
            }

            // The type column is compared as a string, so the integer 1 is turned into the text it
            // is stored as.
            string groupTypeStr = 1.ToString();

            foreach (TableParam table in blockData.Table2D.TableParams)
            {
                // A table with no rows has no non-type-1 rows, so it is not skipped; it then
                // yields an empty contact list and fails the check.
                var groups = table.RowParams.Where(x => x.GetParamByParamId(SubGroupTypeId).Value != groupTypeStr);
                if (null != groups && groups.Any())
                {
                    continue;
                }

                List<string> backGroups = table.RowParams.Where(x => x.GetParamByParamId(SubGroupTypeId).Value == groupTypeStr).Select(x => x.GetParamByParamId(SubGroupContactId).Value).ToList();
                backGroups.RemoveAll(x => BackGroup_Ids.Contains(x));
                if (!backGroups.Any())
                {
                    falg = false;
                    break;
                }
            }
            return falg;
        }
    }
    /// <summary>
    /// Same validate-then-roll-back flow as CheckBackGroup, but for a different set of blocks. It
    /// compares display values (UiValue) instead of Value, and has no home group list check.
    /// </summary>
    public class CheckBackGroup_MPT
    {
        const int SubGroupBlockId = 722;
        const int SubGroupContactId = 2964;
        const int SubGroupTypeId = 2965;
        const int BackGroupId = 2976;
        const int MPTGroupCallBlockId = 724;
        const int MPTGroupCallID = 2974;

        public static SpecialResult CheckBackGroupCanAdd(TemplateBase template, TableParam table, int addCount, int blockId)
        {
            SpecialResult result = new SpecialResult();
            string msg = string.Empty;
            // UiValue is used here, so the group call and subgroup checks below must also compare
            // UiValue for the strings to match.
            List<string> BackGroup_Ids = table.RowParams.Select(x => x.GetParamByParamId(BackGroupId).UiValue).ToList();
            bool issubgroupCanadd = SubGroupLimit_CanAdd(template, SubGroupBlockId, SubGroupTypeId, SubGroupContactId, BackGroup_Ids);
            bool isGroupCallCanadd = GroupCallLimit_CanAdd(template, BackGroup_Ids);
            if (!issubgroupCanadd || !isGroupCallCanadd)
            {
                for (int i = 1; i <= addCount; i++)
                {
                    table.RowParams.Remove(table.RowParams.LastOrDefault());
                }
                result.IsSucesses = false;
                // A plain else is enough: reaching this branch with the subgroup check passing
                // means the group call check failed.
                if (!issubgroupCanadd)
                {
                    msg = LanguagePackage.FindKey("AddBackGroupMsg");
                }
                else
                {
                    msg = LanguagePackage.FindKey("GroupCallLimit_AddBackGroup");
                }
                result.Msg = msg;
                return result;
            }

            result.IsSucesses = true;
            return result;
        }

        /// <summary>
        /// Fails when every MPT group call display value is among the background group values, or
        /// when the block table is empty. A missing block or table passes.
        /// </summary>
        private static bool GroupCallLimit_CanAdd(TemplateBase template, List<string> BackGroup_Ids)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(MPTGroupCallBlockId, template);
            bool falg = true;

            if (null == blockData || null == blockData.Table)
            {
                return falg;
            }
            List<string> backGroups = blockData.Table.RowParams.Select(x => x.GetParamByParamId(MPTGroupCallID).UiValue).ToList();
            backGroups.RemoveAll(x => BackGroup_Ids.Contains(x));
            if (!backGroups.Any())
            {
                falg = false;
            }
            return falg;
        }
        /// <summary>
        /// Same rule as the subgroup check in CheckBackGroup, except that tables yielding no
        /// contacts are skipped instead of failing. The row type is still read from Value, while
        /// the contacts are read as UiValue to match removeIds.
        /// </summary>
        private static bool SubGroupLimit_CanAdd(TemplateBase template, int subGroupBlockId, int SubGroupTypeId, int SubGroupContactId, List<string> removeIds)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(subGroupBlockId, template);

            bool falg = true;
            if (null == blockData)
            {
                return falg;
            }

            string groupTypeStr = 1.ToString();

            foreach (TableParam table in blockData.Table2D.TableParams)
            {
                var groups = table.RowParams.Where(x => x.GetParamByParamId(SubGroupTypeId).Value != groupTypeStr);
                if (null != groups && groups.Any())
                {
                    continue;
                }

                List<string> backGroups = table.RowParams.Where(x => x.GetParamByParamId(SubGroupTypeId).Value == groupTypeStr).Select(x => x.GetParamByParamId(SubGroupContactId).UiValue).ToList();
                // This skip keeps an empty all-type-1 table from failing the check.
                if (!backGroups.Any())
                {
                    continue;
                }

                backGroups.RemoveAll(x => removeIds.Contains(x));
                if (!backGroups.Any())
                {
                    falg = false;
                    break;
                }
            }
            return falg;
        }
    }
}
