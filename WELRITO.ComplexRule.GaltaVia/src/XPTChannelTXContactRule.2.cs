/*
 * Builds the TX contact choice on each channel row from the contact table. For each channel row,
 * including the data template, the rule reads the call type from the index-3 parameter. It then
 * collects the contacts whose call-type column holds that type's integer value. From these it
 * gives the passive TX contact parameter a drop-down made of a numeric range plus one ID-to-alias
 * entry per contact. A first open (args null), user edits inside the contact block, and row
 * insert, append, delete, import or export in the contact block refresh all channel rows. A user
 * edit of a channel's index-3 parameter resets that row's TX value, rebuilds its list and returns
 * the changed parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// XPT配置：【信道】TX联系人：XPTChannel.ChannelTxContactsID
    /// </summary>
    public class XPTChannelTXContactRule : ComlpexRuleBase
    {
        #region implement

        public override int GetLinkType() => 2067;

        public override LinkProductType GetProdcutType() => LinkProductType.XPT遥控终端;

        /// <summary>
        /// SerialNumber is fixed at 1 for this rule.
        /// </summary>
        public override void SetSerialNumber() { SerialNumber = 1; }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null 
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args != null)
            {
                // Returns null for these update sources, so the drop-downs are only rebuilt for
                // the sources handled below.
                if (args.Source == UpdateSource.列表第一列数据刷新 || args.Source == UpdateSource.ItemSource绑定 ||
                    args.Source == UpdateSource.复制行 || args.Source == UpdateSource.删除行)
                {
                    return null;
                }
            }

            var callIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);//【联系人】呼叫ID
            var pb_InitiativeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);//【信道】TX联系人(主动)
            var pb_PassivityConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);//【信道】TX联系人(被动)

            BlockData xptContactsBlock = BlockDataFactory.Instance.FindBlockData(callIDConfig.BlockId, template);//【通讯录】
            BlockData xptChannelBlock = BlockDataFactory.Instance.FindBlockData(pb_PassivityConfig.BlockId, template);//【信道】
            if (xptContactsBlock == null || xptChannelBlock == null || xptChannelBlock.Table == null || xptContactsBlock.Table == null)
            {
                return null;
            }

            List<RowItemParam> xptChannelRows = new List<RowItemParam>();
            // The data template row is refreshed along with the real rows, so newly added channel
            // rows start with the current contact list.
            xptChannelRows.Add(xptChannelBlock.Table.DataTemplate);
            xptChannelRows.AddRange(xptChannelBlock.Table.RowParams);

            //特殊处理：初次创建窗口，改变tab标签
            if (args == null)
            {
                foreach (RowItemParam item in xptChannelRows)
                {
                    SetChannelTXContactPb(item, xptContactsBlock, relation);
                }
                return null;
            }

            if (args.Source == UpdateSource.用户交互)
            {
                // An edit in a contact row changes the contacts offered on every channel row.
                if (args.GetBlockId() == callIDConfig.BlockId)
                {
                    foreach (RowItemParam item in xptChannelRows)
                    {
                        SetChannelTXContactPb(item, xptContactsBlock, relation);
                    }
                    return null;
                }
                #region 用户修改【信道】TX联系人
                //当前行的是主动方数据
                var rowArgs = args as RowValueChangedArgs;
                if (rowArgs.ParamId != pb_InitiativeConfig.ParamId)
                {
                    return null;
                }

                // The call type is taken from the index-3 parameter in the edited channel row. The
                // value is reset first and the list rebuilt second, so the new range is built for
                // the type just set.
                var callIDPb = rowArgs.CurrentRow.GetParamByParamId(pb_InitiativeConfig.ParamId);
                var channelTxContactPbPb = rowArgs.CurrentRow.GetParamByParamId(pb_PassivityConfig.ParamId);//TX联系人
                DialIdType dialIdType = callIDPb.Value.AnalyzingDialIdType();//根据值字符串可以解析出idType
                ReSetChannelTxIdPbValue(dialIdType, channelTxContactPbPb);
                SetChannelTXContactPb(rowArgs.CurrentRow, xptContactsBlock, relation);//条件相同则需要更新当前tablePb集合数据
                #endregion
                // Only the TX contact parameter is reported as changed; the bulk refresh paths
                // return null.
                return new List<ParamBase> { channelTxContactPbPb };
            }
            //信道TxId的范围取决于联系人【对讲机呼叫类型】的值[0,240]和[255]
            else if (args.Source == UpdateSource.表格插入行 || args.Source == UpdateSource.表格追加行 || args.Source==UpdateSource.导出 || args.Source==UpdateSource.导入 || args.Source==UpdateSource.表格删除行 )
            {
                //改变通讯录联系人呼叫类型，需要更新下拉列表和数量
                if (args.GetBlockId()!= callIDConfig.BlockId)
                {
                    return null;
                }

                foreach (RowItemParam item in xptChannelRows)
                {
                    SetChannelTXContactPb(item, xptContactsBlock, relation);
                }
            
            }
            return null;
        }

        
        /// <summary>
        /// 根据callIdtype重新设置tx联系人占位符值
        /// </summary>
        /// <param name="dialIdType"></param>
        /// <param name="ChannelTxContactPb"></param>
        void ReSetChannelTxIdPbValue(DialIdType dialIdType, ParamBase ChannelTxContactPb)
        {
            // Each call type gets a default value. 发送选呼 gives "0" and 全呼 gives "255", and both
            // lock the field. 组呼 and 私呼 give "1" and leave it editable. Any other type only has
            // its DialIdType and DialRuleType set.
            ChannelTxContactPb.DialIdType = dialIdType;
            ChannelTxContactPb.DialRuleType = DialRuleType.预设值;
            if (dialIdType == DialIdType.发送选呼)
            {
                ChannelTxContactPb.SetRamValue("0", false);
                ChannelTxContactPb.Enable = false;
            }
            if (dialIdType == DialIdType.组呼)
            {
                ChannelTxContactPb.SetRamValue("1", false);
                ChannelTxContactPb.Enable = true;

            }
            if (dialIdType == DialIdType.私呼)
            {
                ChannelTxContactPb.SetRamValue("1", false);
                ChannelTxContactPb.Enable = true;
            }
            if (dialIdType == DialIdType.全呼)
            {
                ChannelTxContactPb.SetRamValue("255", false);
                ChannelTxContactPb.Enable = false;
            }
        }

        void SetChannelTXContactPb(RowItemParam ChannelRow, BlockData XPTContactBlock,ComplexLink relation)
        {
            // Initiative index 0 is the alias, 1 the call ID, 2 the call type and 3 the channel's
            // type source; passive block index 0 names the TX contact parameter.
            var ContactAliasConfig= relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var CallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var CallIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var TxPbConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var RxPbConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            if (ChannelRow == null)
            {
                return;
            }
            ParamBase TxPb = ChannelRow.GetParamByParamId(TxPbConfig.ParamId);
            ParamBase ChannelTxContactsID_pb = ChannelRow.GetParamByParamId(RxPbConfig.ParamId);
            // Rows missing either parameter are left untouched.
            if (TxPb == null || ChannelTxContactsID_pb == null)
            {
                return;
            }
            DialIdType dialIdType = TxPb.Value.AnalyzingDialIdType();
            ChannelTxContactsID_pb.DialRuleType = DialRuleType.预设值;
            ChannelTxContactsID_pb.DialIdType = dialIdType;
            Dictionary<int, string> TXContactDic = new Dictionary<int, string>();  //通讯录联系人[IDValue,AliasValue]
            // Matches contacts whose call-type value is the text of the enum's integer value, so
            // the type column must hold plain integer strings for a contact to be offered.
            List<RowItemParam> rows = XPTContactBlock.Table.RowParams.Where(x => x.GetParamByParamId(CallTypeConfig.ParamId).Value == ((int)dialIdType).ToString()).ToList();
            rows.ForEach(x => 
            {
                ParamBase xptContactIDPb = x.GetParamByParamId(CallIDConfig.ParamId);
                ParamBase nameAliasPb = x.GetParamByParamId(ContactAliasConfig.ParamId);
                int contactId;
                if (xptContactIDPb != null && nameAliasPb != null && int.TryParse(xptContactIDPb.Value, out contactId) && !TXContactDic.ContainsKey(contactId))
                {
                    // A repeated contact ID keeps its first entry, and an empty or non-numeric
                    // ID is skipped.
                    TXContactDic.Add(contactId, nameAliasPb.Value);
                }
            });//获取当前通讯录的所有满足条件的联系人和别名

            // The range is set before switching to a drop-down, and range markers are hidden, so
            // the user sees alias entries rather than bounds.
            SetChannelTXContactRange(dialIdType, ChannelTxContactsID_pb, TXContactDic);
            ChannelTxContactsID_pb.SetUiType(ParamUiType.下拉列表);
            ChannelTxContactsID_pb.IsShowPointValueRange = false;
        }
        /// <summary>
        /// 根据当前信道1单元和目标 通讯录n单元数据 设置其范围和默认值
        /// </summary>
        /// <param name="ChannelTxContactsID_pb"></param>
        /// <param name="XPTContactBlock"></param>
        void SetChannelTXContactRange(DialIdType dialIdType,ParamBase ChannelTxContactsID_pb, Dictionary<int, string> TXContactDic  )
        {
            if (ChannelTxContactsID_pb == null)
            {
                return;
            }
            // 无效呼叫 and any unlisted type fall back to 0 to 1.
            int minValue = 0;
            int maxValue = 1;
            switch (dialIdType)
            {
                case DialIdType.无效呼叫:
                    break;
                case DialIdType.私呼:
                    minValue = 1;
                    maxValue = 65023;
                    break;
                case DialIdType.组呼:
                    minValue = 1;
                    maxValue = 240;
                    break;
                case DialIdType.全呼:
                    minValue = 1;
                    maxValue = 255;
                    break;
                case DialIdType.发送选呼:
                    minValue = 0;
                    maxValue = 1;
                    break;
                default:
                    break;
            }
            // The list always starts with the numeric range and then holds one entry per contact.
            // For example, 组呼 with contact 5 named A gives "RAM:[1,240],UI:[1,240],Step:1"
            // followed by "RAM:5,UI:A".
            string rangeString = GetRangeString(minValue, maxValue);
            List<string> rngeStrings = new List<string>();
            rngeStrings.Add(rangeString);
            //TXContactDic是满足条件的通讯录联系人字典集
            foreach (var keyvalue in TXContactDic)
            {
                string keyValueString = GetKeyValueString(keyvalue.Key, keyvalue.Value);
                // Skips an entry whose text is already in the list.
                if (!rngeStrings.Contains(keyValueString))
                {
                    rngeStrings.Add(keyValueString);
                }
            }
            string[] ranges = rngeStrings.ToArray();
            ChannelTxContactsID_pb.SetRange(ranges,false); 
        }

        string GetKeyValueString(int key,string value)
        {
            // Formats one drop-down item mapping a stored ID to the alias shown; for example, 12
            // and "Desk" become "RAM:12,UI:Desk".
            return string.Format("RAM:{0},UI:{1}", key, value);
        }

        string GetRangeString(int min,int max , string uiMin = null, string uiMax = null)
        {
            // UI bounds copy the RAM bounds unless both uiMin and uiMax are given; one alone is
            // ignored.
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            else
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max,uiMin,uiMax);
            }
        }
        #endregion
    }
}
