/*
 * Keeps a group-attachment switch, a current-group retry switch and their dependent parameters and
 * blocks consistent, both on the initial load and when the user changes a value. Every parameter
 * and block is found by its Index in the ComplexLink's initiative and passivity collections, then
 * matched by id against the supplied parameters or the template. Control flows from
 * AppliedPassivityParamRule to InitRule or UpdateRule. Both recompute the retry fields' enabled
 * state and run UpdateGroupAttach, which fans out to the block, sub-block, list-status and public
 * SGL helpers. All of these change shared ParamBase and BlockData objects in place; only
 * UpdateRule returns the parameters it touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using static DBService.Common.EnumsDefine;
using BlockType = DBService.Common.EnumsDefine.BlockType;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 组附着规则：
    /// 切换“群组附着”入口参数时，完成“组附着规则块Bt_GroupAttachmentRulesBlock”和“当前组被动请求策略块Bt_CurrentGroupRetryPolicyBlock”中业务参数的开/关，“群状态”，“动态组”和“群组发起操作”子块的开关和参数内容的动态切换。
    /// </summary>
    public class GroupAttachmentRule : ComlpexRuleBase
    {
        /// <summary>
        /// Switch parameters hold string values, and every check compares against these literals,
        /// so "1" is the only value treated as checked.
        /// </summary>
        private const string _unSelect = "0";//UI不勾选
        private const string _select = "1";//UI勾选
        /// <summary>
        /// Value used to reset the public SGL parameter when group attachment is turned off.
        /// </summary>
        private const string _none = "0";

        /// <summary>
        /// Fixed link type code this rule reports to its base class.
        /// </summary>
        public override int GetLinkType()
        {
            return 3020; 
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GSMR_T24;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null before any lookup; the initiative link
            // collection is not part of this check.
            if (initiativeParamBases is null || passivityParamBases is null || relation is null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection is null || !relation.PassivityParamCollection.Any())
            {
                return null; //传入参数为空
            }
            // A null args runs the initial load and a value change the update path. Any other
            // update source, Init among them, returns null and leaves every parameter untouched.
            if (args != null && args.Source != UpdateSource.ValueChanged) //需求：切换模板时不生效组件更新
            {
                return null;
            }
            if (args is null) //初始化
            {
                return InitRule(template, relation, initiativeParamBases, passivityParamBases);

            }
            else //UI切换值
            {
                // A ValueChanged source is expected to carry ValueChangedArgs, whose
                // CurrentParamBase tells UpdateRule which switch moved.
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                return UpdateRule(template, relation, initiativeParamBases, passivityParamBases, valueChangedArgs);
            }
        }

        /// <summary>
        /// Applies the saved switch values without prompting: it sets the retry fields' enabled
        /// state, then locks or unlocks the blocks with isInit true so existing table rows survive.
        /// It returns null, so no parameter is reported as changed.
        /// </summary>
        private ICollection<ParamBase> InitRule(TemplateBase template, ComplexLink relation, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases)
        {
            // The sub-product type is only passed on to SetGroupAttachmentInRegistration.
            SubProductType subPro = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);
            
            //找到入参或被动参数项
            ParamBase currentGroupRetryOnOff = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            // Each lookup finds the link entry with the given Index, then the parameter with that
            // ParamId; a parameter absent from the list resolves to null. Initiative 0 is the
            // retry switch, initiative 1 the group attachment switch, and passivity 0 to 2 are the
            // registration, retry interval and retry count parameters.
            ParamBase groupAttachment = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            ParamBase groupAttachmentInRegistration = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase currentGroupRetryInterval = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            ParamBase currentGroupRetryTimes = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

            // The retry enabled state depends only on the two switch values, so it can run before
            // the block updates.
            SetCurrentGroupRetry(currentGroupRetryOnOff, groupAttachment,  currentGroupRetryInterval, currentGroupRetryTimes);
            SetGroupAttachmentInRegistration(subPro, groupAttachment, groupAttachmentInRegistration);
            // Block locking runs last and reads the group attachment value as it stands after the
            // lookups above.
            InitgroupAttachment(template, groupAttachment, relation);
            return null;
        }


        /// <summary>
        /// 更新规则
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="valueChangedArgs"></param>
        /// <returns></returns>
        private ICollection<ParamBase> UpdateRule(TemplateBase template, ComplexLink relation, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ValueChangedArgs valueChangedArgs)
        {
            // Resolves the same parameters as InitRule, then collects into
            // affectGoupAttachmentParamBase every parameter whose state it may have changed, so
            // the caller can refresh them.
            SubProductType subPro = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);
            //找到入参或被动参数项
            ParamBase currentGroupRetryOnOff = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase groupAttachment = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            ParamBase groupAttachmentInRegistration = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase currentGroupRetryInterval = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            ParamBase currentGroupRetryTimes = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
            // The three passivity parameters are always reported; null entries are removed before
            // returning.
            ICollection<ParamBase> affectGoupAttachmentParamBase = new List<ParamBase>() { groupAttachmentInRegistration, currentGroupRetryInterval, currentGroupRetryTimes };
            // The confirmation dialog and block updates run only when the changed parameter is the
            // group attachment switch itself; any other change skips straight to the switch and
            // retry adjustments.
            if (valueChangedArgs.CurrentParamBase.Id == groupAttachment.Id)
            {
                bool isUpdate = UpdateGroupAttach(template, valueChangedArgs, relation, passivityParamBases);
                // On a cancelled dialog only the reverted switch is returned, and the switch and
                // retry adjustments below are skipped.
                if (!isUpdate) return new List<ParamBase>() { groupAttachment };

                // Passivity index 3 is the public SGL parameter that ResetDynamicGroupPublicSGL
                // may enable, disable or reset, so it joins the affected list when the template
                // has it.
                PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
                if (passivityParam != null)
                {
                    ParamBase publicSGL = template.GetParamBase(passivityParam.ParamId);
                    if (publicSGL != null)
                        affectGoupAttachmentParamBase.Add(publicSGL);
                }


            }
            // UpdateGroupType may clear one of the two switches, so it must run before
            // SetCurrentGroupRetry. That way the retry fields' enabled state reflects the values
            // after that adjustment.
            UpdateGroupType(groupAttachment, currentGroupRetryOnOff, valueChangedArgs, affectGoupAttachmentParamBase);
            SetCurrentGroupRetry(currentGroupRetryOnOff, groupAttachment, currentGroupRetryInterval, currentGroupRetryTimes);
            SetGroupAttachmentInRegistration(subPro, groupAttachment, groupAttachmentInRegistration);
            // Except removes the nulls and also drops duplicates, because it is a set operation;
            // for example {A, null, B, A} comes back as {A, B}.
            var nullItems = affectGoupAttachmentParamBase.Where(x => null == x);
            affectGoupAttachmentParamBase = affectGoupAttachmentParamBase
                .Except(nullItems)
                .ToList();
            return affectGoupAttachmentParamBase;
        }

      
        /// <summary>
        /// 启用“群组发起操作组附着”复选按钮时，“组附着（群组否）”设置为不附着（值为00）
        /// </summary>
        /// <param name="groupAttachment"></param>
        /// <param name="groupSubscriberStatu"></param>
        /// <param name="valueChangedArgs"></param>
        private void UpdateGroupType(ParamBase groupAttachment, ParamBase groupSubscriberStatu, ValueChangedArgs valueChangedArgs, ICollection<ParamBase> affectParamBases)
        {
            // Acts only when both the group attachment switch and the retry switch are "1", so the
            // two end up mutually exclusive. If either is unchecked, nothing changes.
            if (groupAttachment == null || groupSubscriberStatu == null || valueChangedArgs is null || !_select.Equals(groupAttachment.Value)) return;//未启用“组附着”时，“群组发起操作组附着”复选按钮不可用
            if (!_select.Equals(groupSubscriberStatu.Value)) return;
            // If the user just checked the retry switch, group attachment is turned off through
            // its range's UI value for "0". Any other change, such as checking group attachment,
            // clears the retry switch instead. For example, checking group attachment while retry
            // is "1" sets retry to "0" and adds it to the affected list.
            if (valueChangedArgs.CurrentParamBase.Id == groupSubscriberStatu.Id)
            {
                if (groupAttachment.CollectionRange != null)
                {
                    var collectionRange = groupAttachment.CollectionRange;
                    var val = collectionRange.GetUiValue(_unSelect);//不附着
                    groupAttachment.SetUIValue(val, false);
                    affectParamBases.Add(groupAttachment);
                }

            }
            else
            {
                // Assigned directly to Value, unlike the group attachment branch, which goes
                // through the CollectionRange UI value.
                groupSubscriberStatu.Value = _unSelect;
                affectParamBases.Add(groupSubscriberStatu);
            }
        }

        /// <summary>
        /// 切换值时更新群组附着模块及组被动请求策略模块
        /// </summary>
        /// <param name="relation"></param>
        /// <returns></returns>
        private bool UpdateGroupAttach(TemplateBase template, ValueChangedArgs valueChangedArgs, ComplexLink relation, ICollection<ParamBase> passivityParamBases)//切换“组附着”入口参数项
        {
            // Only checking the switch asks for confirmation; unchecking goes straight to the
            // block updates without a prompt.
            if (valueChangedArgs.CurrentParamBase.Value == _select)
            {
                // Yes/No message whose text comes from the language package key; OnMessageHandler
                // fills in IsCancel.
                MessageEventArgs messager = new MessageEventArgs(LanguagePackage.FindKey("AlterGroupAttachMsg"), MessageTypeEnum.YesNo);
                OnMessageHandler(messager);
                // On cancel the switch value is set back to "0" and the parameter at passivity
                // index 5 is disabled. The method returns false so the caller skips the block
                // updates.
                if (messager.IsCancel)
                {
                    //恢复原来的
                    var range = valueChangedArgs.CurrentParamBase.CollectionRange;
                    if (range != null)
                    {
                        range.GetUiValue(valueChangedArgs.ChangedValue);
                        valueChangedArgs.CurrentParamBase.Value = _unSelect;
                    }
                    // Index 5 is looked up through the passivity parameter collection here, while
                    // UpdateGroupAttach reads index 5 from the passivity block collection.
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);
                    paramBase.Enable = false;
                    return false;
                }
            }
            // Reached when the user confirmed checking or unchecked the switch; the switch value
            // now drives every block update.
            var isSelected = valueChangedArgs.CurrentParamBase.Value.Equals(_select);
            UpdateGroupAttach(template, isSelected, relation);
            return true;
        }

        /// <summary>
        /// 点击“群组附着”，“组附着规则块”解锁，规则块中的“群状态”，“动态组”和“群组发起操作”子块也被解锁，切换“群组发起操作”中参数值，“被动应答状态”也需解锁
        /// </summary>
        /// <param name="template"></param>
        /// <param name="isSelected"></param>
        /// <param name="relation"></param>
        private bool UpdateGroupAttach(TemplateBase template, bool isSelected, ComplexLink relation, bool isInit = false)
        {
            // Passivity blocks by Index: 0 to 2 are the group state, dynamic group and home group
            // operation blocks, 3 is the public SGL sub-block, and 4 is the list whose status
            // depends on the content type. Any block missing from the link is skipped.
            PassivityBlock passivityBlockCfigAdhocGroupState = relation.PassivityBlockCollection.FirstOrDefault(x=>x.Index == 0);
            PassivityBlock passivityBlockCfigDynamicGroup = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock passivityBlockCfigHomeGroupOperation = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            PassivityBlock publicSGLPassivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock passivityBlockcontenttype = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            // The first three blocks share one handler: table-type blocks are enabled or disabled,
            // and row tables are cleared and locked when selected.
            if (passivityBlockCfigAdhocGroupState !=null)
            UpdateBlockData(template, passivityBlockCfigAdhocGroupState.BlockId, isSelected, isInit);
            if (passivityBlockCfigDynamicGroup != null)
                UpdateBlockData(template, passivityBlockCfigDynamicGroup.BlockId, isSelected, isInit);
            if (passivityBlockCfigHomeGroupOperation != null)
                UpdateBlockData(template, passivityBlockCfigHomeGroupOperation.BlockId, isSelected, isInit);
            // The sub-block locks or unlocks row updates and either limits editing to its key
            // parameter or zeroes that parameter in every row.
            if (publicSGLPassivityBlock != null)
                UpdateSubGroup(template, publicSGLPassivityBlock, isSelected);
            if (passivityBlockcontenttype != null)
            {
                // The list block's on/off state comes from the initiative parameter at index 3,
                // not from isSelected, and its content type parameter comes from the ParamId of
                // passivity block index 5.
                var paramBase = template.GetParamBase(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);
                if (paramBase != null)
                {
                    bool isOn = paramBase.Value.Equals(_select);
                    var contacttypepb = template.GetParamBase(relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 5).ParamId);
                    UpdateHomeGroupListStatus(template, passivityBlockcontenttype, isOn, contacttypepb);
                }
            }
            //不勾选“组附着”时，“公共SGL_当前组”设置为不可用，且值取0
            ResetDynamicGroupPublicSGL(template, relation, isSelected);
            // Always true; only the confirmation overload can report false.
            return true;
        }

        /// <summary>
        /// 不勾选“组附着”时，“公共SGL_当前组”设置为不可用，且值取0
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="isSelected"></param>
        private void ResetDynamicGroupPublicSGL(TemplateBase template, ComplexLink relation, bool isSelected)
        {
            // Looks the parameter up in the whole template rather than in the supplied passivity
            // list.
            PassivityParam passivityParamCfigDynamicGroupPublicSGLValue = relation.PassivityParamCollection.FirstOrDefault(x=>x.Index == 3);
            if (passivityParamCfigDynamicGroupPublicSGLValue == null) return;
            var publicSGLParamBase = template.GetParamBase(passivityParamCfigDynamicGroupPublicSGLValue.ParamId);
            if (publicSGLParamBase != null)
            {
                // Checking only re-enables the parameter and keeps whatever value it had.
                if (isSelected)
                {
                    publicSGLParamBase.Enable = true;
                }
                else
                {
                    // Unchecking first sets the value to the range's UI value for "0", then
                    // disables the parameter; without a CollectionRange the value is left as is.
                    if (publicSGLParamBase.CollectionRange != null)
                    {
                        var val = publicSGLParamBase.CollectionRange.GetUiValue(_none);//00
                        publicSGLParamBase.SetUIValue(val, false);
                    }
                    publicSGLParamBase.Enable = false;
                }
            }
        }

        private void UpdateBlockData(TemplateBase template, int blockId, bool isSelected, bool isInit)
        {
            // A block id that the factory cannot resolve for this template is ignored.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (blockData is null)
                return;
            // For BlockType.Two only Table2D.Enable changes, and cell values are kept so they
            // reappear when the block is unlocked again.
            if (blockData.BlockType == BlockType.Two)//组附着规则块
            {
                //设定组附着规则块不可用时,值不变；
                //组附着规则块可用时，各参数项的值为最新保持的值
                if (isSelected)
                {
                    blockData.Table2D.Enable = true;
                }
                else
                {
                    blockData.Table2D.Enable = false;
                }
            }
            else
            {
                // isInit is passed inverted as the clear flag, so only a user-driven check deletes
                // rows.
                if (isSelected)//表明为勾选状态
                {
                    // Selecting clears every row (except on the initial load) and then forbids add,
                    // batch add, custom add, delete and move. Deselecting keeps the rows and allows
                    // all five operations.
                    UpdateTable(blockData, !isInit, false, false, false, false, false);
                }
                else
                {
                    UpdateTable(blockData, false, true, true, true, true, true);
                }
            }
        }
        /// <summary>
        /// 点击“群组附着”，“组附着规则块”的子块的启用状态更新
        /// </summary>
        /// <param name="template"></param>
        /// <param name="passivityBlock"></param>
        /// <param name="isSelected"></param>
        private void UpdateSubGroup(TemplateBase template, PassivityBlock passivityBlock, bool isSelected)
        {
            // Both each table parameter's CanUpdateRow and the table's own flag follow isSelected.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
            if (blockData == null || blockData.Table2D == null)
                return;
            // ToList materialises the parameters so ForEach can set the flag on each one.
            blockData.Table2D.TableParams.ToList().ForEach(x => { x.CanUpdateRow = isSelected; });
            blockData.Table2D.CanUpdateRow = isSelected;
            var tableParams = blockData.Table2D.TableParams.SelectMany(x => x.RowParams);

            // When selected, the data template and every row, virtual parameters included, get
            // exactly one editable parameter: the one whose id matches the block's ParamId.
            if (isSelected)
            {
                List<ParamBase> paramBases = blockData.Table2D.DataTemplate.GetParamList();
                UpdateParamsIsAllowEdit(paramBases, passivityBlock.ParamId);
                foreach (var item in tableParams)
                {
                    List<ParamBase> rowParams = item.GetParamList();
                    rowParams.AddRange(item.GetVirtualParamList());
                    UpdateParamsIsAllowEdit(rowParams, passivityBlock.ParamId);
                }
            }
            else
            {
                // When deselected, editability is left as it was; only the key parameter's value
                // is forced to "0" in every row that has it.
                foreach (var item in tableParams)
                {
                    ParamBase parambase = item.GetParamByParamId(passivityBlock.ParamId);
                    if (parambase != null && !parambase.Value.Equals("0"))
                    {
                        parambase.Value = "0";
                    }
                }
            }
        }

        /// <summary>
        /// 更新 群组附着块_群状态，群组附着块_动态组，群状态块「设置列表中」
        /// </summary>
        /// <param name="template"></param>
        /// <param name="passivityBlock"></param>
        /// <param name="isOn">是否点击群组附着</param>
        /// <param name="contacttypepb"></param>
        private void UpdateHomeGroupListStatus(TemplateBase template, PassivityBlock passivityBlock, bool isOn, ParamBase contacttypepb)
        {
            // Unlocks the list table when isOn and sets which parameters may be edited in its data
            // template and rows. Whether the key parameter is editable depends on a content type
            // value of "1".
            var blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
            if (blockData is null || blockData.Table2D is null)
                return;

            // Captured before the next lines may set CanUpdateRow, so the branches below see
            // whether the table was locked before this call.
            var tableCanUpdateRow = blockData.Table2D.CanUpdateRow;
            if (isOn)
            {
                blockData.Table2D.TableParams.ToList().ForEach(x => { x.CanUpdateRow = isOn; });
                blockData.Table2D.CanUpdateRow = isOn;//解锁时table行可更新，群组附着块中的table才真正解锁
            }
            //获取table中的参数模版（不带具体参数值）
            List<ParamBase> paramTemplate = blockData.Table2D.DataTemplate.GetParamList();
            // Locked before this call: if isOn and the content type is "1", only the key parameter
            // becomes editable; otherwise nothing does. If not isOn, the template is left
            // unchanged.
            if (!tableCanUpdateRow)
            {
                if (isOn)
                {//点击群组附着按钮操作
                    if ("1".Equals(contacttypepb.Value))
                    {//详细参数
                        UpdateParamsIsAllowEdit(paramTemplate, passivityBlock.ParamId);
                    }
                    else
                    {
                        paramTemplate.ForEach(x => { x.IsAllowEdit = false; });
                    }
                }
            }
            else
            {//切换模板或者切换详细参数//传入详细or通用
                // Already unlockable: only the key parameter is recalculated, as editable exactly
                // when isOn and the content type is "1".
                ParamBase paramBase = paramTemplate.FirstOrDefault(x => x.Id == passivityBlock.ParamId);
                if (paramBase != null)
                {
                    paramBase.IsAllowEdit = isOn && "1".Equals(contacttypepb.Value);
                }
            }

            //获取table中的行参数（不带具体参数值）
            var tableParams = blockData.Table2D.TableParams.SelectMany(x => x.RowParams);
            //初始化每一行
            foreach (var rowItem in tableParams)
            {
                //设置 “行特性不可用”操作
                List<ParamBase> rowParams = rowItem.GetParamList();
                rowParams.AddRange(rowItem.GetVirtualParamList());
                // Each row uses its own copy of the content type parameter, matched by the id of
                // the template-level one, so rows can differ.
                ParamBase contenttypepb = rowParams.FirstOrDefault(x => x.Id == contacttypepb.Id);
                if (!tableCanUpdateRow)
                {
                    if (isOn)
                    {//点击群组附着按钮操作
                        // Same first-unlock rule as the template, judged by this row's content
                        // type value.
                        if ("1".Equals(contenttypepb.Value))
                        {
                            UpdateParamsIsAllowEdit(rowParams, passivityBlock.ParamId);
                        }
                        else
                        {
                            rowParams.ForEach(x => { x.IsAllowEdit = false; });
                        }
                    }
                }
                else
                {//切换模板或者切换详细参数
                    // In an already unlockable table, turning off also resets the row's key
                    // parameter to "0".
                    ParamBase itemParamBase = rowParams.FirstOrDefault(x => x.Id == passivityBlock.ParamId);
                    if (itemParamBase != null)
                    {
                        itemParamBase.IsAllowEdit = isOn && "1".Equals(contenttypepb.Value);
                        if (!isOn && !itemParamBase.Value.Equals("0"))
                        {
                            itemParamBase.Value = "0";
                        }
                    }
                }

                // A row stays editable only if some parameter with an id above zero is editable.
                // For example, a row where only the key parameter is editable keeps CanEdit true,
                // while a row with none becomes read-only.
                if (!rowParams.Where(p => p.Id > 0).Any(pb => pb.IsAllowEdit))
                {
                    rowItem.CanEdit = false;
                }
                else
                {
                    rowItem.CanEdit = true;
                }
            }
        }
        /// <summary>
        /// “被动参数列表”参数项
        /// </summary>
        /// <param name="parambases"></param>
        /// <param name="paramId"></param>
        private void UpdateParamsIsAllowEdit(List<ParamBase> parambases, int paramId)
        {
            // A null list is ignored.
            if (parambases == null) return;
            parambases.ForEach(x =>
            {
                // Exactly the parameters whose Id equals paramId become editable and all others
                // are locked; for example, ids {7, 12, 15} with paramId 12 leave only 12 editable.
                if (x.Id != paramId)
                {
                    x.IsAllowEdit = false;
                }
                else
                {
                    x.IsAllowEdit = true;
                }
            
            });
        }
        

        /// <summary>
        /// 初始化“组附着规则_初始化”
        /// </summary>
        /// <param name="template"></param>
        /// <param name="groupAttachmentParamBase"></param>
        /// <param name="relation"></param>
        private void InitgroupAttachment(TemplateBase template, ParamBase groupAttachmentParamBase, ComplexLink relation)
        {
            // Reads the saved switch value and runs the block update with isInit true, so no rows
            // are cleared and no dialog is shown.
            var isSelected = groupAttachmentParamBase.Value.Equals(_select);
            UpdateGroupAttach(template, isSelected, relation, true);
        }

        /// <summary>
        /// 更新table可用性
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="CanAdd"></param>
        /// <param name="CanBatchAdd"></param>
        /// <param name="CanCustomAdd"></param>
        /// <param name="CanDelete"></param>
        /// <param name="CanMove"></param>
        private void UpdateTable(BlockData blockData, bool isClear, bool CanAdd, bool CanBatchAdd, bool CanCustomAdd, bool CanDelete, bool CanMove)
        {
            // Rows are deleted before the flags are set, so a table can be cleared and then locked
            // against re-adding in one call.
            if (isClear)
            {
                blockData.Table.DeleteAllRows();
            }
            blockData.Table.CanAdd = CanAdd;
            blockData.Table.CanBatchAdd = CanBatchAdd;
            blockData.Table.CanCustomAdd = CanCustomAdd;
            blockData.Table.CanDelete = CanDelete;
            blockData.Table.CanMove = CanMove;
        }

        /// <summary>
        /// 被动应答状态A.当“当前群组主动请求策略_启用开关”/“群组附着_启用开关”为开时，“当前群组被动请求策略_重试间隔”/“当前群组被动请求策略_重试次数”的配置值激活（可编辑可用）；

        ///被动应答状态B.当“当前群组主动请求策略_启用开关”/“群组附着_启用开关”都为关时，“当前群组被动请求策略_重试间隔”/“当前群组被动请求策略_重试次数”的配置值禁用（不可编辑不可用）；
        /// </summary>
        /// <param name="groupSubscriberStatu"></param>
        /// <param name="groupAttachment"></param>
        /// <param name="currentGroupRetryInterval"></param>
        /// <param name="currentGroupRetryTimes"></param>
        private void SetCurrentGroupRetry(ParamBase groupSubscriberStatu, ParamBase groupAttachment, ParamBase currentGroupRetryInterval, ParamBase currentGroupRetryTimes)
        {
            // The retry interval and count are enabled when either switch is "1" and disabled only
            // when neither is. Their values are never changed, and either field may be null and is
            // then skipped.
            if (groupSubscriberStatu.Value.Equals(_select) || groupAttachment.Value.Equals(_select))
            {
                if (currentGroupRetryInterval != null)
                {
                    currentGroupRetryInterval.Enable = true;
                }
                if (currentGroupRetryTimes != null)
                {
                    currentGroupRetryTimes.Enable = true;
                }
            }
            else 
            {
                // Both switches unchecked: the retry fields stay visible but cannot be used.
                if (currentGroupRetryInterval != null)
                {
                    currentGroupRetryInterval.Enable = false;
                }
                if (currentGroupRetryTimes != null)
                {
                    currentGroupRetryTimes.Enable = false;
                }
            }
        }

        /// <summary>
        /// 组或者根据主叫号动态创建的SGL
        /// </summary>
        /// <param name="type"></param>
        /// <param name="groupAttachment"></param>
        /// <param name="groupAttachmentInRegistration"></param>
        private void SetGroupAttachmentInRegistration(SubProductType type, ParamBase groupAttachment, ParamBase groupAttachmentInRegistration)
        {

        }
    }
}
