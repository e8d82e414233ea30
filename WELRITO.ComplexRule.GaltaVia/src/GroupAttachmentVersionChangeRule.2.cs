/*
 * Two linked rules for digital enclosure repeater products, each working on data it fetches from
 * BlockDataFactory and changing it in place. The first runs when the group attachment version
 * parameter changes. It raises a confirmation message through OnMessageHandler, and if the user
 * cancels it resets the parameter and returns it. Otherwise it limits every table in the scan
 * group list block to 32 or 6 rows, depending on the mode, and trims any extra rows. The second
 * keeps the first row of each table in a multi-table block in step with a single-table source
 * block, both on initialization and when a table is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;
using G2CPS.DBService.Common;
using Common2 = DBService.Common;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 群附属版本修改规则，当用户候选不同的呼号版本
    /// 时升级需求，需要在“协议升级申请”界面，选择呼号的
    /// 位数，并修改群列表条目数，具体说明如下：
    /// 即，如果用户选择Hytera模式，则限制群列表最大条目数为32
    /// 如果选择ENS模式，则限制群列表最大条目数为6。
    /// </summary>
    class GroupAttachmentVersionChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 申请候选的群附属版本参数 Id
        /// </summary>
        private readonly int _groupAttachmentVersionParamId = 442;
        /// <summary>
        /// 扫描群列表块Id
        /// </summary>
        private readonly int _scanGroupListBlockId = 786;
        //群列表最大的条目数
        private readonly int _calviriaModeMaxRowsNumber = 32;
        /// <summary>
        /// The rule applies one of these two limits to every table in the block, chosen by the mode
        /// value tested below.
        /// </summary>
        private readonly int _ixsanixModeMaxRowsNumber = 6;

        /// <summary>
        /// calviria 模式对应的索引，该索引是在编写协议升级规则的CSV文件里面去查找，
        /// 如果协议升级申请需求此规则文件如果已经更新，则当前的索引值需要修改。
        /// </summary>
        private readonly int _calviriaModeValueIndex;
        /// <summary>
        /// 启用信道群附属版本协议升级规则的的标识
        /// </summary>
        /// <returns>链接类型值（LinkType）</returns>
        public override int GetLinkType()
        {
            return 2027;
        }

        /// <summary>
        /// 设置要处理应用复杂类型的信道类型
        /// </summary>
        /// <returns>生效的产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DigitalEnclosureRepeater;
        }

        /// <summary>
        /// 该方法主要控制被动块 goal:( Passivity ) 的改变方法,
        /// 返回空值，表示不做任何改变。
        /// 数据源由参数传递进来。
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">复杂配置项</param>
        /// <param name="template">模板数据</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                          ICollection<ParamBase> passivityParamBases,
                                                                          ComplexLink relation, BaseSourceArgs args,
                                                                          TemplateBase template = null)
        {
            // Returning this early means that with missing or empty input the user is never
            // prompted and no table is limited.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
               !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only a value change produces ValueChangedArgs, so the confirmation is asked only
            // then; any other args, including null, go straight to applying the row limit.
            var changedArgs = args as ValueChangedArgs;

            var returnList = new List<ParamBase>();

            if (null != changedArgs)
            {
                var messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("ScanGroupUpdateMsg"), MessageTypeEnum.UserAction);
                OnMessageHandler(messageEventArgs);
                // The handler must set IsCancel before OnMessageHandler returns, because the flag
                // is read immediately after the call.
                if (messageEventArgs.IsCancel)
                {
                    //回滚此次改变
                    changedArgs.CurrentParamBase.SetRamValue(changedArgs.ChangedValue, false);
                    // On cancel only the parameter is returned and the block keeps its current
                    // limit and rows.
                    returnList.Add(changedArgs.CurrentParamBase);
                    return returnList;
                }
            }           
            // Parameter 442 must be among the initiative parameters; if it is not, the rule does
            // nothing.
            var groupAttachParam = initiativeParamBases
                    .FirstOrDefault(p => p.Id.Equals(_groupAttachmentVersionParamId));
            // 如果条件不成立直接跳出方法返回null
            if (groupAttachParam == null)
            {
                return null;
            }

            var passivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(p => p.BlockId.Equals(_scanGroupListBlockId));
            // 如果条件不成立直接跳出方法返回null
            if (passivityBlockConfig == null)
            {
                return null;
            }

            // This resolves to the same parameter as groupAttachParam, which was already checked
            // for null, so the dereference below cannot fail on it.
            ParamBase initiativeParam = initiativeParamBases
                .FirstOrDefault(p => p.Id.Equals(_groupAttachmentVersionParamId));

            var block1 = BlockDataFactory.Instance
                                        .FindBlockData(passivityBlockConfig.BlockId, template, false);
            // 如果条件不成立直接跳出方法返回null
            if (block1 == null)
            {
                return null;
            }

            // The mode value is compared as text against the index number, so the parameter must
            // hold "0" for the calviria mode; any other value, including one not matching a known
            // mode, falls through to the 6-row IXSANIX limit.
            if (initiativeParam.Value.Equals(_calviriaModeValueIndex.ToString()))
            {
                SetBlockMaxRowsNumber(block1, _calviriaModeMaxRowsNumber);
            }
            else
            {
                SetBlockMaxRowsNumber(block1, _ixsanixModeMaxRowsNumber);
            }
            // On success the list is empty, because the block is changed in place rather than
            // reported back.
            return returnList;
        }

        /// <summary>
        /// 设置block2维表中表格最大条目数
        /// </summary>
        /// <param name="block"></param>
        /// <param name="maxRows"></param>
        /// <remarks> 如果表格当前总条目数大于最大条目数，那么会删除指定最大条目数之后的所有条目</remarks>
        private void SetBlockMaxRowsNumber(BlockData block, int maxRows)
        {
            //只有Type为Table2D的块，该块下面表格才支持此属性
            foreach (var tableParam in block.Table2D.TableParams)
            {
                // The same limit is passed both as the maximum and as the addable row count before
                // existing rows are trimmed, and every table in the block gets the same value;
                // block.Table2D is dereferenced without a null check.
                tableParam.SetMaxRow(maxRows);
                tableParam.SetCanAddRowsCount(maxRows);

                while (tableParam.RowParams.Count > maxRows)
                {
                    // Rows are removed from the end, so the first maxRows rows survive; for
                    // example 10 rows under the IXSANIX limit of 6 keep rows 0 to 5.
                    tableParam.RowParams.RemoveAt(tableParam.RowParams.Count - 1);
                }
            }
        }
    }


    /// <summary>
    /// 群列表与群接收列表联动：群接收列表为空时清空群列表各表格的条目；
    /// 否则群列表表格第一条的群不在群接收列表中时，用群接收列表第一条的群填充。
    /// </summary>
    public class HomeGroupAddRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DigitalEnclosureRepeater;
        }

        public override int GetLinkType()
        {
            return 3034;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
                                                                          ICollection<BlockData> passivityBlockDatas,
                                                                          ComplexLink relation, BaseSourceArgs args,
                                                                          TemplateBase template = null)
        {
            // Nothing is done when any input is missing or empty.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // A null args value is the initialization path and AddTableArgs is the
            // single-new-table path; any other args type changes nothing, and every path returns
            // null because all edits are made in place.
            if (args == null)                   // table initiate
            {
                // Passive block index 1 is the single-table source and index 0 is the multi-table
                // block. Both FirstOrDefault results are dereferenced directly, so the relation
                // must define both indexes.
                var orginTableBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
                var orginTable = orginTableBlock.Table;
                var sublistBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
                var sublist = sublistBlock.Table2D;
                foreach (var tb in sublist.TableParams)
                {
                    // An empty source clears every row of every table, so no table keeps a group
                    // that has no source entry.
                    if (!orginTable.RowParams.Any())
                    {
                        tb.RowParams.Clear();
                    }
                    else if (tb.RowParams.Any())
                    {
                        // Only the first row of each table is checked. Its value comes from the
                        // initiative parameter at index 0 and is compared with the source column
                        // named by passive index 1.
                        var aparam= tb.RowParams.FirstOrDefault();
                        var tmpapb = aparam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId);
                        // For example, if the first row holds "5" and the source rows hold "3" and
                        // "5", a match is found and the row is kept. If the source holds "3" and
                        // "7", the row is set to "3", the value of the source's first row.
                        var rp = orginTable.RowParams.FirstOrDefault(p => p.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId).Value.Equals(tmpapb.Value));
                        if (null == rp)
                        {
                            var tmppb = orginTable.RowParams.FirstOrDefault().GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                            tmpapb.SetRamValue(tmppb.Value, false);
                        }
                    }
                }
            }
            else if (args is AddTableArgs)       // table added
            {
                var orginTableBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
                var orginTable = orginTableBlock.Table;
                var arg = args as AddTableArgs;
                if (!orginTable.RowParams.Any())
                {
                    // A newly added table is emptied when the source has no rows.
                    arg.AddTable.RowParams.Clear();
                }
                else if (arg.AddTable.RowParams.Any())
                {
                    // Unlike the initialization path, this path does not look for a match: the new
                    // table's first row always takes the value of the source's first row.
                    var aparam = arg.AddTable.RowParams.FirstOrDefault();
                    var tmpapb = aparam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId);
                    var tmppb = orginTable.RowParams.FirstOrDefault().GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                    tmpapb.SetRamValue(tmppb.Value, false);
                }
            }
            return null;
        }
    }
}
