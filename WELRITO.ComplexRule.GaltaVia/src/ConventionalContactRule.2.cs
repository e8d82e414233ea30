/*
 * Fills the option lists of number parameters from a local address book table, but only for UI
 * edits, full-table updates and table row additions. For each row of the quick-dial table, and for
 * its data template, the address book rows whose type matches that row's dial type become a
 * number-to-alias list on the row's number parameter. A separate handle ID parameter gets a list
 * built from the address book rows of PTP type. When the link's trigger way is 2, each row of a
 * linked table also gets a list that starts with a "0" None entry, taken from the address book
 * rows whose type equals that row's type value. Any missing input or lookup returns null.
 * Otherwise the incoming passive collection is returned.
 */
using DotNet.Language;
using DotNet.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.GroupService;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 根据当前号码类型，更新下拉列表本地号簿
    /// </summary>
    public class ConventionalContactRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2019;//这个key是特殊值，万能通讯录对应的被动链ID
        }

        /// <summary>
        /// 指定产品型号
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2CPS;
        }

        /// <summary>
        /// All changes are made in place on parameters reached through BlockDataFactory lookups.
        /// The method returns either null or the same passivityParamBases object it was given.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if(initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // Any other update source leaves every option list as it is.
            if(args.Source != UpdateSource.FromUi && args.Source != UpdateSource.FromAllTable && args.Source != UpdateSource.FromTableAdd)
            {
                return null;
            }
            //主动链参数
            var contact_type_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 3).ParamId);//通讯录类型
            var contact_id_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 2).ParamId);//本地通讯录号码
            var contact_alias_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 1).ParamId);//本地通讯录显示名
            //被动链参数
            var sourceTableData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault().BlockId, template, true);////本地通讯录表
            var updateTableData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r => r.Index == 0).BlockId, template, false);
            // Passive index 0 names both the quick-dial table's block and its number column, and
            // index 1 names the column that holds each row's dial type.
            int QuickDilaListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int QuickDilaNumberId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;


            // Index 2 points to a different block. Its handle ID parameter is searched among the
            // block's plain Params, not among table rows.
            var QuickDialListBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r => r.Index == 2).BlockId, template, false);
            int PtpContactId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            if (sourceTableData == null || updateTableData == null || contact_alias_pb == null || contact_id_pb == null || contact_type_pb == null || updateTableData.Table == null || updateTableData.Table.RowParams == null || QuickDialListBlockData == null)
            {
                return null;
            }

            // The DataTemplate goes through the same loop as the real rows, so it gets the same
            // kind of option list.
            List<RowItemParam> updateRowItemParam = new List<RowItemParam>();
            updateRowItemParam.Add(updateTableData.Table.DataTemplate);
            updateRowItemParam.AddRange(updateTableData.Table.RowParams);

            foreach (var item in updateRowItemParam)
            {
                if(item == null)
                {
                    continue;
                }
                var targetContactTypePb = item.GetParamByParamId(QuickDilaListId);
                var targetContactNoPb = item.GetParamByParamId(QuickDilaNumberId);
                if (targetContactTypePb == null || targetContactNoPb == null)
                {
                    continue;
                }
                // The row's dial type is parsed into a DialIdType, and its integer value as text
                // is compared with the address book type column. For example, an enum value of 2
                // matches address book rows whose type text is "2".
                DialIdType targetContactType = targetContactTypePb.Value.AnalyzingDialIdType();//快拨号类型
                Dictionary<string, string> dic = new Dictionary<string, string>();
                var list = sourceTableData.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value == ((int)targetContactType).ToString()).ToList();
                list.ForEach(x =>
                {
                    var contact_id = x.GetParamByParamId(contact_id_pb.Id);
                    var contact_alias = x.GetParamByParamId(contact_alias_pb.Id);
                    if (contact_id != null && contact_alias != null)
                    {
                        // A number that appears twice keeps the alias of its last row.
                        dic[contact_id.Value] = contact_alias.Value;
                    }
                });
                // If no address book row matches, dic is empty and an empty range is still set.
                targetContactNoPb.SetRange(dic, true);
                targetContactNoPb.SetUiType(ParamUiType.EditComCbx);
            }

            // This list is built once, separately from the quick-dial rows, and uses only address
            // book rows whose type equals PTPDialId.
            var phoneIdPb = QuickDialListBlockData.Params.FirstOrDefault(x => x.ParamId == PtpContactId);//手柄ID参数
            if(phoneIdPb != null)
            {
                Dictionary<string, string> phoneIdDic = new Dictionary<string, string>();

                //筛选出本地通讯录类型为ptp通话的那行数据
                var sptcRowItems = sourceTableData.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value == ((int)DialIdType.PTPDialId).ToString()).ToList();
                sptcRowItems.ForEach(x =>
                {
                    var contact_id = x.GetParamByParamId(contact_id_pb.Id);
                    var contact_alias = x.GetParamByParamId(contact_alias_pb.Id);
                    if (contact_id != null && contact_alias != null)
                    {
                        phoneIdDic[contact_id.Value] = contact_alias.Value;
                    }
                });
                phoneIdPb.SetRange(phoneIdDic, true);
                phoneIdPb.SetUiType(ParamUiType.EditComCbx);
            }
            
            //通话关联
            if (relation.TiggerWay == 2)
            {
                int _updateDialTableId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;//更新表格ID
                int _updateTableParamType = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;//更新参数类型
                int _updateDialNoValue = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;//被动链号码参数ID
                var _updateContactLinkDial = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r => r.Index == 3).BlockId, template, false);//联动更新的电话本
                // Every row of the linked table gets its own dictionary, built from that row's own
                // type value.
                if (_updateContactLinkDial != null)
                {
                    foreach (var row in _updateContactLinkDial.Table.RowParams)//遍历表的每行
                    {
                        // Every list starts with a "0" entry labelled None. An address book
                        // number "0", or a repeated number, keeps the alias of its last row.
                        Dictionary<string, string> dic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };
                        var idPb = row.GetParamByParamId(_updateDialNoValue);
                        var updateTableParamType = row.GetParamByParamId(_updateTableParamType);
                        var _updateTable = row.GetParamByParamId(_updateDialTableId);

                        // A row is skipped only when its number is "1" and its type is "255" at
                        // the same time. A number of "1" with a type of "3", for example, still
                        // gets a list.
                        if (idPb.Value != "1" || updateTableParamType.Value != "255")
                        {
                            // Here the address book type is compared directly with the row's type
                            // text, without parsing it into a DialIdType as the quick-dial pass
                            // does.
                            var list = sourceTableData.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value == updateTableParamType.Value).ToList();  //联合点击时查出表与表的Type对应的表
                            // ToList never returns null, so this check really tests for matches.
                            // With no matches, the table parameter keeps its previous range
                            // instead of getting a list with only None.
                            if (list != null && list.Count > 0)
                            {
                                foreach (var contactItem in list)
                                {
                                    var contact_id = contactItem.GetParamByParamId(contact_id_pb.Id);
                                    var contact_alias = contactItem.GetParamByParamId(contact_alias_pb.Id);
                                    dic[contact_id.Value] = contact_alias.Value;
                                }
                                _updateTable.SetRange(dic, true);
                            }
                        }
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
