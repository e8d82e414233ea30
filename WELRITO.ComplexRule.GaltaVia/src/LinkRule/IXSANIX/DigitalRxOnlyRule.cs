/*
 * Enables or disables three parameters of a digital-channel row from the row's Rx-only value. The
 * relation's passive entries Index 1 to 3 are x1 contacts, Tx contacts and quick key. The
 * call-type parameter, Index 4, decides whether Tx contacts may be enabled. The same per-row logic
 * has two entry points. The block rule handles a full refresh, when args is null, by walking every
 * row of the block plus its DataTemplate. The param rule handles rows that are added or whose
 * values change. Both set Enable on the row parameters in place. The block rule reports the whole
 * block as affected, while the param rule reports each parameter it touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Digital Rx only 联动规则
    /// </summary>
    public class DigitalRxOnlyRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase members

        /// <summary>
        /// 规则类型
        /// </summary>
        /// <returns>规则类型</returns> 
        public override int GetLinkType()
        {
            return 20151;
        }

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns>业务类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radios_SpecialPurpose;
        }

        /// <summary>
        /// 被关联的模板集合 - 关联逻辑
        /// Digital Rx only用来限制一个模板只会出现联动一次，同理Analog Rx only
        /// 两个互斥的参数，分别最多应用一次联动规则，用来节省联动计算资源
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityBlockDatas">被动模板</param>
        /// <param name="relation">复杂关联</param>
        /// <param name="args">传入参数</param>
        /// <param name="template">当前模板</param>
        /// <returns>Null or被动的关联模板数据</returns>
        /// 取消由BlockData作用object类型机制,联动规则将不允许由外部模板数据指定作用模板
        /// 譬如一个来自组呼通道模板的数据行被改变会改变 Tx Contacts 模板的选中项
        /// 现规定,只要涉及到需要调整TxContacts选中项的逻辑，则一定要调用Tx Contacts所在模板的联动规则
        /// 比如上面的情况一定要调到 DigitalChannelCallType和AnalogChannelCallType的联动规则处理
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            List<BlockData> affectedModules = new List<BlockData>();
            List<ParamBase> affectedParams = new List<ParamBase>();

            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Row-level events carry args and are handled by AppliedPassivityParamRule. This
            // method covers only the full-refresh case, where args is null.
            if (args != null)//不是全部刷新,不计算
            {
                return null;
            }

            List<RowItemParam> belongRows = new List<RowItemParam>();                      //包含的行

            // The block that holds the first initiative parameter is the digital-channel block.
            // Its DataTemplate row is added to the data rows, so the template gets the same enable
            // states.
            int blockId = relation.InitiativeParamCollection.FirstOrDefault().BlockId;
            BlockData digitalChannelBlock = BlockDataFactory.Instance.FindBlockData(blockId, template, false);


            if (digitalChannelBlock == null || digitalChannelBlock.Table == null)
            {
                return null;
            }
            if (digitalChannelBlock.Table.RowParams != null)
            {
                belongRows.AddRange(digitalChannelBlock.Table.RowParams);
            }
            if (digitalChannelBlock.Table.DataTemplate != null)
            {
                belongRows.Add(digitalChannelBlock.Table.DataTemplate);
            }
            if (belongRows.Count == 0)
            {
                return null;
            }
            /********获取复杂关联ID********/

            int rxId = relation.InitiativeParamCollection.FirstOrDefault().ParamId;
            // The relation is expected to hold passive entries with Index 1 to 4: x1 contacts, Tx
            // contacts, quick key and call type. The ids found here are looked up on every row.
            int x1ContactsIDPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x01).ParamId; ;
            int txContactsIDPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x02).ParamId; ;
            int QuickKeyPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x03).ParamId; ;
            int digtalChannelCallTypePbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x04).ParamId; ;

            /****************/
            foreach (RowItemParam bItem in belongRows)
            {
                ParamBase rxPb = bItem.GetParamByParamId(rxId);
                ParamBase x1ContactsPb = bItem.GetParamByParamId(x1ContactsIDPbID);
                ParamBase txContactsPb = bItem.GetParamByParamId(txContactsIDPbID);
                ParamBase quickKeyPb = bItem.GetParamByParamId(QuickKeyPbID);
                ParamBase DigtalChannelCallTypePb = bItem.GetParamByParamId(digtalChannelCallTypePbID);


                // Only the first three parameters are toggled, and the call-type parameter is only
                // read. A row that lacks rx, x1 contacts, Tx contacts or quick key is skipped
                // entirely.
                List<ParamBase> pbs = new List<ParamBase>() { x1ContactsPb, txContactsPb, quickKeyPb };
                if (rxPb != null && x1ContactsPb != null && txContactsPb != null && quickKeyPb != null)
                {
                    // "1" disables all three parameters and "0" enables them when the call type
                    // parameter is present. Any other case leaves the row's enable states untouched.
                    if (rxPb.Value == "1")
                    {
                        pbs.ForEach(pb =>
                        {
                            pb.Enable = false;
                            affectedParams.Add(pb);
                        });
                    }
                    else if (rxPb.Value == "0" && DigtalChannelCallTypePb != null)
                    {
                        // When rx is "0", x1 contacts and quick key are enabled. Tx contacts is
                        // enabled only when the call type is not dialAll or dialID. In those two
                        // cases its Enable is left as it was, so a row that was earlier set to "1"
                        // keeps Tx contacts disabled.
                        pbs.ForEach(pb =>
                        {
                            if (pb.Id == txContactsIDPbID)
                            {
                                #region  由Tx Contacts联动QuickKey

                                // AnalyzingDialIdType maps the call-type value to a DialIdType.
                                // dialAll and dialID fall into the empty case, and every other
                                // type enables Tx contacts.
                                switch (ConventionalDialExtend.AnalyzingDialIdType(DigtalChannelCallTypePb.Value))
                                {
                                    case DialIdType.dialAll:
                                    case DialIdType.dialID:
                                        {
                                            break;
                                        }
                                    default:
                                        {
                                            pb.Enable = true;
                                            affectedParams.Add(pb);
                                            break;
                                        }
                                }
                                #endregion
                            }
                            else
                            {
                                pb.Enable = true;
                                affectedParams.Add(pb);
                            }
                        });
                    }
                }
            }


            // Here affectedParams only acts as a flag: one parameter touched on any row is enough
            // to report the digital-channel block.
            if (affectedParams.Count != 0)
            {
                affectedModules.Add(digitalChannelBlock);  //被作用的模板为输入参数所在的模板
            }

            // An empty list is returned, not null, when no row qualified during a full refresh.
            return affectedModules;
        }

        #region "Sample"

        /// <summary>
        /// 被动参数关联逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="args">传输参数</param>
        /// <param name="template">当前模板</param>
        /// <returns>被关联的参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            List<ParamBase> affectedParams = new List<ParamBase>();

            //传入的参数不正确则不作处理
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                // Unlike the block rule, this path needs args, because it takes the rows to update
                // from the event itself. A full refresh therefore returns null here.
                return null;
            }

            List<RowItemParam> belongRows = new List<RowItemParam>();                      //包含的行

            // Rows come from the event: every added row for a batch add, or the single current row
            // for an add or a value change. Any other args type leaves belongRows empty, which
            // returns null.
            if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs _args = args as BatchAddRowArgs;
                belongRows.AddRange(_args.AddRows);
            }
            else if (args is AddRowArgs)
            {
                AddRowArgs _args = args as AddRowArgs;
                belongRows.Add(_args.CurrentRow);
            }
            else if (args is RowValueChangedArgs)
            {
                RowValueChangedArgs _args = args as RowValueChangedArgs;
                belongRows.Add(_args.CurrentRow);
            }

            if (belongRows.Count == 0)
            {
                return null;
            }

            /********获取复杂关联ID********/

            int rxId = relation.InitiativeParamCollection.FirstOrDefault().ParamId;
            // The ids are looked up the same way as in the block rule. passivityParamBases is only
            // checked for emptiness, and the parameters that get changed are fetched from each row
            // by id.
            int x1ContactsIDPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x01).ParamId; ;
            int txContactsIDPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x02).ParamId; ;
            int QuickKeyPbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x03).ParamId; ;
            int digtalChannelCallTypePbID = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0x04).ParamId; ;
            /****************/
            foreach (RowItemParam bItem in belongRows)
            {
                ParamBase rxPb = bItem.GetParamByParamId(rxId);
                ParamBase x1ContactsPb = bItem.GetParamByParamId(x1ContactsIDPbID);
                ParamBase txContactsPb = bItem.GetParamByParamId(txContactsIDPbID);
                ParamBase quickKeyPb = bItem.GetParamByParamId(QuickKeyPbID);
                ParamBase DigtalChannelCallTypePb = bItem.GetParamByParamId(digtalChannelCallTypePbID);

                List<ParamBase> pbs = new List<ParamBase>() { x1ContactsPb, txContactsPb, quickKeyPb };
                // This is the same per-row logic as in AppliedPassivityBlockRule. Rx "1" disables
                // all three parameters. Rx "0" with a call type present enables them, but Tx
                // contacts stays as it was for dialAll and dialID.
                if (rxPb != null && x1ContactsPb != null && txContactsPb != null && quickKeyPb != null)
                {
                    if (rxPb.Value == "1")
                    {
                        pbs.ForEach(pb =>
                        {
                            pb.Enable = false;
                            affectedParams.Add(pb);
                        });
                    }
                    else if (rxPb.Value == "0" && DigtalChannelCallTypePb != null)
                    {
                        pbs.ForEach(pb =>
                        {
                            if (pb.Id == txContactsIDPbID)
                            {
                                #region  由Tx Contacts联动QuickKey

                                switch (ConventionalDialExtend.AnalyzingDialIdType(DigtalChannelCallTypePb.Value))
                                {
                                    case DialIdType.dialAll:
                                    case DialIdType.dialID:
                                        {
                                            break;
                                        }
                                    default:
                                        {
                                            pb.Enable = true;
                                            affectedParams.Add(pb);
                                            break;
                                        }
                                }
                                #endregion
                            }
                            else
                            {
                                pb.Enable = true;
                                affectedParams.Add(pb);
                            }
                        });
                    }
                }
            }

            // This returns each parameter it toggled, once per row. For example, a batch add of
            // two rows with rx "1" yields six entries, and an empty list means no row qualified.
            return affectedParams;
        }
        #endregion
        #endregion
    }
}
