/*
 * Checks a one-touch call entry on DM4600 (link 8018). It reads five initiative parameters by
 * relation index: contact type, call type, contact id, message and status. It returns the
 * parameters that still need a value. "255" marks an unset type or status, "0" an unset contact
 * id, and a blank message counts as missing. If the contact id belongs to a background group, the
 * error is recorded on that parameter and null is returned.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
	public class TrunkingOneTouchCallRule : ComlpexRuleBase
	{
		/// <summary>
		/// Sentinel for no call type chosen; AppliedPassivityParamRule compares the same literal
		/// directly.
		/// </summary>
		private const string _callTypeDefaultValue = "255";

		private const string _contactTypeDefaultValue = "255";

		private const string _contactIdDefaultValue = "0";

		private const string _messageCallTypeValue = "1";

		private const string _statusCallTypeValue = "2";

		private const string _defaultStatusValue = "255";

		public override int GetLinkType()
		{
			return 8018;
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.DM4600;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
			{
				return null;
			}
			List<ParamBase> result = new List<ParamBase>();
			ParamBase contactTypePb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
			ParamBase callTypePb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
			ParamBase contactIdPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);
			ParamBase messagePb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);
			ParamBase statusPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 4);
			// Passivity block index 5 points at the block and parameter that list background-group
			// contact ids.
			PassivityBlock backGroupContactIdConfig = relation.PassivityBlockCollection.FirstOrDefault((PassivityBlock x) => x.Index == 5);
			bool hasCallType = callTypePb.Value != "255";
			bool hasContactType = contactTypePb.Value != "255";
			bool hasContactId = contactIdPb.Value != "0";
			bool hasStatus = statusPb.Value != "255";
			bool hasMessage = !string.IsNullOrWhiteSpace(messagePb.Value);
			// Example: contact type "1" with contact id "0" returns only the contact id parameter;
			// with no contact type, setting any of call type, id or status returns the contact
			// type parameter.
			if (hasContactType)
			{
				if (!hasContactId)
				{
					result.Add(contactIdPb);
					return result;
				}
				// Null here, rather than a list, reports the group-id conflict that IsInBackGroup
				// has already stored on contactIdPb.
				if (this.IsInBackGroup(contactTypePb, contactIdPb, backGroupContactIdConfig, template))
				{
					return null;
				}
				if (hasCallType)
				{
					// Call type "2" requires a status and "1" requires a non-blank message; any
					// other call type needs nothing more and returns an empty list.
					if (callTypePb.Value.Equals("2"))
					{
						if (hasStatus)
						{
							return result;
						}
						result.Add(statusPb);
						return result;
					}
					else
					{
						if (callTypePb.Value.Equals("1"))
						{
							if (hasMessage)
							{
								return result;
							}
							result.Add(messagePb);
							return result;
						}
						return result;
					}
				}
				else
				{
					// A contact type with no call type asks for the call type.
					result.Add(callTypePb);
				}
			}
			else if (hasCallType || hasContactId || hasStatus)
			{
				result.Add(contactTypePb);
			}
			return result;
		}

		/// <summary>
		/// Applies only to contact types that MPTDialExtend classifies as Normal. It collects the
		/// UiValue of the configured parameter from every row of the background-group table and
		/// compares it with the contact id's UiValue. Null inputs, a missing block or a missing
		/// table give false.
		/// </summary>
		private bool IsInBackGroup(ParamBase currentTypePb, ParamBase currentIdPb, PassivityBlock backGroupContactIdConfig, TemplateBase template)
		{
			if (currentTypePb == null || currentIdPb == null || backGroupContactIdConfig == null)
			{
				return false;
			}
			if (MPTDialExtend.AnalyzingDialIdType(currentTypePb.Value) != DialIdType.Normal)
			{
				return false;
			}
			BlockData blockData = BlockDataFactory.Instance.FindBlockData(backGroupContactIdConfig.BlockId, template);
			if (blockData == null || blockData.Table == null)
			{
				return false;
			}
			List<string> backGroupIds = new List<string>();
			blockData.Table.RowParams.ToList().ForEach(delegate(RowItemParam x)
			{
				backGroupIds.Add(x.GetParamByParamId(backGroupContactIdConfig.ParamId).UiValue);
			});
			if (backGroupIds.Contains(currentIdPb.UiValue))
			{
				// On a match, marks the id as IdUsed with the localized "GroupIdCannotEdit" text
				// before reporting true.
				currentIdPb.SetValidateResult(ErrorTypeEnum.IdUsed);
				currentIdPb.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("GroupIdCannotEdit");
				return true;
			}
			return false;
		}
	}
}
