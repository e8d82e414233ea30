/*
 * Applies the linkage rule driven by the system-mode parameter, which selects CPSX or MPT1343
 * dialing, to dependent parameters and table blocks. Both overrides branch on the arguments. Null
 * arguments mean a first pass: it loads the MPT1343 plan and the CPSX scheme into their
 * singletons, then brings existing values and templates in line with the current mode. A
 * ValueChangedArgs for the mode parameter goes to the Cpsx or Mpt1343 methods instead, which reset
 * values, clear tables and fill templates with the first dial ids from those singletons. All dial
 * formatting goes through MPTRuleHelper.
 */
using System.Linq;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 大区通信系统模式变更规则处理
    /// 拥有此规则的Relation将在数据集合中自动最左排序
    /// </summary>
    public class MptSystemChangedRule_Helps : ComlpexRuleBase
    {
        #region Fields

        /// <summary>
        /// UI value written to the radio id parameter when the mode switches to CPSX.
        /// </summary>
        string _defaultCpsxRaidoId = "20020200";
        /// <summary>
        /// Written on a switch to CPSX to both the single-group id parameter and the S1/S2
        /// temporary transfer number, so those two parameters end up with the same value.
        /// </summary>
        string _defaultCpsxPrivateContactId = "20020201";
        string _defaultCpsxGroupContactId = "20020901";
        /// <summary>
        /// Prefix of the radio id under MPT1343; the fleet number and preset number from the first
        /// address plan row are appended to it.
        /// </summary>
        string _defaultNpUiValue = "200";
        string _defaultPSTNIdUiValue = "00000000";
        string _defaultPABXIdUiValue = "1000";
        /// <summary>
        /// PSTN access number written into the private contact and sub-group templates on a mode
        /// change, in both modes.
        /// </summary>
        string _defaultPSTNPhoneUiValue = "0";
        string _defaultPABXPhoneUiValue = "0";

        #endregion

        #region CPSX模式下的静态规则处理

        /// <summary>
        /// 对CPSX模式下ParamBase的静态规则处理
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        private ICollection<ParamBase> ParamCpsxRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Only the presence of the SystemMode entry in the relation is checked; its value is
            // not read here, because AppliedPassivityParamRule calls this method only after it has
            // read CPSX from the changed parameter.
            var selectedItem = relation.InitiativeParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.Initiative.SystemMode);

            if (selectedItem == null)
                return null;

            // Both private contact parameters go back to their own DefaultValue first, so values
            // chosen under the previous mode are replaced before the CPSX values are applied.
            // Either one may be missing; only the ones found are reset.
            var privateContactConfig =
                base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                    (int)MptSystemChangedRuleHelper.MptParam.PrivateContact);
            var privateContactIdConfig =
                base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                    (int)MptSystemChangedRuleHelper.MptParam.PrivateContactId);

            if (privateContactConfig != null)
            {
                privateContactConfig.SetRamValue(privateContactConfig.DefaultValue);
            }

            if (privateContactIdConfig != null)
            {
                privateContactIdConfig.SetRamValue(privateContactIdConfig.DefaultValue);
            }

            // The ignore-scheme parameter is found in two steps: the relation entry by index, then
            // the passive parameter by that entry's ParamId. If either is missing, the step is
            // skipped and the method goes on.
            var mptIgnoreSchemeConfig = relation.PassivityParamCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptParam.mptIgnoreScheme);
            if (mptIgnoreSchemeConfig != null)
            {
                var mptIgnoreScheme = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);
                if (mptIgnoreScheme != null)
                {
                    // CPSX模式下 计划缺失可用 1 不忽略计划
                    mptIgnoreScheme.Enable = false;
                    // Under CPSX the flag is disabled and pinned to "0", so the user cannot change
                    // it while this mode is active. ParamMpt1343Rule only enables it again and
                    // leaves this value in place.
                    mptIgnoreScheme.Value = "0";
                }
            }

            var radioIdConfig = relation.PassivityParamCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptParam.RadioId);

            if (radioIdConfig != null)
            {
                var radio = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);
                if (radio != null)
                {
                    // The aided info is switched to CPSX address dialing first, and the default UI
                    // value is written afterwards. Every dial parameter in this file follows the
                    // same order: set the info, then set the value.
                    MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.Address, radio);

                    radio.SetUIValue(_defaultCpsxRaidoId);
                }
            }

            #region 无线C网组呼号码

            var wirelessCGroupContatIDConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXSINGLEGROUPID);

            if (wirelessCGroupContatIDConfig != null)
            {
                // Although it is looked up under the single-group id index, this parameter gets
                // Address formatting, not Group. It receives the same default as the S1/S2
                // transfer number below.
                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.Address, wirelessCGroupContatIDConfig);
                wirelessCGroupContatIDConfig.SetUIValue(_defaultCpsxPrivateContactId);
            }

            #endregion

            #region S1区域内 | S2区域间

            var cpsxPrivateContactIdConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactIdConfig);
            var cpsxPrivateContactNumConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXSendRealCalledNumConfig);
            var cpsxPrivateContactTempTransferNumConfig = base.GetPassivityPbByRelationIndex(relation,
                passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactTempTransferNumConfig);

            // All three S1/S2 parameters must exist; if any is missing, none of them is touched.
            // The id and the send-real-called-number switch are both reset to "0". Only the
            // transfer number gets CPSX address formatting and a default value.
            if (cpsxPrivateContactIdConfig != null
                && cpsxPrivateContactNumConfig != null
                && cpsxPrivateContactTempTransferNumConfig != null)
            {
                cpsxPrivateContactIdConfig.SetRamValue((0).ToString());
                cpsxPrivateContactNumConfig.SetRamValue((0).ToString());

                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.Address, cpsxPrivateContactTempTransferNumConfig);

                cpsxPrivateContactTempTransferNumConfig.SetUIValue(_defaultCpsxPrivateContactId);
            }

            #endregion

            #region 电话方案-公网

            var pstnAccessSchemeConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.PstnAccessScheme);

            // A missing PSTN scheme parameter ends the method early, but it still returns the
            // passive collection as a result. The resets made above stay in place, because they
            // changed the parameters directly.
            if (pstnAccessSchemeConfig == null)
                return passivityParamBases;

            // Under CPSX the PSTN scheme keeps whatever value it had under MPT1343. Its validation
            // result is set to passed and it is disabled, so that value cannot be edited in this
            // mode.
            pstnAccessSchemeConfig.SetValidateResult(ErrorTypeEnum.Passed); //CPSX模式规则
            pstnAccessSchemeConfig.Enable = false;

            #endregion

            return passivityParamBases;
        }

        private ICollection<BlockData> BlockCpsxRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, DialRuleType currentDialRule, TemplateBase template = null)
        {
            // The four group-style block entries are looked up by relation index. A missing one
            // becomes null, and CpsxGroupContactData returns at once when passed null, so that
            // block is left as it was.
            var cpsxSingleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxSingleGroup);

            var cpsxT2TGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxT2TGroup);

            var cpsxConsoleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxConsoleGroup);
            var queryAccessIdBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.QueryAccessIdList);

            // The tables are handled in a fixed order: private contacts, the three group tables,
            // the sub-group table, then the query-access-id list. Only the single-group call
            // passes 1 and ends with one default row. The T2T, console and query-access-id tables
            // are cleared and left empty, and only their templates receive the first group id.
            CpsxPrivateContactData(passivityBlockDatas, relation, currentDialRule, template);

            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxSingleGroupConfig, 1);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxT2TGroupConfig);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxConsoleGroupConfig);

            CpsxSubGroupData(passivityBlockDatas, relation, currentDialRule, template);

            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, queryAccessIdBlockConfig);


            return passivityBlockDatas;
        }

        /// <summary>
        /// 处理CPSX本机私呼表格数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void CpsxPrivateContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            // All three column entries must be configured. If any is missing, the private contact
            // table is left as it is, existing rows included.
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            // The block is found through the id column's relation index, so that one entry serves
            // as both a column config and the key of the private contact block.
            var privateContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId, template);
            if (privateContactData == null)
                return;

            // Existing rows are dropped before the template is edited. The table is then rebuilt
            // below with exactly one row.
            privateContactData.Table.RowParams.Clear();
            var rowTemplate = privateContactData.Table.DataTemplate;
            var cpsxAddress = rowTemplate.GetParamByParamId(idConfig.ParamId);
            var pabxAddress = rowTemplate.GetParamByParamId(addressConfig.ParamId);
            var pabxAccessNum = rowTemplate.GetParamByParamId(numConfig.ParamId);

            // The template's address column is set to "0", and the helper is called with
            // DialIdType.Address to match. The helper receives the address, id and PSTN number
            // columns together.
            pabxAddress.SetRamValue((0).ToString());
            
            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.Address, pabxAddress, cpsxAddress, pabxAccessNum);

            // The id column gets the first address id from the CPSX scheme that InitCPSX loaded on
            // the first pass; QueryCPSXScheme is not reloaded on a mode change. The PSTN number
            // column gets "0".
            var addressId = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.Address);
            cpsxAddress.SetUIValue(addressId);
            pabxAccessNum.SetUIValue(_defaultPSTNPhoneUiValue);

            // 把 ParamBase RowItem添加到表格中
            var newRow = rowTemplate.DeepClone(false);
            // A clone of the filled template is added, not the template object. The table
            // therefore holds one row with the values set above.
            privateContactData.Table.RowParams.Add(newRow);

        }

        /// <summary>
        /// 群组数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <param name="groupContactIdConfig"></param>
        private void CpsxGroupContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            DialRuleType currentDialRule, TemplateBase template, PassivityBlock groupContactIdConfig, int defaultRow = 0)
        {
            // A null config means the relation has no such block. The caller passes the lookup
            // result without checking it, and this guard skips the block.
            if (groupContactIdConfig == null)
                return;

            //拿到 BlockData
            var groupContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                groupContactIdConfig.Index, template);

            if (groupContactData == null)
                return;

            // CPSX模式 单呼组呼号码为活动数据、可删除，调整为静态数据

            // 清空
            groupContactData.Table.RowParams.Clear();

            // The result is assigned to the template's CanEdit: rows made from the template are
            // editable unless BlockId is 724. Here BlockId is read from the fetched block data,
            // while InitialGroupContactData reads it from the relation's block config.
            var canDelete = groupContactData.BlockId != 724;

            var rowTemplate = groupContactData.Table.DataTemplate;
            rowTemplate.CanEdit = canDelete;

            var groupContact = rowTemplate.GetParamByParamId(groupContactIdConfig.ParamId);

            // The group column is given group dial formatting for the mode passed in, then set to
            // the first group id of the CPSX scheme.
            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Group, groupContact);

            var id = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.Group);

            groupContact.SetUIValue(id);

            // 把 ParamBase RowItem添加到表格中
            if (defaultRow == 1)
            {
                // Only the single-group call from BlockCpsxRule passes 1. Example: that table ends
                // with one row holding the first group id, while the T2T, console and
                // query-access-id tables end with zero rows.
                var newRow = rowTemplate.DeepClone(false);
                groupContactData.Table.RowParams.Add(newRow);
            }
        }

        /// <summary>
        /// 处理CPSX组号码分组数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void CpsxSubGroupData(
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            DialRuleType currentDialRule,
            TemplateBase template)
        {
            // All three sub-group column entries must be configured, or the sub-group block is
            // left untouched.
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            //拿到 BlockData
            var queryAccessIdData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId, template);


            // The block is found through the SubGroupId entry. Its two-dimensional table is used
            // here, not the flat Table used by the other blocks.
            if (queryAccessIdData == null)
                return;

            var rowTemplate = queryAccessIdData.Table2D.DataTemplate;

            // CPSX模式下 TABLE2D不可编辑 因为固定不变
            rowTemplate.CanEdit = false;

            var cpsxAddress = rowTemplate.GetParamByParamId(idConfig.ParamId);
            var pabxAddress = rowTemplate.GetParamByParamId(addressConfig.ParamId);
            var pabxAccessNum = rowTemplate.GetParamByParamId(numConfig.ParamId);

            // Unlike the private contact table, the address column is forced to "1", and the
            // helper receives DialIdType.Group to match. The id column then takes the first group
            // id.
            pabxAddress.SetRamValue((1).ToString());

            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.Group, pabxAddress, cpsxAddress, pabxAccessNum);

            var id = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.Group);
            cpsxAddress.SetUIValue(id);
            pabxAccessNum.SetUIValue(_defaultPSTNPhoneUiValue);

            // With no inner tables there is nothing to fill, so the method returns with only the
            // template filled.
            if (queryAccessIdData.Table2D.TableParams.Any() == false)
                return;

            // Each inner table is cleared and given the filled template as its only row. Example:
            // three inner tables of four rows each become three tables of one row, each carrying
            // the first CPSX group id and "0".
            foreach (var tables in queryAccessIdData.Table2D.TableParams)
            {
                tables.RowParams.Clear();
                tables.RowParams.Add(rowTemplate);
            }


        }

        /// <summary>
        /// 对MPT1343模式下ParamBase的规则处理
        /// </summary>
        private ICollection<ParamBase> ParamMpt1343Rule(
           ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region Initial

            // Unlike the CPSX branch, every input is null-checked here. Any null returns null
            // before anything is changed.
            if (args == null || relation == null || initiativeParamBases == null || passivityParamBases == null)
                return null;

            // This is the same reset as in the CPSX branch: both private contact parameters go
            // back to their DefaultValue.
            var privateContactConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases, (int)MptSystemChangedRuleHelper.MptParam.PrivateContact);
            var privateContactIdConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases, (int)MptSystemChangedRuleHelper.MptParam.PrivateContactId);

            if (privateContactConfig != null)
                privateContactConfig.SetRamValue(privateContactConfig.DefaultValue);

            if (privateContactIdConfig != null)
                privateContactIdConfig.SetRamValue(privateContactIdConfig.DefaultValue);

            #endregion

            #region 模拟MPT 所需的 固定号码

            // 获得多呼愿望表
            var mpt1343SchemePlanForExitemData = new List<RowItemParam>();   // 造出交换机设计MPT下的所有可用MPT例外表
            var mpt1343SchemePlanForUnExitemData = new List<RowItemParam>(); // 造出交换机设计UNMPT下的所有可用MPT例外表

            // Each call returns the first valid plan row for its dial id type and fills its list
            // through ref: the Address call fills the first list, the Group call the second. Only
            // the group list is read later, to build the PSTN scheme range.
            var mpt1343PrivatedIdDB = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref mpt1343SchemePlanForExitemData, DialIdType.Address);
            var mpt1343GroupdIdDB = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref mpt1343SchemePlanForUnExitemData, DialIdType.Group);



            // 就取前1个， 却获得，只要他在上面表中有一个，就可以给出1个集团号码出来
            if (mpt1343PrivatedIdDB == null || mpt1343GroupdIdDB == null)
                return null;

            // The fleet and designation entries are block-level configs, but their ParamIds are
            // used to read columns from the plan rows. The private contact parameters have already
            // been reset above when this check returns null.
            var fleetNumConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.MptPriExitemIdBlock);
            var idEchangoDesignationConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.EchangoDesignationIdBlock);

            if (fleetNumConfig == null || idEchangoDesignationConfig == null)
                return null; //解决MPT1343与非MPT1343跳转时不为私呼号码赋值导致地址溢出

            // 自定号码
            var privatedNumberNode = mpt1343PrivatedIdDB.GetParamByParamId(fleetNumConfig.ParamId).Value;
            // 预设号码
            var privatedNumberNodePreSet = mpt1343PrivatedIdDB.GetParamByParamId(idEchangoDesignationConfig.ParamId).Value;
            // The default fleet number comes from the first valid group plan row. The two radio
            // number parts above come from the first valid address plan row.
            var defaultFleedNum = mpt1343GroupdIdDB.GetParamByParamId(fleetNumConfig.ParamId).Value;

            #endregion

            #region 设置 有效计划状态

            // 计划缺失可用
            var mptIgnoreSchemeConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptParam.mptIgnoreScheme);

            // Under MPT1343 the ignore-scheme flag is only enabled again; the value that the CPSX
            // branch pinned to "0" is left as it is.
            if (mptIgnoreSchemeConfig != null)
            {
                var mptIgnoreScheme = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);
                if (mptIgnoreScheme != null)
                {
                    // 0：忽略，1：不忽略
                    mptIgnoreScheme.Enable = true;
                }
            }
            #endregion

            #region 手台号码
            var radioIdConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptParam.RadioId);

            if (radioIdConfig != null)
            {
                var radio = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);
                if (radio != null)
                {
                    MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.Address, radio);

                    // The radio UI value joins the "200" prefix, the fleet number and the preset
                    // number, in that order. Example: fleet "12" and preset "345" give "20012345".
                    var uiValue = _defaultNpUiValue + privatedNumberNode + privatedNumberNodePreSet;
                    radio.SetUIValue(uiValue);
                }
            }
            #endregion

            // One address id is fetched from the MPT1343 scheme and used for both the single-group
            // id parameter and the S1/S2 transfer number. This mirrors the CPSX branch, where both
            // parameters receive _defaultCpsxPrivateContactId.
            var addressId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Address);

            #region 无线C网组呼号码

            var wirelessCGroupContatIDConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXSINGLEGROUPID);

            if (wirelessCGroupContatIDConfig != null)
            {
                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.Address, wirelessCGroupContatIDConfig);
                wirelessCGroupContatIDConfig.SetUIValue(addressId);
            }

            #endregion

            #region S1区域内 | S2区域间

            var cpsxPrivateContactIdConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactIdConfig);
            var cpsxPrivateContactNumConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXSendRealCalledNumConfig);
            var cpsxPrivateContactTempTransferNumConfig = base.GetPassivityPbByRelationIndex(relation,
                passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactTempTransferNumConfig);

            // The same all-or-nothing rule applies as in the CPSX branch. Both switches are reset
            // to "0", and the transfer number is given MPT1343 address formatting and the address
            // id.
            if (cpsxPrivateContactIdConfig != null
                && cpsxPrivateContactNumConfig != null
                && cpsxPrivateContactTempTransferNumConfig != null)
            {
                cpsxPrivateContactIdConfig.SetRamValue((0).ToString());
                cpsxPrivateContactNumConfig.SetRamValue((0).ToString());

                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.Address, cpsxPrivateContactTempTransferNumConfig);

                cpsxPrivateContactTempTransferNumConfig.SetUIValue(addressId);
            }

            #endregion

            #region 电话方案-公网或网关内局号

            var pstnAccessSchemeConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.PstnAccessScheme);

            // Without a PSTN scheme parameter, the range step is skipped and the collection is
            // still returned as a result.
            if (pstnAccessSchemeConfig == null)
                return passivityParamBases;

            // Keys and values are the same string, so the dictionary works as a set of distinct
            // fleet numbers taken from the group plan list.
            var tempList = new Dictionary<string, string>();

            foreach (var pri in mpt1343SchemePlanForUnExitemData.Select(x => x.GetParamByParamId(fleetNumConfig.ParamId)))
            {
                // Rows without the fleet column, blank values and repeats are skipped. The
                // ContainsValue check also stops Add from throwing on a duplicate key. Example:
                // "12", " ", "12", "15" give the entries 12 and 15.
                if (pri == null || string.IsNullOrWhiteSpace(pri.Value) || tempList.ContainsValue(pri.Value))
                    continue;

                tempList.Add(pri.Value, pri.Value);
            }

            // The range becomes the distinct fleet numbers, and the value becomes the fleet number
            // of the first valid group row. The parameter is then marked passed and enabled for
            // editing under MPT1343.
            pstnAccessSchemeConfig.SetRange(tempList, true);
            pstnAccessSchemeConfig.SetRamValue(defaultFleedNum);
            pstnAccessSchemeConfig.SetValidateResult(ErrorTypeEnum.Passed); //MPT1343模式规则
            pstnAccessSchemeConfig.Enable = true;

            #endregion

            return passivityParamBases;
        }

        // MPT1343
        private ICollection<BlockData> BlockMpt1343Rule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, DialRuleType currentDialRule, TemplateBase template = null)
        {
            // Uses the same lookups and call order as BlockCpsxRule. The Mpt1343 helpers read dial
            // ids from QueryMPT1343Scheme instead of QueryCPSXScheme.
            var cpsxSingleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxSingleGroup);

            var cpsxT2TGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxT2TGroup);

            var cpsxConsoleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.CpsxConsoleGroup);

            var queryAccessIdBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.MptBlock.QueryAccessIdList);

            Mpt1343PrivateContactData(passivityBlockDatas, relation, currentDialRule, template);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxSingleGroupConfig, 1);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxT2TGroupConfig);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxConsoleGroupConfig);
            Mpt1343SubGroupData(passivityBlockDatas, relation, currentDialRule, template);

            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, queryAccessIdBlockConfig);
            return passivityBlockDatas;
        }

        /// <summary>
        /// 私呼号码表格数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void Mpt1343PrivateContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            // Works like CpsxPrivateContactData: rows are cleared, the template address is set to
            // "0" with Address dial params, and one clone is added. The id comes from the MPT1343
            // scheme.
            var privateContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId, template);
            if (privateContactData == null)
                return;

            privateContactData.Table.RowParams.Clear();
            var rowTemplate = privateContactData.Table.DataTemplate;

            var cpsxAddress = rowTemplate.GetParamByParamId(idConfig.ParamId); var pabxAddress = rowTemplate.GetParamByParamId(addressConfig.ParamId);
            var pabxAccessNum = rowTemplate.GetParamByParamId(numConfig.ParamId);

            pabxAddress.SetRamValue((0).ToString());

            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.Address, pabxAddress, cpsxAddress, pabxAccessNum);

            // The first address id is taken from the plan table that InitMPT1343Plan loaded on the
            // first pass.
            var addressId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Address);

            cpsxAddress.SetUIValue(addressId);
            pabxAccessNum.SetUIValue(_defaultPSTNPhoneUiValue);

            // 把 ParamBase RowItem添加到表格中
            var newRow = rowTemplate.DeepClone(false);
            privateContactData.Table.RowParams.Add(newRow);
        }

        /// <summary>
        /// 群组数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <param name="groupContactIdConfig"></param>
        private void Mpt1343GroupContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            DialRuleType currentDialRule, TemplateBase template, PassivityBlock groupContactIdConfig, int defaultRow = 0)
        {
            if (groupContactIdConfig == null)
                return;

            //拿到 BlockData
            var groupContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                groupContactIdConfig.Index, template);

            if (groupContactData == null)
                return;

            // 清空
            groupContactData.Table.RowParams.Clear();

            // Editability follows the CPSX version: BlockId 724 on the fetched block makes
            // template rows read-only, and any other id leaves them editable.
            var canDelete = groupContactData.BlockId != 724;

            var rowTemplate = groupContactData.Table.DataTemplate;
            rowTemplate.CanEdit = canDelete;

            var groupContact = rowTemplate.GetParamByParamId(groupContactIdConfig.ParamId);

            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Group, groupContact);

            var id = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Group);

            groupContact.SetUIValue(id);

            // 把 ParamBase RowItem添加到表格中
            if (defaultRow == 1)
            {
                // Only the single-group call from BlockMpt1343Rule passes 1. The other group
                // tables stay empty after the clear, with just their templates holding the first
                // MPT1343 group id.
                var newRow = rowTemplate.DeepClone(false);
                groupContactData.Table.RowParams.Add(newRow);
            }
        }

        /// <summary>
        /// 组号码分组表格数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void Mpt1343SubGroupData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            //拿到 BlockData
            var queryAccessIdData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId, template);

            if (queryAccessIdData == null)
                return;

            // This matches CpsxSubGroupData, except that the columns are resolved before CanEdit
            // is cleared. The written values differ only in the scheme queried for the group id.
            var rowTemplate = queryAccessIdData.Table2D.DataTemplate;
            var cpsxAddress = rowTemplate.GetParamByParamId(idConfig.ParamId);
            var pabxAddress = rowTemplate.GetParamByParamId(addressConfig.ParamId);
            var pabxAccessNum = rowTemplate.GetParamByParamId(numConfig.ParamId);

            // MPT 1343 分段号码不可编辑
            rowTemplate.CanEdit = false;

            pabxAddress.SetRamValue((1).ToString());

            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.Group, pabxAddress, cpsxAddress, pabxAccessNum);

            var id = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Group);
            cpsxAddress.SetUIValue(id);
            pabxAccessNum.SetUIValue(_defaultPSTNPhoneUiValue);

            if (queryAccessIdData.Table2D.TableParams.Any() == false)
                return;

            // Each inner table ends with the filled template as its only row, as in the CPSX
            // version.
            foreach (var tables in queryAccessIdData.Table2D.TableParams)
            {
                tables.RowParams.Clear();
                tables.RowParams.Add(rowTemplate);
            }

        }

        #endregion

        #region override

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MainCenter;
        }

        public override int GetLinkType()
        {
            return 8001;
        }

        /// <summary>
        /// 参数联动规则方法
        /// </summary>
        /// <param name="passivityparamBases"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
             ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region 参数验证
            // Any null or empty input returns null with nothing changed. Both parameter
            // collections must hold at least one item.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            #endregion

            #region 如果是第一次进行规则分析，则进行初始化处理
            // A null args object marks the first pass. That pass reads the mode from the
            // initiative parameter's current value, loads both schemes, and brings existing values
            // in line with the mode instead of resetting them.
            if (args == null)
            {
                // 获得 主动修改项的UI值 ( “交换机模式”的ParamBay )
                var systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x =>
                    x.Index == (int) MptSystemChangedRuleHelper.Initiative.SystemMode);

                if (systemConfig == null)
                    return null;

                // The mode parameter is matched by ParamId from the relation's SystemMode entry.
                // If either lookup fails, the first pass does nothing, and neither scheme is
                // loaded.
                var selectedItem = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);

                if (selectedItem == null)
                    return null;

                // 当前交换机模式
                var currentDialRule = MPTDialExtend.AnalyzingDialRuleType(selectedItem.Value);

                #region 获得CPSX方案的页面模板配置信息 (L、M、S)
                // Relation indices 1000, 1001 and 1002 select the three CPSX scheme parameters
                // that InitCPSX reads from the template and parses as integers.
                var cpsxSchemeLConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1000);
                var cpsxSchemeMConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1001);
                var cpsxSchemeSConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1002);

                // The MPT1343 plan table is loaded before ParamInitialRule runs, because that
                // method queries QueryMPT1343Scheme for the group plan list and pushes the ignore
                // flag to it. InitCPSX loads the CPSX scheme that the Cpsx block methods read on a
                // later mode change.
                InitMPT1343Plan(template);

                InitCPSX(template, cpsxSchemeLConfig, cpsxSchemeMConfig, cpsxSchemeSConfig);

                return ParamInitialRule(initiativeParamBases, passivityParamBases, relation, args, currentDialRule,
                    template);

                #endregion
            }
            #endregion

            #region 根据不同的值变化，进行规则处理
            // Only a ValueChangedArgs is handled, and only when the changed parameter is one of
            // the relation's initiative parameters. Any other kind of non-null args returns null.
            if (args is ValueChangedArgs)
            {
                // 只有改变了交换机模式项才进行规则处理
                if (relation.InitiativeParamCollection.FirstOrDefault(
                    x =>
                        x.ParamId ==
                        ((ValueChangedArgs)args).CurrentParamBase.Id) == null)
                    return null;

                // Here the mode comes from the changed parameter itself, not from the initiative
                // collection. A mode other than CPSX or MPT1343 falls through and returns the
                // collection unchanged.
                var currentDialRule =
                    MPTDialExtend.AnalyzingDialRuleType(((ValueChangedArgs)args).CurrentParamBase.Value);

                if (currentDialRule == DialRuleType.CPSX)
                {
                    // CPSX
                    return ParamCpsxRule(initiativeParamBases, passivityParamBases, relation, args, template);
                }
                if (currentDialRule == DialRuleType.MPT1343)
                {
                    // MPT
                    return ParamMpt1343Rule(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            }
            else
                return null;
            //不需要处理
            #endregion

            return passivityParamBases;
        }

        /// <summary>
        /// 表格数据规则方法
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region 参数验证
            //如果收集点为空则不进行处理
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;

            // 获得 主动修改项的UI值 ( “交换机模式”的ParamBay )
            var systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x =>
                x.Index == (int)MptSystemChangedRuleHelper.Initiative.SystemMode);

            // The block rule reads the mode from the initiative collection before branching, so
            // the first pass and change handling both use that value. It loads no scheme itself.
            if (systemConfig == null)
                return null;

            var selectedItem = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);

            if (selectedItem == null)
                return null;

            var currentDialRule = MPTDialExtend.AnalyzingDialRuleType(selectedItem.Value);
            #endregion

            #region 如果是第一次进行规则分析，则进行初始化处理
            if (args == null)
            {
                // The first pass updates existing rows to match the mode and prepares templates;
                // it clears no table.
                return BlockInitialRule(initiativeParamBases, passivityBlockDatas, relation, args, currentDialRule, template);
            }
            #endregion

            #region 根据不同的值变化，进行规则处理
            // This is the same gate as in the parameter rule: only changes to an initiative
            // parameter are handled, and a mode other than CPSX or MPT1343 returns the blocks
            // unchanged.
            if (args is ValueChangedArgs)
            {
                // 只有改变了交换机模式项才进行规则处理
                if (relation.InitiativeParamCollection.FirstOrDefault(
                    x =>
                        x.ParamId ==
                        ((ValueChangedArgs)args).CurrentParamBase.Id) == null)
                    return null;

                if (currentDialRule == DialRuleType.CPSX)
                {
                    // CPSX
                    return BlockCpsxRule(initiativeParamBases, passivityBlockDatas, relation, args, currentDialRule, template);
                }
                else if (currentDialRule == DialRuleType.MPT1343)
                {
                    // MPT
                    return BlockMpt1343Rule(initiativeParamBases, passivityBlockDatas, relation, args, currentDialRule, template);
                }
            }
            else
                return null;   //不需要处理
            #endregion

            return passivityBlockDatas;
        }

        /// <summary>
        /// 初始化参数规则
        /// </summary>
        private ICollection<ParamBase> ParamInitialRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, DialRuleType currentDialRule, TemplateBase template = null)
        {
            #region MPT忽略标识
            // 计划缺失可用
            var mptIgnoreSchemeConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptParam.mptIgnoreScheme);

            // The flag is editable only under MPT1343; under CPSX it is also forced to "0". The
            // resulting value is then passed to QueryMPT1343Scheme. Example: CPSX with "1" stored
            // disables the flag and passes "0"; MPT1343 with "1" enables it and passes "1".
            if (mptIgnoreSchemeConfig != null)
            {
                var mptIgnoreScheme = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);
                if (mptIgnoreScheme != null)
                {
                    mptIgnoreScheme.Enable = currentDialRule == DialRuleType.MPT1343;
                    if (currentDialRule == DialRuleType.CPSX)
                        mptIgnoreScheme.Value = "0";


                    QueryMPT1343Scheme.Instance.SetIsIgnoreScheme(mptIgnoreScheme.Value);
                }
            }
            #endregion

            #region 手台号码
            var radioIdConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptParam.RadioId);

            // Only the radio id's dial formatting is refreshed for the current mode; its value is
            // kept.
            if (radioIdConfig != null)
            {
                var radio = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);

                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Address, radio);
            }
            #endregion

            #region S1区域内 | S2区域间
            var cpsxPrivateContactIdConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactIdConfig);
            var cpsxPrivateContactNumConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXSendRealCalledNumConfig);
            var cpsxPrivateContactTempTransferNumConfig = base.GetPassivityPbByRelationIndex(relation,
                passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.CPSXPrivateContactTempTransferNumConfig);

            // If any S1/S2 parameter is missing, the method returns null here, so the PSTN scheme
            // and gateway steps below are skipped as well.
            if (cpsxPrivateContactIdConfig == null
                || cpsxPrivateContactNumConfig == null
                || cpsxPrivateContactTempTransferNumConfig == null)
                return null;

            // The dial id type for the transfer number comes from the current value of the
            // send-real-called-number switch. On a mode change it is always Address instead.
            var addressId = MPTDialExtend.AnalyzingDialIdType(cpsxPrivateContactNumConfig.Value);
            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, addressId, cpsxPrivateContactTempTransferNumConfig);
            #endregion  S1区域内 | S2区域间

            #region 电话方案Id
            var pstnAccessSchemeConfig = base.GetPassivityPbByRelationIndex(relation, passivityParamBases,
                (int)MptSystemChangedRuleHelper.MptParam.PstnAccessScheme);

            if (pstnAccessSchemeConfig == null)
                return passivityParamBases;

            // Under MPT1343 the PSTN scheme becomes a combo box. Its range is the distinct fleet
            // numbers of the group plan list, built the same way as in ParamMpt1343Rule.
            if (currentDialRule == DialRuleType.MPT1343)
            {
                // 获得多呼愿望表
                var param1343NList = new List<RowItemParam>();
                // Only the ref list is used; the returned plan row is discarded.
                QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref param1343NList, DialIdType.Group);

                var fleetNumConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.MptPriExitemIdBlock);
                var idEchangoDesignationConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.EchangoDesignationIdBlock);

                if (fleetNumConfig == null ||
                    idEchangoDesignationConfig == null)
                    return null;


                var tempList = new Dictionary<string, string>();

                foreach (var pri in param1343NList.Select(x=> x.GetParamByParamId(fleetNumConfig.ParamId)))
                {
                    if (pri == null || string.IsNullOrWhiteSpace(pri.Value) || tempList.ContainsValue(pri.Value))
                        continue;

                    tempList.Add(pri.Value, pri.Value);
                }

                pstnAccessSchemeConfig.SetRange(tempList, true);

                pstnAccessSchemeConfig.SetUiType(ParamUiType.ComboBox);

                // 加一个去重处理 ,如果要加载的List不包含当前值，就将它设为第一个
                if (tempList.Any() && !tempList.ContainsValue(pstnAccessSchemeConfig.Value))
                {
                    pstnAccessSchemeConfig.SetRamValue(tempList.First().Key.ToString());
                    pstnAccessSchemeConfig.SetValidateResult(ErrorTypeEnum.Passed);
                }
                pstnAccessSchemeConfig.Enable = true;
            }
            else if (currentDialRule == DialRuleType.CPSX)
            {
                // Under CPSX the scheme value is kept but marked passed and disabled, as in
                // ParamCpsxRule.
                pstnAccessSchemeConfig.SetValidateResult(ErrorTypeEnum.Passed); //CPSX模式规则
                pstnAccessSchemeConfig.Enable = false;
            }            

            #endregion

            #region 网关号码
            // The gateway uses the same relation entry as the single-group id parameter in the
            // mode-change methods. Only its dial formatting is refreshed here; its value is kept.
            var gatewayIdConfig = relation.PassivityParamCollection
                .FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptParam.CPSXSINGLEGROUPID);

            if (gatewayIdConfig != null)
            {
                var gateway = passivityParamBases.FirstOrDefault(x => x.Id == gatewayIdConfig.ParamId);

                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Address, gateway);
            }
            #endregion

            return passivityParamBases;
        }

        /// <summary>
        /// 初始化表格规则
        /// </summary>
        private ICollection<BlockData> BlockInitialRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, DialRuleType currentDialRule, TemplateBase template = null)
        {
            // Unlike the change rules, the first pass also prepares the scheme table. The group
            // tables are updated row by row and are not cleared.
            var cpsxSingleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                    x.Index == (int) MptSystemChangedRuleHelper.MptBlock.CpsxSingleGroup);
            var cpsxT2TGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                    x.Index == (int) MptSystemChangedRuleHelper.MptBlock.CpsxT2TGroup);
            var cpsxConsoleGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                    x.Index == (int) MptSystemChangedRuleHelper.MptBlock.CpsxConsoleGroup);
            var queryAccessIdBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>
                    x.Index == (int) MptSystemChangedRuleHelper.MptBlock.QueryAccessIdList);

            // CPSX | MPT 方案
            InitialSchemeData(passivityBlockDatas, relation, template);

            InitialPrivateContactData(passivityBlockDatas, relation, currentDialRule, template);

            // The single-group table keeps the default CanUpodateRow of true. The T2T, console and
            // query-access-id tables pass false, which is written to their table's CanUpdateRow.
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxSingleGroupConfig);
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxT2TGroupConfig, false);
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, cpsxConsoleGroupConfig, false);


            InitialSubGroupData(passivityBlockDatas, relation, currentDialRule, template);

            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, queryAccessIdBlockConfig, false);


            return passivityBlockDatas;
        }

        /// <summary>
        /// CPSX | MPT 方案
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void InitialSchemeData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            // Relation index 102 selects the scheme table. The scheme id column is disabled both
            // in the template and in every existing row, while row insertion is switched on.
            var schemeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 102);
            if (schemeIdConfig == null)
                return;

            var schemeData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, 102, template);
            if (schemeData == null)
                return;

            schemeData.Table.CanInsert = true;

            var rowTemplate = schemeData.Table.DataTemplate;
            var schemeId = rowTemplate.GetParamByParamId(schemeIdConfig.ParamId);

            if (schemeId != null)
            {
                schemeId.Enable = false;
            }

            // An empty table returns after the template change, so rows created from that template
            // still carry a disabled scheme id.
            if (!schemeData.Table.RowParams.Any())
                return;

            foreach (var row in schemeData.Table.RowParams)
            {
                var item = row.GetParamByParamId(schemeIdConfig.ParamId);
                if (item != null)
                {
                    item.Enable = false;
                }
            }
        }

        /// <summary>
        ///  处理本机私呼表格数据（初始化）
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        private void InitialPrivateContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            var privateContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.PrivateContactId, template);

            if (privateContactData == null)
                return;

            #region 模拟DataTemplate规则
            // The private call template is updated for the current mode through MPTRuleHelper,
            // even when the table has no rows.
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);
            #endregion

            if (!privateContactData.Table.RowParams.Any())
                return;

            foreach (var privateContactRow in privateContactData.Table.RowParams)
            {
                var cpsxAddress = privateContactRow.GetParamByParamId(idConfig.ParamId);
                var pabxAddress = privateContactRow.GetParamByParamId(addressConfig.ParamId);
                var pabxAccessNum = privateContactRow.GetParamByParamId(numConfig.ParamId);
                // Each row keeps its values. Its dial type is derived from its own address column,
                // so one table can hold rows of different types, each formatted for the current
                // mode.
                var dialType = MPTDialExtend.AnalyzingDialIdType(pabxAddress.Value);
                MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, dialType, pabxAddress, cpsxAddress, pabxAccessNum);
            }
        }

        /// <summary>
        /// 处理群号码分组表格数据（初始化）
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <param name="groupContactIdConfig"></param>
        private void InitialGroupContactData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            DialRuleType currentDialRule, TemplateBase template, PassivityBlock groupContactIdConfig, bool CanUpodateRow = true)
        {
            if (groupContactIdConfig == null)
                return;

            var groupContactData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, groupContactIdConfig.Index, template);
            if (groupContactData == null)
                return;
            // Existing rows are editable unless the block ID is 724.
            var canDelete = groupContactIdConfig.BlockId !=
                             724;
            //拿到 行、表格的 可编辑、 可插入、 可删除、 可修改 等状态来进行对 block，table的控制
            groupContactData.Table.CanUpdateRow = CanUpodateRow;

            #region 模拟DataTemplate规则
            // The group call template update is keyed by this config's BlockId and ParamId, so
            // each group table gets its own template update.
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, groupContactIdConfig.BlockId, groupContactIdConfig.ParamId);
            #endregion

            if (!groupContactData.Table.RowParams.Any())
                return;

            // Each existing row keeps its value, gets group dial formatting for the current mode,
            // and is editable unless BlockId is 724. Here BlockId comes from the relation's
            // config, not from the block data.
            foreach (var groupContactRow in groupContactData.Table.RowParams)
            {
                var address = groupContactRow.GetParamByParamId(groupContactIdConfig.ParamId);

                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Group, address);
                groupContactRow.CanEdit = canDelete;
            }
        }

        /// <summary>
        /// 组号码分组表格数据
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private void InitialSubGroupData(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            var idConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId);
            var addressConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupAddress);
            var numConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == (int)MptSystemChangedRuleHelper.MptBlock.SubGroupPSTNNum);

            if (idConfig == null || addressConfig == null || numConfig == null)
                return;

            var queryAccessIdData = base.GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, (int)MptSystemChangedRuleHelper.MptBlock.SubGroupId, template);
            if (queryAccessIdData == null)
                return;

            #region 模拟DataTemplate规则

            // The sub-group template is updated before the rows. An empty 2D table returns right
            // after this, and the CanUpdateRow flags at the end are then not set.
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);

            #endregion

            if (!queryAccessIdData.Table2D.TableParams.Any())
                return;

            foreach (var tables in queryAccessIdData.Table2D.TableParams)
            {
                foreach (var row in tables.RowParams)
                {
                    var cpsxAddress = row.GetParamByParamId(idConfig.ParamId);
                    var pabxAddress = row.GetParamByParamId(addressConfig.ParamId);
                    var pabxAccessNum = row.GetParamByParamId(numConfig.ParamId);
                    // As with private contacts, each row's dial type comes from its address
                    // column. Every row is then locked against editing.
                    var dialType = MPTDialExtend.AnalyzingDialIdType(pabxAddress.Value);
                    MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, dialType, pabxAddress, cpsxAddress, pabxAccessNum);
                    row.CanEdit = false;
                }
            }

            // ToList turns the inner tables into a List so that List.ForEach can be used. The
            // outer Table2D is locked against row updates as well.
            queryAccessIdData.Table2D.TableParams.ToList().ForEach(x => { x.CanUpdateRow = false; });
            queryAccessIdData.Table2D.CanUpdateRow = false;
        }

        #endregion

        #region Init MPT1343 |  CPSX 规则数据
        private void InitMPT1343Plan(TemplateBase template)
        {
            // Loads the MPT1343 plan table from the template into the singleton. Later
            // GetFirstValidMpt1343SchemeData and GetFirstDialId calls read from that table.
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);
        }

        private void InitCPSX(TemplateBase template, PassivityParam CPSXScheme_L_Config, PassivityParam CPSXScheme_M_Config, PassivityParam CPSXScheme_S_Config)
        {
            string pssi_l_str = template.GetParamBase(CPSXScheme_L_Config.ParamId).Value;
            string pssi_m_str = template.GetParamBase(CPSXScheme_M_Config.ParamId).Value;
            string pssi_s_str = template.GetParamBase(CPSXScheme_S_Config.ParamId).Value;
            int mcc = 0;
            int mnc = 0;
            int sc = 0;
            // All three values must parse as integers, and && stops at the first failure. Example:
            // "12", "3", "7" loads the scheme with 12, 3 and 7; "12", "", "7" logs an error and
            // leaves QueryCPSXScheme as it was.
            if (int.TryParse(pssi_l_str, out mcc) && int.TryParse(pssi_m_str, out mnc) && int.TryParse(pssi_s_str, out sc))
            {
                QueryCPSXScheme.Instance.LoadCPSXScheme(mcc, mnc, sc);
            }
            else
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("XML ERROR");
            }
        }

        #endregion

        private enum EmergencyNumberType
        {
            CurrentContact = 0,
            DesignedNumber = 1,
        }

    }
}
