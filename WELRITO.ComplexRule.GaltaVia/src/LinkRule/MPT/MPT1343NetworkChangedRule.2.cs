/*
 * Keeps the network-number parameters of two passive blocks in step with the rows of an initiating
 * block when rows are added or deleted. AppliedPassivityBlockRule looks up each initiating and
 * passive parameter by its Index in the ComplexLink. It builds the numbers 1..n from the n
 * initiating rows and applies them as the range of every passive row, including each passive
 * block's DataTemplate. On deletes it also renumbers passive rows that point past the removed rows
 * and resets rows that pointed at a removed one. A reset row in the first passive block gets its
 * port range rebuilt by EditNetSetIdentityRange, which formats the range with GetRangeString and
 * applies it through SetParamBaseRangeService.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DirectCommon;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Rule for link type 8011 on the PRODUCT_CONFIG_SYSTEM_DU product; its row handling sits in
    /// AppliedPassivityBlockRule.
    /// </summary>
    public class MPT1343NetworkChangedRule:ComlpexRuleBase
    {

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PRODUCT_CONFIG_SYSTEM_DU;
        }

        public override int GetLinkType()
        {
            return 8011;
        }

        /// <summary>
        /// Option values written into and compared against passive parameters. Province and
        /// RegionNet share "0", and Land and NationalNet share "1", so a comparison against one
        /// also matches the other.
        /// </summary>
        public const string Province = "0";
        public const string Land = "1";
        public const string Whole = "2";
        public const string RegionNet = "0";
        public const string NationalNet = "1";


        /// <summary>
        /// Returns null on every early exit and on the initialization path (args null). After a
        /// handled add or delete it returns passivityBlockDatas as given, while the edited rows
        /// themselves are fetched through BlockDataFactory by block id.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // There is nothing to link without initiating parameters, passive blocks and the
            // relation; empty collections count as missing.
            if (initiativeParamBases == null || passivityBlockDatas == null ||
                relation == null || !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                return null;
            }

            // Only single or batch row add and delete events are handled. A null args passes this
            // check because it marks initialization below.
            if (args != null &&
                args.Source != UpdateSource.SerBatchAddRow &&
                args.Source != UpdateSource.SerBatchDeleteRow &&
                args.Source != UpdateSource.SerAddRow &&
                args.Source != UpdateSource.SerDeleteRow)
            {
                return null;
            }

            #region 1343配置
            //获取联动发起端、被动对端对象
            InitiativeParam initiativeUpBase = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam initiativeSetBase = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // Rows of the initiating block at Index 0. Their count decides how many network
            // numbers exist, and after a delete the first row feeds EditNetSetIdentityRange.
            BlockData initiativeUpData = BlockDataFactory.Instance.FindBlockData(initiativeUpBase.BlockId, template);//绑定链路上行块
            List<RowItemParam> initiativeUpDatas = initiativeUpData.Table.RowParams.ToList();
            // Passive Index 0 holds the network number in the first passive block. Index 1 is the
            // type parameter that EditNetSetIdentityRange branches on, and Index 2 is the port
            // parameter whose value and range are reset.
            PassivityBlock passivityUpBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock passivityDownBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock passivitySetBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            BlockData passivityUpData = BlockDataFactory.Instance.FindBlockData(passivityUpBase.BlockId, template);//绑定上行链路被动块
            List<RowItemParam> passivityUpDatas = passivityUpData.Table.RowParams.ToList();//获取上行链路被动库块所有数据

            //在采集对端域的时候，需要把DataTemplate也加进去刷新
            passivityUpDatas.Add(passivityUpData.Table.DataTemplate);

            // Index 3 names the second passive block and its network-number parameter. Its rows
            // are handled like the first block's, but their port range is never rebuilt.
            PassivityBlock passivityDownUpBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            BlockData passivityDownUpData = BlockDataFactory.Instance.FindBlockData(passivityDownUpBase.BlockId, template);//绑定下行链路上行被动块
            List<RowItemParam> passivityDownUpDatas = passivityDownUpData.Table.RowParams.ToList();
            //在采集对端域的时候，需要把DataTemplate也加进去刷新
            passivityDownUpDatas.Add(passivityDownUpData.Table.DataTemplate);
            // Indexes 6, 4 and 5 name further parameters of the second passive block's rows. They
            // are written only when a row's referenced network is deleted.
            PassivityBlock passivityUpControlBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);//1343上行地市网络规划
            PassivityBlock passivityUpNetSetBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);//1343上行网络绑标资源起始
            PassivityBlock passivityUpNetSetEndBase = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            #endregion
            if (passivityUpDatas == null || initiativeUpDatas == null || passivityDownUpDatas == null)
            {
                return null;
            }

            // Maps each 1-based initiating row number to itself as text, so 3 initiating rows give
            // {"1":"1","2":"2","3":"3"}. This is the range given to every network-number parameter
            // refreshed below.
            Dictionary<string, string> updateRange = new Dictionary<string, string>();
            for (int i = 1; i <= initiativeUpDatas.Count; i++)
            {
                updateRange.Add(i.ToString(), i.ToString());
            }

            // Holds the number a row pointed to before its range is refreshed; only the batch
            // delete uses it.
            int NetWorkValue = 0;//1343上行省级网络
            //如果为空，则是初始化模块
            if (args == null)
            {
                // With no event, only the ranges of both passive blocks' network numbers are
                // refreshed. Values are left as they are and null is returned.
                foreach (RowItemParam item in passivityUpDatas)
                {
                    //地市网络数量 上行
                    ParamBase ParamBase = item.GetParamByParamId(passivityUpBase.ParamId);
                    ParamBase.SetRange(updateRange, true);
                }

                foreach (RowItemParam item in passivityDownUpDatas)
                {
                    ParamBase ParamBase = item.GetParamByParamId(passivityDownUpBase.ParamId);
                    ParamBase.SetRange(updateRange, true);
                }
                return null;
            }
            else
            {
                //如果产生删除行为
                if (args.Source == UpdateSource.SerDeleteRow)
                {
                    // A delete matters only when it comes from the initiating block, since that
                    // block's rows are what the network numbers refer to.
                    DeleteRowArgs deleteArg = args as DeleteRowArgs;
                    if (args.GetBlockId() != initiativeUpBase.BlockId)
                    {
                        return null;
                    }

                    // DeletedIndex is 0-based while stored network numbers are 1-based, so the
                    // deleted row's number is DeletedIndex + 1.
                    foreach (RowItemParam passivityUpData_row in passivityUpDatas)//被动端上行
                    {
                        ParamBase passivityUpNetSetBase_row = passivityUpData_row.GetParamByParamId(passivityUpBase.ParamId);
                        ParamBase passivityUpNetSetEndBase_row = passivityUpData_row.GetParamByParamId(passivitySetBase.ParamId);
                        passivityUpNetSetBase_row.SetRange(updateRange, true);
                        // Example: deleting DeletedIndex 1 removes number "2". A row holding "2"
                        // is reset to NationalNet with its port parameter set to Province, a row
                        // holding "3" becomes "2", and a row holding "1" is kept.
                        if (passivityUpNetSetBase_row.Value.Equals((deleteArg.DeletedIndex + 1).ToString()))//删除的是该行
                        {
                            passivityUpNetSetBase_row.Value = NationalNet;
                            passivityUpNetSetEndBase_row.Value = Province;

                            // The port range is recomputed from the first network row, not from
                            // the deleted one. It is skipped when no network row remains.
                            if (initiativeUpDatas.Count > 0)
                            {
                                EditNetSetIdentityRange(passivityUpData_row, initiativeUpDatas[0], relation);
                            }
                        }
                        else if (int.Parse(passivityUpNetSetBase_row.Value) > deleteArg.DeletedIndex + 1)
                        {
                            // Shifts the number down by one so it still points at the same
                            // initiating row after the later rows move up.
                            passivityUpNetSetBase_row.Value = (int.Parse(passivityUpNetSetBase_row.Value) - 1).ToString();//编号进一位
                        }

                    }

                    // Same renumbering for the second passive block. A row that points at the
                    // deleted network has its number and its Index 6 parameter set to "1" and its
                    // Index 4 and 5 parameters set to "0", with no range rebuilt.
                    foreach (RowItemParam passivityUpDownDatas_row in passivityDownUpDatas)
                    {
                        ParamBase passivityDownUpNetSetBase_row = passivityUpDownDatas_row.GetParamByParamId(passivityDownUpBase.ParamId);
                        ParamBase passivityDownUpNetSetRange_row = passivityUpDownDatas_row.GetParamByParamId(passivityUpControlBase.ParamId);
                        ParamBase passivityDownUpNetSetEndRange_row = passivityUpDownDatas_row.GetParamByParamId(passivityUpNetSetBase.ParamId);
                        ParamBase passivityDownUpNetSetEnd_row = passivityUpDownDatas_row.GetParamByParamId(passivityUpNetSetEndBase.ParamId);
                        passivityDownUpNetSetBase_row.SetRange(updateRange, true);
                        if (passivityDownUpNetSetBase_row.Value.Equals((deleteArg.DeletedIndex + 1).ToString()))//删除的是该行
                        {
                            passivityDownUpNetSetBase_row.Value = NationalNet;
                            passivityDownUpNetSetRange_row.Value = NationalNet;
                            passivityDownUpNetSetEndRange_row.Value = RegionNet;
                            passivityDownUpNetSetEnd_row.Value = RegionNet;
                        }
                        else if (int.Parse(passivityDownUpNetSetBase_row.Value) > deleteArg.DeletedIndex + 1)
                        {
                            passivityDownUpNetSetBase_row.Value = (int.Parse(passivityDownUpNetSetBase_row.Value) - 1).ToString();//编号进一位
                        }
                    }
                }

                #region 批量删除
                if (args.Source == UpdateSource.SerBatchDeleteRow)
                {
                    // Repeats the single-delete logic for several 0-based indexes at once.
                    BatchDeleteRowArgs batchArgs = args as BatchDeleteRowArgs;
                    if (args.GetBlockId() != initiativeUpBase.BlockId)
                    {
                        return null;
                    }
                    foreach (RowItemParam passivityUpData_row in passivityUpDatas)
                    {
                        ParamBase passivityUpNetSetBase_row = passivityUpData_row.GetParamByParamId(passivityUpBase.ParamId);
                        // Read before SetRange, so the match and the shift below use the number
                        // the row held going in.
                        NetWorkValue = int.Parse(passivityUpNetSetBase_row.Value);
                        ParamBase passivityUpNetSetEndBase_row = passivityUpData_row.GetParamByParamId(passivitySetBase.ParamId);
                        passivityUpNetSetBase_row.SetRange(updateRange, true);
                        // A row is reset when any deleted index + 1 equals its number.
                        if (batchArgs.DeletedIndexs.Any(x => x + 1 == NetWorkValue))//删除的是该行
                        {
                            passivityUpNetSetBase_row.Value = NationalNet;
                            passivityUpNetSetEndBase_row.Value = Province;
                            // As in the single delete, the first initiating row in the list feeds
                            // the port range of the reset row.
                            if (initiativeUpDatas.Count > 0)
                            {
                                EditNetSetIdentityRange(passivityUpData_row, initiativeUpDatas[0], relation);
                            }
                        }//如果删除的是前面的，则编号调整为-n
                        else
                        {
                            // Counts the deleted rows placed before the referenced one and
                            // subtracts that count. Example: deleting indexes {0, 2} while a row
                            // holds "4": neither 1 nor 3 equals 4, and both 0 and 2 are below 3,
                            // so the row becomes "2", the new position of the old fourth row.
                            int delFrontCount = batchArgs.DeletedIndexs.Where(x => x < NetWorkValue - 1).Count();
                            passivityUpNetSetBase_row.Value = (int.Parse(passivityUpNetSetBase_row.Value) - delFrontCount).ToString();
                        }
                    }
                    foreach (RowItemParam passivityDownUpData_row in passivityDownUpDatas)
                    {
                        ParamBase passivityDownUpNetSetBase_row = passivityDownUpData_row.GetParamByParamId(passivityDownUpBase.ParamId);
                        ParamBase passivityDownUpNetSetRange_row = passivityDownUpData_row.GetParamByParamId(passivityUpControlBase.ParamId);
                        ParamBase passivityDownUpNetSetEndRange_row = passivityDownUpData_row.GetParamByParamId(passivityUpNetSetBase.ParamId);
                        ParamBase passivityDownUpNetSetEnd_row = passivityDownUpData_row.GetParamByParamId(passivityUpNetSetEndBase.ParamId);
                        // Same match and shift as above for the second passive block, with the
                        // Index 6, 4 and 5 resets in place of a range rebuild.
                        NetWorkValue = int.Parse(passivityDownUpNetSetBase_row.Value);
                        passivityDownUpNetSetBase_row.SetRange(updateRange, true);
                        if (batchArgs.DeletedIndexs.Any(x => x + 1 == NetWorkValue))//删除的是该行
                        {
                            passivityDownUpNetSetBase_row.Value = NationalNet;
                            passivityDownUpNetSetRange_row.Value = NationalNet;
                            passivityDownUpNetSetEndRange_row.Value = RegionNet;
                            passivityDownUpNetSetEnd_row.Value = RegionNet;
                        }//如果删除的是前面的，则编号调整为-n
                        else
                        {
                            int delFrontCount = batchArgs.DeletedIndexs.Where(x => x < NetWorkValue - 1).Count();
                            passivityDownUpNetSetBase_row.Value = (int.Parse(passivityDownUpNetSetBase_row.Value) - delFrontCount).ToString();
                        }
                    }
                }
                #endregion


                //如果产生增行为
                if (args.Source == UpdateSource.SerAddRow)
                {
                    // A new passive row needs only its own network-number range. A new initiating
                    // row changes the set of numbers, so every passive row is refreshed. Adds from
                    // any other block return null.
                    AddRowArgs addRowArgs = args as AddRowArgs;

                    //如果是修改了地市-省级网络规划
                    if (addRowArgs.GetBlockId() == passivityUpBase.BlockId)
                    {
                        ParamBase passivityUpNetSetBase_recRow = addRowArgs.CurrentRow.GetParamByParamId(passivityUpBase.ParamId);

                        passivityUpNetSetBase_recRow.SetRange(updateRange, true);

                    }
                    else if (addRowArgs.GetBlockId() == passivityDownUpBase.BlockId)//如果是修改了省级-全局网络规划
                    {
                        ParamBase passivityDownUpNetSetBase_recRow = addRowArgs.CurrentRow.GetParamByParamId(passivityDownUpBase.ParamId);

                        passivityDownUpNetSetBase_recRow.SetRange(updateRange, true);
                    }
                    else if (addRowArgs.GetBlockId() == initiativeUpBase.BlockId)
                    {
                        foreach (RowItemParam passivityUp_row in passivityUpDatas)
                        {
                            ParamBase passivityUpNetSetBase_row = passivityUp_row.GetParamByParamId(passivityUpBase.ParamId);

                            passivityUpNetSetBase_row.SetRange(updateRange, true);
                        }
                        foreach (RowItemParam passivityDownUp_row in passivityDownUpDatas)
                        {
                            ParamBase passivityDownUpNetSetBase_row = passivityDownUp_row.GetParamByParamId(passivityDownUpBase.ParamId);

                            passivityDownUpNetSetBase_row.SetRange(updateRange, true);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                //如果产生批量增行为
                if (args.Source == UpdateSource.SerBatchAddRow)
                {
                    BatchAddRowArgs batchRowArgs = args as BatchAddRowArgs;
                    // The new rows are not inspected one by one. A batch from any of the three
                    // blocks refreshes all rows of both passive blocks, and batches from other
                    // blocks return null.
                    if (batchRowArgs.GetBlockId() == passivityUpBase.BlockId ||
                        batchRowArgs.GetBlockId() == initiativeUpBase.BlockId ||
                        batchRowArgs.GetBlockId() == passivityDownUpBase.BlockId)
                    {

                        foreach (RowItemParam item in passivityUpDatas)
                        {
                            //地市网络数量 上行
                            ParamBase ParamBase = item.GetParamByParamId(passivityUpBase.ParamId);
                            ParamBase.SetRange(updateRange, true);

                        }

                        foreach (RowItemParam item in passivityDownUpDatas)
                        {

                            ParamBase ParamBase = item.GetParamByParamId(passivityDownUpBase.ParamId);
                            ParamBase.SetRange(updateRange, true);

                        }
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            // Reached after a handled add or delete, once the rows have been edited in place.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Rebuilds the range of one passive row's port parameter (passive Index 2) from an
        /// initiating row (CurrentRow), choosing the case by the passive row's Index 1 value. A
        /// value that matches none of the branches leaves the range as it was.
        /// </summary>
        private void EditNetSetIdentityRange(RowItemParam row, RowItemParam CurrentRow, ComplexLink relation)
        {
            ParamBase initiativeUpBase = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase initiativeDownBase = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase initiativeSetBase = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            int upParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;//上行能力端口
            int upConstact = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;//上行关联类型

            ParamBase passivityUpNetSetBase_row = row.GetParamByParamId(upParamId);//对端的端口
            int currentValue = int.Parse(passivityUpNetSetBase_row.Value);
            // Whole ("2"): the range depends on the initiating Index 2 value, 0..511 for "1" and
            // 0..15 for "0". Any other value leaves the range unchanged.
            if (row.GetParamByParamId(upConstact).Value.Equals(Whole))
            {
                if (initiativeSetBase.Value.Equals("1"))//全局
                {
                    SetParamBaseRangeService(passivityUpNetSetBase_row, GetRangeString(0, 512 -1, null, null)); 
                }
                else if (initiativeSetBase.Value.Equals(RegionNet))//地市
                {
                    SetParamBaseRangeService(passivityUpNetSetBase_row, GetRangeString(0, 16 - 1, null, null));
                }
            }
            else if (row.GetParamByParamId(upConstact).Value.Equals(Province))//省
            {
                {
                    //连接端口数量方式 = 遍历标志位数
                    int numberUp = (int)System.Math.Pow(2, int.Parse(initiativeUpBase.Value));
                    // The range size is 2 raised to the initiating Index 0 value, so a value of 3
                    // gives "RAM:[0,7],UI:[0,7],Step:1".
                    SetParamBaseRangeService(passivityUpNetSetBase_row, GetRangeString(0, numberUp - 1, null, null));//只能连连续的
                }
            }
            else if (row.GetParamByParamId(upConstact).Value.Equals(NationalNet))
            {
                {
                    //连接端口数量方式 = 遍历标志位数
                    int numberDown = (int)System.Math.Pow(2, int.Parse(initiativeDownBase.Value));

                    // Same as the Province case, but the exponent comes from the initiating Index
                    // 1 value, so 4 gives the range 0..15.
                    SetParamBaseRangeService(passivityUpNetSetBase_row, GetRangeString(0, numberDown - 1, null, null));//只能连连续的
                }
            }
        }

        /// <summary>
        /// Skips a null parameter or null range text. Otherwise it hands the text to SetRange with
        /// the same true flag used for the dictionary ranges.
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range, true);
        }

        /// <summary>
        /// 获取取值范围字符串
        /// </summary>
        /// <param name="min">低</param>
        /// <param name="max">高</param>
        /// <param name="uiMin">ui显示低</param>
        /// <param name="uiMax">ui显示高</param>
        /// <returns></returns>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // Uses min and max for the UI bounds unless both UI strings are given. Every call in
            // this class passes neither, so the UI bounds always equal the RAM bounds.
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
    }
}
