/*
 * Keeps a group attachment switch (initiative Index 1) and a group registration switch (initiative
 * Index 0) consistent with the parameters and table blocks that depend on them. Every parameter
 * and block is found by its Index in the ComplexLink relation, so that index layout binds
 * configuration to code. A null event argument runs the initial pass, which sets enable states and
 * table permissions without deleting rows. A value change runs the update pass, which may ask the
 * user to confirm turning the attachment on, keeps both switches from being on together, and
 * returns the parameters it touched. Switch values are compared as the strings "1" (on) and "0"
 * (off).
 */
namespace WELRITO.ComplexRule
{
	using CommonBase.BaseDefine;
	using DBService.Common.EnumsDefine;
	using DotNet.Language;
	using WELRITO.Config;
	using WELRITO.Data;
	using WELRITO.Data.BusinessData;
	using WELRITO.DataManager;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class GroupAttachmentRule : ComlpexRuleBase
	{
		#region Constants

		/// <summary>
		/// 取消选中
		/// </summary>
		private const string _unSelect = "0";

		/// <summary>
		/// 选中
		/// </summary>
		private const string _select = "1";

		/// <summary>
		/// 空值
		/// </summary>
		private const string _none = "0";

		#endregion

		#region Ovrrides

		/// <summary>
		/// 获取联动类型
		/// </summary>
		/// <returns>
		/// 联动类型
		/// </returns>
		public override int GetLinkType()
		{
			return 3020;
		}

		/// <summary>
		/// 获取产品类型
		/// </summary>
		/// <returns>
		/// 产品类型
		/// </returns>
		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.NB;
		}

		/// <summary>
		/// 应用被动参数联动
		/// </summary>
		/// <param name="initiativeParamBases">主动基参数</param>
		/// <param name="passivityParamBases">被动基参数</param>
		/// <param name="relation">参数联动</param>
		/// <param name="args">使用事件参数</param>
		/// <param name="template">模板(如果 args 为 null，则 template 不可为 null)</param>
		/// <returns>
		/// 被影响参数集合
		/// </returns>
		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			// Returns null, meaning no affected parameters, when inputs are missing or the
			// relation lists no passive parameters; the Index lookups below rely on these lists
			// being non-empty.
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
			{
				return null;
			}

			// 如果不为值改变来源
			if (args != null && args.Source != UpdateSource.ValueChanged)
			{
				// Only a null args (the initial pass) or a value change gets past this point.
				// Changes from any other source, a data load among them, are ignored by this rule.
				return null;
			}

			// A null args means the initial pass; template is then required because the model
			// number and all blocks are read from it.
			if (args == null)
			{
				// 为初始化
				return this.InitRule(template, relation, initiativeParamBases, passivityParamBases);
			}

			// The source is ValueChanged here, so args is expected to be a ValueChangedArgs;
			// UpdateRule reads its CurrentParamBase to tell which parameter changed.
			ValueChangedArgs realChangedArgs = args as ValueChangedArgs;

			return this.UpdateRule(template, relation, initiativeParamBases, passivityParamBases, realChangedArgs);
		}

		#endregion

		#region SpecialLogic

		/// <summary>
		/// Initial pass: resolves the two initiative switches and three passive parameters by
		/// Index, sets enable states, then applies block permissions. Returns null because nothing
		/// is reported as changed on load.
		/// </summary>
		private ICollection<ParamBase> InitRule(TemplateBase template, ComplexLink relation, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases)
		{
			SubProductType type = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);

			// 当前组注册定时器 GroupRegistrationTimer
			ParamBase currentGroupRegisteredStatuParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

			// 组漫游 GroupAttachment
			ParamBase groupAttachmentInitiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

			// 当前组漫游间隔 CurrGroupRetryInterval
			ParamBase currGroupRetryIntervalPassivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

			// 组漫游注册状态 NB_GroupRegisteredStatu
			ParamBase nbGroupRegisteredStatu = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

			// 当前组漫游最大尝试次数 GroupAttachRetryTimes
			ParamBase currGroupAttachTransmissionTimes = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

			// The passive parameters at Index 1 and 2 are enabled when either switch is "1" and
			// disabled otherwise.
			this.SetCurrentGroupRetry(currentGroupRegisteredStatuParam, groupAttachmentInitiativeParam, nbGroupRegisteredStatu, currGroupAttachTransmissionTimes);

			this.SetGroupAttachmentInRegistration(type, groupAttachmentInitiativeParam, currGroupRetryIntervalPassivityParam);

			// Applies block and table permissions for the loaded attachment value with isInit
			// true, so UpdateTable does not delete existing rows.
			this.InitgroupAttachment(template, groupAttachmentInitiativeParam, relation);

			return null;
		}

		/// <summary>
		/// Update pass: reacts to one changed value and returns the parameters whose value or state
		/// it may have changed.
		/// </summary>
		private ICollection<ParamBase> UpdateRule(TemplateBase template, ComplexLink relation, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ValueChangedArgs valueChangedArgs)
		{
			SubProductType type = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber);

			// 当前组注册定时器
			ParamBase currentGroupRegisteredStatuParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

			ParamBase groupAttachmentInitiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

			ParamBase currGroupRetryIntervalPassivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

			ParamBase nbGroupRegisteredStatu = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

			ParamBase currGroupAttachTransmissionTimes = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);

			// The three passive parameters are always reported because their Enable state is
			// recomputed below; any of them may still be null here.
			ICollection<ParamBase> affectParamBases = new List<ParamBase> { currGroupRetryIntervalPassivityParam, nbGroupRegisteredStatu, currGroupAttachTransmissionTimes };

			// Only a change of the attachment switch itself touches the blocks; other changes go
			// straight to the exclusion and enable steps.
			if (valueChangedArgs.CurrentParamBase.Id == groupAttachmentInitiativeParam.Id)
			{
				if (!this.UpdateGroupAttach(template, valueChangedArgs, relation, passivityParamBases))
				{
					// The user declined turning the attachment on and it was reset to "0"; only
					// that switch is reported and the remaining steps are skipped.
					return new List<ParamBase> { groupAttachmentInitiativeParam };
				}

				// Index 3 is the parameter ResetDynamicGroupPublicSGL may have changed, so it is
				// reported as well.
				PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
				if (passivityParam != null)
				{
					ParamBase pb = template.GetParamBase(passivityParam.ParamId);
					if (pb != null)
					{
						affectParamBases.Add(pb);
					}
				}
			}

			// Runs before SetCurrentGroupRetry so enable states are computed from the switch
			// values after one of them may have been turned off.
			this.UpdateGroupType(groupAttachmentInitiativeParam, currentGroupRegisteredStatuParam, valueChangedArgs, affectParamBases);

			this.SetCurrentGroupRetry(currentGroupRegisteredStatuParam, groupAttachmentInitiativeParam, nbGroupRegisteredStatu, currGroupAttachTransmissionTimes);

			this.SetGroupAttachmentInRegistration(type, groupAttachmentInitiativeParam, currGroupRetryIntervalPassivityParam);

			// Drops null entries for unresolved parameters; Except also yields distinct items, so
			// a parameter added twice is reported once.
			IEnumerable<ParamBase> affectItems = affectParamBases.Where(x => x == null);
			affectParamBases = affectParamBases.Except(affectItems).ToList();

			return affectParamBases;
		}

		/// <summary>
		/// Keeps the attachment and registration switches from both being "1": the one that just
		/// changed stays on and the other is turned off. Example: registration is "1" and the user
		/// sets attachment to "1"; the changed parameter is not the registration switch, so
		/// registration becomes "0".
		/// </summary>
		private void UpdateGroupType(ParamBase groupAttachment, ParamBase groupSubscriberStatu, ValueChangedArgs valueChangedArgs, ICollection<ParamBase> affectParamBases)
		{
			if (groupAttachment == null || groupSubscriberStatu == null || valueChangedArgs == null)
			{
				return;
			}

			if (!groupAttachment.Value.Equals(_select) || !groupSubscriberStatu.Value.Equals(_select))
			{
				return;
			}

			// The registration switch was the one turned on, so the attachment switch is turned
			// off through its UI value; without a CollectionRange nothing is changed or reported.
			if (valueChangedArgs.CurrentParamBase.Id == groupSubscriberStatu.Id)
			{
				// 组漫游 选择 被设置为 未选中，而组漫游开关 检索设置为 选中
				if (groupAttachment.CollectionRange != null)
				{
					var unselectString = groupAttachment.CollectionRange.GetUiValue(_unSelect);
					groupAttachment.SetUIValue(unselectString);
					affectParamBases.Add(groupAttachment);
				}
				return;
			}

			// 当组注册开关已经为选中，且组漫游为选中时，则关闭组漫游开关
			groupSubscriberStatu.Value = _unSelect;
			affectParamBases.Add(groupSubscriberStatu);
		}

		/// <summary>
		/// Returns false when the user cancels the confirmation for turning the attachment on, true
		/// after the blocks have been updated for the new value. Turning it off asks nothing.
		/// </summary>
		private bool UpdateGroupAttach(TemplateBase template, ValueChangedArgs valueChangedArgs, ComplexLink relation, ICollection<ParamBase> passivityParamBases)
		{
			// 如果检索的值为选中，则做一下限制
			if (valueChangedArgs.CurrentParamBase.Value == _select)
			{
				// Raised as a question through OnMessageHandler; the refusal comes back as
				// IsCancel on this same args object, read right after.
				MessageEventArgs args = new MessageEventArgs(LanguagePackage.FindKey("AlterGroupAttachMsg"), MessageTypeEnum.询问);
				this.OnMessageHandler(args);
				if (args.IsCancel)
				{
					// 还原更改
					if (valueChangedArgs.CurrentParamBase.CollectionRange != null)
					{
						string cancelvalue = valueChangedArgs.ChangedValue;
						valueChangedArgs.CurrentParamBase.CollectionRange.GetUiValue(cancelvalue);

						// 设为未选中
						valueChangedArgs.CurrentParamBase.Value = _unSelect;
					}

					// 设置为不可修改
					passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId).Enable = false;

					// On cancel no block is touched, so tables keep the permissions they had.
					return false;
				}
			}

			// Any value other than "1" counts as off.
			bool isSelect = valueChangedArgs.CurrentParamBase.Value.Equals(_select);

			this.UpdateGroupAttach(template, isSelect, relation);

			return true;
		}

		/// <summary>
		/// Applies the attachment state to the blocks at Index 0 to 4, then to the passive
		/// parameter at Index 3. Missing blocks are skipped, isInit only matters for non-2D tables,
		/// and the result is always true.
		/// </summary>
		private bool UpdateGroupAttach(TemplateBase template, bool isSelected, ComplexLink relation, bool isInit = false)
		{
			// 组漫游分析规则
			PassivityBlock groupAllowHomeCountryGroupListBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

			// 组漫游分析结果
			PassivityBlock groupAnalyzeResultBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

			// 组漫游拒绝服务
			PassivityBlock groupPrefererdAslistBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);

			// 组漫游SUB项
			PassivityBlock groupSubItemBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);

			// 组漫游开启被拜访移动台列表
			PassivityBlock grouphomegrouplistBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);

			// Blocks 0 to 2 share one treatment: 2D tables are enabled or disabled, other tables
			// get their row permissions set.
			if (groupAllowHomeCountryGroupListBlock != null)
			{
				this.UpdateBlockData(template, groupAllowHomeCountryGroupListBlock.BlockId, isSelected, isInit);
			}

			if (groupAnalyzeResultBlock != null)
			{
				this.UpdateBlockData(template, groupAnalyzeResultBlock.BlockId, isSelected, isInit);
			}

			if (groupPrefererdAslistBlock != null)
			{
				this.UpdateBlockData(template, groupPrefererdAslistBlock.BlockId, isSelected, isInit);
			}

			// Block 3 is a 2D table where, while the attachment is on, only one column stays
			// editable.
			if (groupSubItemBlock != null)
			{
				this.UpdateSubGroup(template, groupSubItemBlock, isSelected);
			}

			// The home group list block follows initiative parameter Index 3, not isSelected.
			if (grouphomegrouplistBlock != null)
			{
				// 被拜访国是否开启拜访移动台开关
				ParamBase grouphomegrouplistPb = template.GetParamBase(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);
				if (grouphomegrouplistPb != null)
				{
					bool isOn = grouphomegrouplistPb.Value.Equals(_select);

					// The contact type parameter id comes from the block entry at Index 5 of
					// PassivityBlockCollection; its value "1" is what allows editing in
					// UpdateHomeGroupListStatus.
					ParamBase contacttype = template.GetParamBase(relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 5).ParamId);

					this.UpdateHomeGroupListStatus(template, grouphomegrouplistBlock, isOn, contacttype);
				}
			}

			// Runs in both passes, so the Index 3 parameter always follows the attachment switch.
			this.ResetDynamicGroupPublicSGL(template, relation, isSelected);

			return true;
		}

		/// <summary>
		/// 动态组允许公共条件设置
		/// </summary>
		/// <param name="template">模板</param>
		/// <param name="relation">组漫游配置</param>
		/// <param name="isSelected">组漫游是否选中</param>
		private void ResetDynamicGroupPublicSGL(TemplateBase template, ComplexLink relation, bool isSelected)
		{
			// 动态组允许公共条件
			PassivityParam allowPublicSGLParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
			if (allowPublicSGLParam == null)
			{
				return;
			}

			ParamBase allowPublicSGLParamBase = template.GetParamBase(allowPublicSGLParam.ParamId);
			if (allowPublicSGLParamBase != null)
			{
				// On: the parameter is only enabled and its value kept. Off: it is first set to
				// the UI value for "0" when it has a CollectionRange, then disabled.
				if (isSelected)
				{
					allowPublicSGLParamBase.Enable = true;
					return;
				}

				if (allowPublicSGLParamBase.CollectionRange != null)
				{
					string unSelectString = allowPublicSGLParamBase.CollectionRange.GetUiValue(_unSelect);
					allowPublicSGLParamBase.SetUIValue(unSelectString);
				}

				allowPublicSGLParamBase.Enable = false;
			}
		}

		private void UpdateBlockData(TemplateBase template, int blockId, bool isSelected, bool isInit)
		{
			BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
			if (blockData == null)
			{
				return;
			}

			// For BlockType.二维表 blocks only Table2D.Enable follows the switch; rows and row
			// permissions are left as they are.
			if (blockData.BlockType == BlockType.二维表)
			{
				if (isSelected)
				{
					blockData.Table2D.Enable = true;
				}
				else
				{
					blockData.Table2D.Enable = false;
				}

				return;
			}

			if (isSelected)
			{
				// For other tables, turning roaming on deletes all rows (except on the initial
				// pass) and blocks every kind of adding, deleting and moving. Turning it off keeps
				// the rows and allows all of these.
				this.UpdateTable(blockData, !isInit, false, false, false, false, false);
			}
			else
			{
				this.UpdateTable(blockData, false, true, true, true, true, true);
			}
		}

		/// <summary>
		/// Row updating for the whole 2D table follows the switch. When on, in the data template
		/// and in every row (virtual parameters included) only the parameter with
		/// passivityBlock.ParamId stays editable. When off, that parameter is reset to "0" in every
		/// row and editability flags are left unchanged.
		/// </summary>
		private void UpdateSubGroup(TemplateBase template, PassivityBlock passivityBlock, bool isSelected)
		{
			BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
			if (blockData == null || blockData.Table2D == null)
			{
				return;
			}

			blockData.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = isSelected);
			blockData.Table2D.CanUpdateRow = isSelected;

			IEnumerable<RowItemParam> rowList = blockData.Table2D.TableParams.SelectMany(x => x.RowParams);
			if (isSelected)
			{
				List<ParamBase> parambases = blockData.Table2D.DataTemplate.GetParamList();
				this.UpdateParamsIsAllowEdit(parambases, passivityBlock.ParamId);
				foreach (RowItemParam row in rowList)
				{
					List<ParamBase> rowParambases = row.GetParamList();
					rowParambases.AddRange(row.GetVirtualParamList());
					this.UpdateParamsIsAllowEdit(rowParambases, passivityBlock.ParamId);
				}
			}
			else
			{
				foreach (RowItemParam row in rowList)
				{
					ParamBase pb = row.GetParamByParamId(passivityBlock.ParamId);
					if (pb != null && !pb.Value.Equals("0"))
					{
						pb.Value = "0";
					}
				}
			}
		}

		/// <summary>
		/// Sets which cells of the home group list may be edited, from the list switch (isOn) and
		/// the contact type value "1". The earlier CanUpdateRow picks the path: a table that was
		/// not updatable gets editability set for every parameter on switch-on, while an updatable
		/// one only has its target parameter adjusted.
		/// </summary>
		private void UpdateHomeGroupListStatus(TemplateBase template, PassivityBlock passivityBlock, bool isOn, ParamBase contacttypepb)
		{
			BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId, template);
			if (blockData == null || blockData.Table2D == null)
			{
				return;
			}

			// Read before row updating is granted below, so it reflects the state before this
			// call.
			bool oldCanUpdateRow = blockData.Table2D.CanUpdateRow;

			// Row updating is only granted here; switching off does not revoke it.
			if (isOn)
			{
				blockData.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = isOn);
				blockData.Table2D.CanUpdateRow = isOn;
			}

			List<ParamBase> parambases = blockData.Table2D.DataTemplate.GetParamList();

			// Coming from a non-updatable table with the switch off, the data template is left
			// unchanged.
			if (!oldCanUpdateRow)
			{
				if (isOn)
				{
					// Contact type "1" leaves only the target column editable; any other value
					// makes the whole template read-only.
					if ("1" == contacttypepb.Value)
					{
						this.UpdateParamsIsAllowEdit(parambases, passivityBlock.ParamId);
					}
					else
					{
						parambases.ForEach(x => x.IsAllowEdit = false);
					}
				}
			}
			else
			{
				ParamBase gparamBase = parambases.FirstOrDefault(x => x.Id == passivityBlock.ParamId);
				if (gparamBase != null)
				{
					// Example: isOn true and contact type "0" gives false, so the target column is
					// locked.
					gparamBase.IsAllowEdit = isOn && "1" == contacttypepb.Value;
				}
			}

			IEnumerable<RowItemParam> rowList = blockData.Table2D.TableParams.SelectMany(x => x.RowParams);

			foreach (RowItemParam row in rowList)
			{
				List<ParamBase> rowParambases = row.GetParamList();
				rowParambases.AddRange(row.GetVirtualParamList());

				// Each row carries its own contact type value, found by the id of the template's
				// contact type parameter.
				ParamBase contacttypeparamBase = rowParambases.FirstOrDefault(x => x.Id == contacttypepb.Id);

				if (!oldCanUpdateRow)
				{
				if (isOn)
				{
					if ("1" == contacttypeparamBase.Value)
					{
						this.UpdateParamsIsAllowEdit(rowParambases, passivityBlock.ParamId);
					}
					else
					{
							rowParambases.ForEach(x => x.IsAllowEdit = false);
					}
				}
				}
				else
				{
					ParamBase gparamBase = rowParambases.FirstOrDefault(x => x.Id == passivityBlock.ParamId);
				if (gparamBase != null)
				{
					gparamBase.IsAllowEdit = isOn && "1" == contacttypeparamBase.Value;
					}

					// Switching off an already updatable list also clears the target value to "0"
					// in each row.
					if (!isOn && gparamBase != null && !gparamBase.Value.Equals("0"))
					{
						gparamBase.Value = "0";
				}
				}
				// A row stays editable only while at least one parameter with a positive Id is
				// editable. Example: once the switch-off path locks the target, a row with no
				// other editable positive-Id parameter gets CanEdit false.
				if (!rowParambases.Where(p => p.Id > 0).Any(pb => pb.IsAllowEdit))
				{
					row.CanEdit = false;
				}
				else
				{
					row.CanEdit = true;	
				}
			}
		}

		/// <summary>
		/// Makes exactly the parameters whose Id equals paramId editable and every other one
		/// read-only; a null list is ignored.
		/// </summary>
		private void UpdateParamsIsAllowEdit(List<ParamBase> parambases, int paramId)
		{
			if (parambases == null)
			{
				return;
			}

			parambases.ForEach(
				    x =>
				    {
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
		/// 初始化组漫游
		/// </summary>
		/// <param name="template">模板</param>
		/// <param name="groupAttachmentParamBase">组漫游</param>
		/// <param name="relation">组漫游配置</param>
		private void InitgroupAttachment(TemplateBase template, ParamBase groupAttachmentParamBase, ComplexLink relation)
		{
			// isInit true lets non-2D tables keep their loaded rows while permissions are applied.
			bool isSelected = groupAttachmentParamBase.Value.Equals(_select);

			this.UpdateGroupAttach(template, isSelected, relation, true);
		}

		/// <summary>
		/// Rows are deleted before the permission flags are set; every flag is assigned as passed,
		/// so callers set all five together.
		/// </summary>
		private void UpdateTable(BlockData blockData, bool isClear, bool CanAdd, bool CanBatchAdd, bool CanCustomAdd, bool CanDelete, bool CanMove)
		{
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
		/// 当前组注册定时器和当前组漫游间隔
		/// </summary>
		/// <param name="groupSubscriberStatu">组注册开关</param>
		/// <param name="groupAttachment">组漫游</param>
		/// <param name="currentGroupRetryInterval">当前组注册间隔</param>
		/// <param name="currentGroupRetryTimes">当前组漫游间隔</param>
		private void SetCurrentGroupRetry(ParamBase groupSubscriberStatu, ParamBase groupAttachment, ParamBase currentGroupRetryInterval, ParamBase currentGroupRetryTimes)
		{
			// Either switch at "1" enables both targets; a null target is skipped, but both
			// switches are read directly and must be present.
			if (groupSubscriberStatu.Value.Equals(_select) || groupAttachment.Value.Equals(_select))
			{
				if (currentGroupRetryInterval != null)
				currentGroupRetryInterval.Enable = true;
				if (currentGroupRetryTimes != null)
				currentGroupRetryTimes.Enable = true;
			}
			else
			{
				if (currentGroupRetryInterval != null)
				currentGroupRetryInterval.Enable = false;
				if (currentGroupRetryTimes != null)
				currentGroupRetryTimes.Enable = false;
			}
		}

		private void SetGroupAttachmentInRegistration(SubProductType type, ParamBase groupAttachment, ParamBase groupAttachmentInRegistration)
		{
		}

		#endregion
	}
}
