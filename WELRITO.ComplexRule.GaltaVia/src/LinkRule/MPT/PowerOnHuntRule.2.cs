/*
 * Keeps a passive parameter's selected index pointing at the same row of an initiative table block
 * while that block's rows are deleted or moved. It builds a range map in which "0" is a default
 * entry taken from the passive parameter's first localized range value and "1" to "n" are the
 * block's row names in order. It then shifts or resets the stored value to match the event and
 * reapplies the map. Both the selected value and the range map live on the passive parameter, so
 * each call rebuilds the map from the block's current rows.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService.Common;
using CommonBase.BaseDefine;
using DotNet.Language;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// PowerOnHunt 联动规则
    /// </summary>
    public class PowerOnHuntRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取规则归属的类型
        /// </summary>
        /// <returns>产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        /// <summary>
        /// 获取联动的类型
        /// </summary>
        /// <returns>联动规则对应的类型</returns>
        public override int GetLinkType()
        {
            return 8013;
        }
        /// <summary>
        /// 被动参数联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数集合</param>
        /// <param name="passivityParamBases">被动联动参数集合</param>
        /// <param name="relation">联动关系，用于指定主被动关系，存在的话则直接应用，否则遍历获取指定</param>
        /// <param name="args">changed时间或修改数据信息</param>
        /// <param name="template">the template</param>
        /// <returns>联动后，有变化的被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Only load, expand, reduction, batch delete, row add and row remove events go on; any
            // other non-null source leaves the parameter untouched and returns null.
            if (args != null &&
                args.Source != UpdateSource.FirstLoad &&
                args.Source != UpdateSource.SignalExpend &&
                args.Source != UpdateSource.SignalReduction &&
                args.Source != UpdateSource.BatchDeleteRow &&
                args.Source != UpdateSource.RowAdd &&
                args.Source != UpdateSource.RowRemove)
                return null;

            var idRange = new System.Collections.Generic.Dictionary<string, string>();

            var initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var powerOnHuntParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            //PowerOnHunt实际号码参数配置项
            var PoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var powerOn = passivityParamBases.FirstOrDefault(x => x.Id == PoConfig.ParamId);
            if (powerOn == null) return null;

            var initiativeBlock = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template, false);
            var initiativeBlockVar = initiativeBlock.Table2D.TableParams.ToList();

            var powerOnBlock = BlockDataFactory.Instance.FindBlockData(powerOnHuntParam.BlockId, template, false);

            // The default entry is the text after the first nine characters of the first range
            // entry, taken from the Chinese list when the UI language is zh-CN and from the other
            // list otherwise.
            var groupNameDefault = LanguagePackage.CurrentLanguageType == "zh-CN" ? powerOn.RangeCns[0].RangeValue.Substring(9) : powerOn.RangeIxsanix[0].RangeValue.Substring(9);
            idRange.Add("0", groupNameDefault);
            // Row keys are 1-based, so row k (0-based) gets key k+1 and "0" stays free for the
            // default entry.
            int i = 1;
            foreach (var values in initiativeBlockVar)
            {
                var groupName = values.Name;
                idRange.Add(i.ToString(), groupName);
                i++;
            }

            // With no event, only the range map is applied and nothing is reported as changed.
            if (args == null)
            {
                powerOn.SetRange(idRange, true);
                return null;
            }

            //删行前要清空
            if (args.Source == UpdateSource.SignalReduction)
            {
                var e = args as DeleteTableArgs;
                if (e.GetBlockId() != initiativeParam.BlockId) return null;
                // Example: value "3" selects row index 2. Deleting index 2 resets it to "0",
                // deleting index 0 makes it "2", and deleting index 4 leaves it alone.
                if (powerOn.Value.Equals((e.DeletedIndex + 1).ToString()))
                {
                    powerOn.Value = "0";
                }
                else if (int.Parse(powerOn.Value) > (e.DeletedIndex + 1))
                {
                    powerOn.Value = (int.Parse(powerOn.Value) - 1).ToString();
                }
            }
            //多行删除条件下Group的处理
            else if (args.Source == UpdateSource.BatchDeleteRow)
            {
                var e = args as BatchDeleteTableArgs;
                if (e.GetBlockId() != initiativeParam.BlockId) return null;
                // Example: value 5 selects row index 4. Deleted indices {1, 2, 6} give beforePos 2
                // and no hit, so the value becomes "3". If 4 is among them, it becomes "0".
                int Powervalue = int.Parse(powerOn.Value);
                //删除的表中Group位置小于被删除的行
                int beforePos = e.DeletedIndexs.Where(x => x < Powervalue - 1).Count();
                //删除的表中Group等于被删除的行
                bool AtPos = e.DeletedIndexs.Contains(Powervalue - 1);
                //如果删除的表中Group等于本行Group，则设置为0，否则则本行-小于次数
                if (AtPos)
                    powerOn.Value = "0";
                else
                    powerOn.Value = (int.Parse(powerOn.Value) - beforePos).ToString();
            }
            //上移下移
            else if (args.Source == UpdateSource.RowAdd)
            {
                var e = args as Table2DMoveArgs;
                if (e.GetBlockId() != initiativeParam.BlockId) return null;

                int selected = int.Parse(powerOn.Value);
                // pos is the moved row's new 0-based position, read from the block's current row
                // list.
                int pos = initiativeBlockVar.IndexOf(e.CurrentTable);

                // The moved row is the selected one, so the value follows it by the distance
                // moved. Example: value 2 with PreviousPos 1 and pos 3 becomes 4.
                if (e.PreviousPos + 1 == selected)
                {
                    if (pos < e.PreviousPos)
                    {
                        powerOn.Value = (int.Parse(powerOn.Value) - (e.PreviousPos - pos)).ToString();
                    }
                    else
                    {
                        powerOn.Value = (int.Parse(powerOn.Value) + (pos - e.PreviousPos)).ToString();
                    }
                }
                else
                {
                    // The row moved down past the selected row, so the selected row moves up one.
                    // Example: value 3 with PreviousPos 0 and pos 4 satisfies 1 < 3 and 5 >= 3,
                    // giving 2.
                    if (pos > e.PreviousPos)
                    {
                        if (e.PreviousPos + 1 < selected && pos + 1 >= selected)
                        {
                            powerOn.Value = (int.Parse(powerOn.Value) - 1).ToString();
                        }
                    }
                    else
                    {
                        // The row moved up past the selected row, so the selected row moves down
                        // one. Example: value 3 with PreviousPos 4 and pos 0 satisfies 5 > 3 and 1
                        // <= 3, giving 4.
                        if (e.PreviousPos + 1 > selected && pos + 1 <= selected)
                        {
                            powerOn.Value = (int.Parse(powerOn.Value) + 1).ToString();
                        }
                    }
                }
            }

            // The map is reapplied after the value is adjusted, so the value and the row names
            // describe the same row order.
            powerOn.SetRange(idRange, true);
            return passivityParamBases;
        }
    }
}
