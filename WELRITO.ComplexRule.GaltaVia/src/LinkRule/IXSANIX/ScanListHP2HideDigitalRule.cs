/*
 * For model numbers with 'A' as the sixth character, forces the attached parameter with id 1191 to
 * "1" and makes it disabled and hidden. It does this both in the 2D table's AttachDataTemplate and
 * in the attached data of every existing table, so both places agree. The block comes from the
 * initiative parameter at index 0. Other models are left untouched, and the passivity parameters
 * are returned unchanged.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
	public class ScanListHP2HideDigitalRule : ComlpexRuleBase
	{
		public override int GetLinkType()
		{
			return 2504;
		}

		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.AnalogRadio;
		}

		protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
			{
				return null;
			}
			// The initiative parameter at index 0 supplies the block whose 2D table carries
			// parameter 1191.
			int blockId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam y) => y.Index == 0).BlockId;
			if (this.IsHP2(template.ModelNumber))
			{
				BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
				List<ParamBase> attachDataTemplate = blockData.Table2D.AttachDataTemplate;
				ParamBase designatedChannel = attachDataTemplate.FirstOrDefault((ParamBase p) => p.Id == 1191);
				if (designatedChannel != null)
				{
					designatedChannel.Value = "1";
					designatedChannel.Enable = false;
					designatedChannel.Visiable = false;
				}
				// If the 2D table has no tables yet, only the template is updated, and null is
				// returned instead of the passivity list.
				if (blockData.Table2D.TableParams == null || blockData.Table2D.TableParams.Count == 0)
				{
					return null;
				}
				// ToList iterates a snapshot of the table list while each table's attached
				// parameter is changed.
				blockData.Table2D.TableParams.ToList().ForEach(delegate(TableParam table)
				{
					designatedChannel = table.AttachedData.FirstOrDefault((ParamBase p) => p.Id == 1191);
					if (designatedChannel != null)
					{
						designatedChannel.Value = "1";
						designatedChannel.Enable = false;
						designatedChannel.Visiable = false;
					}
				});
			}
			return passivityParamBases;
		}

		/// <summary>
		/// Checks only the character at index 5, so "ABCDEA" gives true; a null or empty model
		/// number gives false.
		/// </summary>
		private bool IsHP2(string modelNumber)
		{
			if (string.IsNullOrEmpty(modelNumber))
			{
				return false;
			}
			char c = modelNumber[5];
			if (c != 'A')
			{
				return false;
			}
			return true;
		}
	}
}
