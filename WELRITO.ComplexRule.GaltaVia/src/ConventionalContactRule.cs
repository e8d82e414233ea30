/*
 * Fills the selectable value lists of contact-related parameters from a contact table, for the
 * rule type and product type the two overrides report. The block of the first initiative entry is
 * the contact table. Its type, id and alias columns give id-to-alias lists. Each row of the
 * passive table gets a list filtered by the type parsed from the row's own number. The
 * emergency-contact parameter gets the Tel contacts. When the trigger way is 2, each row of a
 * further list block gets a list filtered by that row's own type. The parameters are changed in
 * place inside their blocks.
 */
namespace WELRITO.ComplexRule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;

    /// <summary>
    /// 常规联系人联动规则类
    /// </summary>
	public class ConventionalContactRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动规则类型
        /// </summary>
        /// <returns>联动规则类型</returns>
        public override int GetLinkType()
        {
            return 2019;
        }
        /// <summary>
        /// 获取联动规则产品类型
        /// </summary>
        /// <returns>联动规则产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PhmIp;
        }
        /// <summary>
        /// 应用联动规则包含数据类型转换的函数 PassivityParams
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">从动参数</param>
        /// <param name="relation">关系配置对象</param>
        /// <param name="args">更新参数</param>
        /// <param name="template">模板对象</param>
        /// <returns>对应的从动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null, empty or missing inputs end the rule with null, which reports that nothing was
            // applied.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false || args == null)
            {
                return null;
            }

            // Lists are rebuilt only on checkbox, init and add-row updates; any other update
            // source leaves existing ranges untouched and returns null.
            if (args.Source != UpdateSource.CheckBoxUpdate && args.Source != UpdateSource.InitUpdate && args.Source != UpdateSource.AddRowUpdate)
            {
                return null;
            }

            // Initiative entries are matched by Index: 3 is the contact type column, 2 the contact
            // id and 1 the alias, each resolved to the ParamBase with the same Id.
            var contact_type_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 3).ParamId);
            var contact_id_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 2).ParamId);
            var contact_alias_pb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(r => r.Index == 1).ParamId);



            // The contact table is looked up with true and the passive blocks with false as the
            // third FindBlockData argument.
            var gcf_block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault().BlockId, template, true);
            var pam_block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r=>r.Index == 0).BlockId, template,false);
            // Passive entries: Index 0 is both the per-row target parameter and the source of the
            // table block, Index 1 is the number read from each row, and Index 2 names the
            // emergency-contact parameter and its block.
            var ec_num_id = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var ec_type_id= relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var ec_ecl_block = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r => r.Index == 2).BlockId, template,false);
            var digitalEmergencyContactId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            // Any missing block, contact column or passive table stops the rule before a range is
            // set.
            if (gcf_block == null || pam_block == null || contact_type_pb == null || contact_id_pb == null || contact_alias_pb == null || pam_block.Table == null || pam_block.Table.RowParams == null||ec_ecl_block==null)
            {
                return null;
            }


            // DataTemplate is placed first so the template for new rows gets the same list as the
            // existing rows.
            List<RowItemParam> rows = new List<RowItemParam> { pam_block.Table.DataTemplate };
            rows.AddRange(pam_block.Table.RowParams);

            foreach (var row in rows)
            {
                if (row != null)
                {
                    var ec_num_param = row.GetParamByParamId(ec_num_id);
                    var ec_type_param = row.GetParamByParamId(ec_type_id);

                    if (ec_num_param != null&& ec_type_param!=null)
                    {
                        // The number is parsed into a DialIdType, and its integer value is
                        // compared as a string with each contact's type column. For example, a
                        // parsed type whose integer is 1 keeps only contact rows whose type value
                        // is "1".
                        var ec_num_type = ConventionalDialExtend.AnalyzingDialIdType(ec_num_param.Value);
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        gcf_block.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value==((int)ec_num_type).ToString()).ToList().ForEach(x => {
                            var bd = x.GetParamByParamId(contact_id_pb.Id);
                            var @in = x.GetParamByParamId(contact_alias_pb.Id);
                            if (bd != null && @in != null)
                            {
                                // A contact id that appears twice among the matching rows keeps
                                // the alias of its last row.
                                dic[bd.Value] = @in.Value;
                            }
                        });
                        // The id-to-alias map goes onto the Index 0 parameter, not onto the
                        // number, and the UI type switches it to an editable, searchable list.
                        ec_type_param.SetRange(dic, true);
                        ec_type_param.SetUiType(ParamUiType.ListEditAndSearch);
                    }

                }
            }
            // The emergency-contact parameter is searched in the block's Params. It lists only
            // contacts whose type is DialIdType.Tel, whatever the numbers in the table hold.
            var emergencyParam = ec_ecl_block.Params.FirstOrDefault(x => x.ParamId == digitalEmergencyContactId);
            if (emergencyParam != null)
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                gcf_block.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value == ((int)DialIdType.Tel).ToString()).ToList().ForEach(x => {
                    var bd = x.GetParamByParamId(contact_id_pb.Id);
                    var @in = x.GetParamByParamId(contact_alias_pb.Id);
                    if (bd != null && @in != null)
                    {
                        dic[bd.Value] = @in.Value;
                    }
                });
                emergencyParam.SetRange(dic, true);
                emergencyParam.SetUiType(ParamUiType.ListEditAndSearch);
            }
            // The per-row lists of the further list block are built only when the relation's
            // TiggerWay is 2.
            if (relation.TiggerWay == 2)
            {
                var rxEnIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
                var rxContactAliasIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                var rxContactTypeIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;

                var rxListBlockConfig = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(r => r.Index == 3).BlockId, template, false);

                if (rxListBlockConfig != null)
                {
                    foreach (var row in rxListBlockConfig.Table.RowParams)
                    {
                        // Each row's list starts with "0" mapped to the localized None text. A
                        // repeated id, or a contact id "0", keeps the alias of its last row.
                        Dictionary<string, string> dic = new Dictionary<string, string>() { { "0", LanguagePackage.FindKey("None") } };

                        // Index 4 is read as a flag (rxEn), Index 5 as the row's contact type, and
                        // Index 3 is the parameter that receives the list.
                        var rxEn = row.GetParamByParamId(rxContactAliasIndex);
                        var contactType = row.GetParamByParamId(rxContactTypeIndex);
                        var ec_num_param = row.GetParamByParamId(rxEnIndex);

                        // A row whose Index 4 value is "1" and whose type is "255" keeps its
                        // current range.
                        if (!(rxEn.Value =="1" && contactType.Value == "255"))
                        {
                            // Contacts are chosen by string equality with this row's type value,
                            // so each row can offer a different list.
                            List<RowItemParam> list = gcf_block.Table.RowParams.Where(x => x.GetParamByParamId(contact_type_pb.Id).Value == contactType.Value).ToList();
                            if (list != null && list.Count > 0)
                            {
                                foreach (var contactRow in list)
                                {
                                    var contactIdParam = contactRow.GetParamByParamId(contact_id_pb.Id);
                                    var contactAliasParam = contactRow.GetParamByParamId(contact_alias_pb.Id);
                                    dic[contactIdParam.Value] = contactAliasParam.Value;
                                }
                                // The range is set only when at least one contact matched, so a
                                // type with no contacts leaves the row's old range in place rather
                                // than a None-only list.
                                ec_num_param.SetRange(dic, true);
                            }
                        }
                    }
                }
            }
            // The passive collection itself is returned unchanged, since every change was made on
            // parameters inside the blocks.
            return passivityParamBases;
        }
    }
}
