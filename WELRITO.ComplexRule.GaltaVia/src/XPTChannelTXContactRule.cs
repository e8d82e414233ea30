/*
 * Keeps each channel row's TX contact ID param in step with the contact table. The channel's call
 * type gives a dial type. The contact ID range is then built from one numeric min–max span plus
 * one fixed entry per contact row of that call type, keyed by call ID and labelled with the
 * contact alias. The range is rebuilt for every channel row on the first run without args and on
 * row edits or table changes in the contact block. A call type change on a single channel row also
 * resets that row's contact ID value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class XPTChannelTXContactRule : ComlpexRuleBase
    {
        public override int GetLinkType() => 2067;
        public override LinkProductType GetProdcutType() => LinkProductType.XPR;

        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase? template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            // Template and block loads and zone add or delete events skip the rule completely.
            if (args != null)
            {
                if (args.Source == UpdateSource.TemplateBlockLoaded
                    || args.Source == UpdateSource.TemplateLoaded
                    || args.Source == UpdateSource.ZoneAdded
                    || args.Source == UpdateSource.ZoneDel)
                {
                    return null;
                }
            }

            //获取主动块的参数
            var ChannelContactAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            // The Index 1 entry is used here only for its block id, which locates the contact
            // table, and Index 3 names the channel's call type param.
            var ChannelCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            //获取被动块的参数
            var ChannelTxContactIDConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            //获取主动块
            var XPTContactBlock =
                BlockDataFactory.Instance.FindBlockData(ChannelContactAliasConfig.BlockId, template);
            //获取被动块
            var ChannelZoneBlock =
                BlockDataFactory.Instance.FindBlockData(ChannelTxContactIDConfig.BlockId, template);

            // Both blocks must be tables, because the ranges come from contact rows and are
            // written into channel rows.
            if (XPTContactBlock == null || ChannelZoneBlock == null || ChannelZoneBlock.Table == null ||
                XPTContactBlock.Table == null)
            {
                return null;
            }

            List<RowItemParam> ChannelZoneRows = new List<RowItemParam>();
            // The DataTemplate row goes first and is updated along with every existing channel
            // row.
            ChannelZoneRows.Add(ChannelZoneBlock.Table.DataTemplate);
            ChannelZoneRows.AddRange(ChannelZoneBlock.Table.RowParams);

            if (args == null) //主动块
            {
                foreach (var ChannelRow in ChannelZoneRows)
                {
                    SetChannelTXContactPb(ChannelRow, XPTContactBlock, relation);
                }
                return null;
            }
            else if (args.Source == UpdateSource.TableRowValueChanged && args.GetBlockId() == ChannelContactAliasConfig.BlockId)
            {
                // An edit in a contact row changes the contacts offered on every channel row.
                foreach (var ChannelRow in ChannelZoneRows)
                {
                    SetChannelTXContactPb(ChannelRow, XPTContactBlock, relation);
                }
                return null;
            }
            else if (args.Source == UpdateSource.TableRow) //主动块行数据变化的事件
            {
                // Only a change to the call type param matters. The row's contact ID value is
                // reset for the new dial type, then that row's range is rebuilt, and the changed
                // param is returned.
                var rowValueChangedArgs = args as RowValueChangedArgs;
                if (rowValueChangedArgs.ParamId != ChannelCallTypeConfig.ParamId)
                {
                    return null;
                }

                var tmpChannelTxContactIDPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(ChannelCallTypeConfig.ParamId);
                var currentChannelTxContactIDPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(ChannelTxContactIDConfig.ParamId);
                var currentDialId = ConventionalDialExtend.AnalyzingDialIdType(tmpChannelTxContactIDPb.Value);
                ReSetChannelTxIdPbValue(currentDialId, currentChannelTxContactIDPb);

                SetChannelTXContactPb(rowValueChangedArgs.CurrentRow, XPTContactBlock, relation);
                return new List<ParamBase>() { currentChannelTxContactIDPb };
            }
            else if (args.Source == UpdateSource.TableRowAdded || //主动块数据发生变化的事件
                     args.Source == UpdateSource.TableCopied || args.Source == UpdateSource.TablePasted ||
                     args.Source == UpdateSource.TableCreated || args.Source == UpdateSource.TableDeleted)
            {
                // A structural table event counts only when it comes from the contact block.
                // Changes elsewhere leave the channel ranges unchanged.
                if (args.GetBlockId() != ChannelContactAliasConfig.BlockId)
                {
                    return null;
                }
                foreach (var ChannelRow in ChannelZoneRows)
                {
                    SetChannelTXContactPb(ChannelRow, XPTContactBlock, relation);
                }
            }
            return null;
        }


        /// <summary>
        /// Sets the dial types on the contact ID param, then picks a default value by dial type.
        /// None gives "0", disabled. Active and Group give "1", enabled. Radio gives "255",
        /// disabled. Any other dial type changes only the two type properties.
        /// </summary>
        private void ReSetChannelTxIdPbValue(DialIdType dialIdType,ParamBase ChannelTxContactPb)
        {
            ChannelTxContactPb.DialIdType = dialIdType;
            ChannelTxContactPb.DialRuleType = DialRuleType.Identity;
            if (dialIdType == DialIdType.None)
            {
                ChannelTxContactPb.SetRamValue("0");
                ChannelTxContactPb.Enable = false;
            }
            if (dialIdType == DialIdType.Active)
            {
                ChannelTxContactPb.SetRamValue("1");
                ChannelTxContactPb.Enable = true;
            }
            if (dialIdType == DialIdType.Group)
            {
                ChannelTxContactPb.SetRamValue("1");
                ChannelTxContactPb.Enable = true;
            }
            if (dialIdType == DialIdType.Radio)
            {
                ChannelTxContactPb.SetRamValue("255");
                ChannelTxContactPb.Enable = false;
            }
        }

        /// <summary>
        /// Rebuilds one channel row's contact ID range from the contact table. The row is skipped
        /// when it is null or lacks the call type or contact ID param. The row's stored value is
        /// not changed here.
        /// </summary>
        private void SetChannelTXContactPb(RowItemParam ChannelRow, BlockData XPTContactBlock, ComplexLink relation)
        {
            //获取主动块的参数
            var ContactAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var CallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var CallIDConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var ChannelCallTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            //获取被动块的参数
            var ChannelTxContactIDConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            if (ChannelRow == null)
            {
                return;
            }
            var tmpChannelTxContactIDPb = ChannelRow.GetParamByParamId(ChannelCallTypeConfig.ParamId);
            var currentChannelTxContactIDPb = ChannelRow.GetParamByParamId(ChannelTxContactIDConfig.ParamId);

            if (tmpChannelTxContactIDPb == null || currentChannelTxContactIDPb == null)
            {
                return;
            }

            // The dial type comes from the call type value on the channel row and then chooses
            // both the numeric span and which contact rows are offered.
            var currentDialId = ConventionalDialExtend.AnalyzingDialIdType(tmpChannelTxContactIDPb.Value);
            currentChannelTxContactIDPb.DialRuleType = DialRuleType.Identity;
            currentChannelTxContactIDPb.DialIdType = currentDialId;

            //动态设置范围
            Dictionary<int, string> TXContactDic = new Dictionary<int, string>();
            // A contact row matches when its call type value equals the dial type's integer value
            // as a string.
            XPTContactBlock.Table.RowParams
                .Where(x => x.GetParamByParamId(CallTypeConfig.ParamId).Value == ((int)currentDialId).ToString())
                .ToList()
                .ForEach(x =>
                {
                    var TXContactAliasPb = x.GetParamByParamId(CallIDConfig.ParamId);
                    var TXContactPb = x.GetParamByParamId(ContactAliasConfig.ParamId);

                    int contactId;
                    if (TXContactAliasPb != null && TXContactPb != null && int.TryParse(TXContactAliasPb.Value, out contactId) && !TXContactDic.ContainsKey(contactId))
                    {
                        // A repeated call ID keeps its first contact, and an empty or non-numeric
                        // ID is skipped.
                        TXContactDic.Add(contactId, TXContactPb.Value);
                    }
                });

            SetChannelTXContactRange(currentDialId, currentChannelTxContactIDPb, TXContactDic);

            // The param becomes a combo box that offers the listed entries, and
            // SetChannelTXContactRange above supplies a typed range as well.
            currentChannelTxContactIDPb.SetUiType(ParamUiType.ComboEditBoxList);
            currentChannelTxContactIDPb.IsShowPointValueRange = false;
        }


        private void SetChannelTXContactRange(DialIdType dialIdType, ParamBase ChannelTxContactsID_pb, Dictionary<int, string> TXContactDic)
        {
            if (ChannelTxContactsID_pb == null)
            {
                return;
            }

            int min = 0;
            int max = 1;
            // Spans by dial type are None 0–1, Active 1–65023, Group 1–240 and Radio 1–255. Any
            // other dial type keeps the initial 0–1.
            switch (dialIdType)
            {
                case DialIdType.None:
                    min = 0;
                    max = 1;
                    break;
                case DialIdType.Active:
                    min = 1;
                    max = 65023;
                    break;
                case DialIdType.Group:
                    min = 1;
                    max = 240;
                    break;
                case DialIdType.Radio:
                    min = 1;
                    max = 255;
                    break;
            }

            var MinMaxStr = GetRangeString(min, max);
            List<string> range = new List<string>
            {
                MinMaxStr
            };
            // For example, Group with one matching contact (call ID 5, alias "Team A") gives
            // "RAM:[1,240],UI:[1,240],Step:1" followed by "RAM:5,UI:Team A". Equal strings are
            // added only once.
            foreach (var TXContact in TXContactDic)
            {
                var TXContactRange = GetKeyValueString(TXContact.Key, TXContact.Value);
                if (!range.Contains(TXContactRange))
                {
                    range.Add(TXContactRange);
                }
            }

            var arr = range.ToArray();
            ChannelTxContactsID_pb.SetRange(arr, false);
        }

        string GetKeyValueString(int key, string value)
        {
            return string.Format("RAM:{0},UI:{1}", key, value);
        }

        /// <summary>
        /// Without both UI bounds, the UI span repeats the RAM span. Every call in this class
        /// passes only min and max.
        /// </summary>
        string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
    }
}
