/*
 * Sets capacity limits from the model number. Characters 3 and 5 of the first eight characters
 * choose the number of zones (pages of the zone 2D table), the channels per zone, and the maximum
 * rows of three other tables. Initiative indices 0 to 3 give the four blocks in that order. An
 * unmatched model returns null with nothing changed. Otherwise the per-zone row limit is also
 * applied to each existing zone table.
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
	public class ZoneAndChannelCountRule : ComlpexRuleBase
	{
		public override int GetLinkType()
		{
			return 2503;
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
			// The zone block is index 0, and the tables limited by secondMaxRows, thirdMaxRows and
			// fourthMaxRows are indices 1, 2 and 3.
			int zoneBlockId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam y) => y.Index == 0).BlockId;
			int secondBlockId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam y) => y.Index == 1).BlockId;
			int thirdBlockId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam y) => y.Index == 2).BlockId;
			int fourthBlockId = relation.InitiativeParamCollection.FirstOrDefault((InitiativeParam y) => y.Index == 3).BlockId;
			BlockData zoneBlockData = BlockDataFactory.Instance.FindBlockData(zoneBlockId, template);
			BlockData secondBlockData = BlockDataFactory.Instance.FindBlockData(secondBlockId, template);
			BlockData thirdBlockData = BlockDataFactory.Instance.FindBlockData(thirdBlockId, template);
			BlockData fourthBlockData = BlockDataFactory.Instance.FindBlockData(fourthBlockId, template);
			Table2dParam table2D = zoneBlockData.Table2D;
			string modelNumber = template.ModelNumber;
			int maxZones = 0;
			int maxChannelsPerZone = 0;
			int secondMaxRows = 0;
			int thirdMaxRows = 0;
			int fourthMaxRows = 0;
			// Substring(0, 8) needs a model number of at least eight characters; later checks read
			// further positions of the full string.
			string modelPrefix = modelNumber.Substring(0, 8);
			if (modelPrefix[5] == 'A' && modelPrefix[3] == '1')
			{
				maxZones = 2;
				maxChannelsPerZone = 16;
				thirdMaxRows = 32;
				secondMaxRows = 1;
			}
			else if (modelPrefix[5] == 'A' && modelPrefix[3] == '9')
			{
				maxZones = 8;
				maxChannelsPerZone = 16;
				thirdMaxRows = 128;
				secondMaxRows = 1;
				// Example: character 3 is '9' and character 5 is 'A', giving 8 zones and 128 rows;
				// if characters 15 to 18 read "B2B2", this becomes 10 zones and 160 rows.
				if (modelNumber.Substring(15, 4) == "B2B2")
				{
					maxZones = 10;
					thirdMaxRows = 160;
				}
			}
			else if (modelPrefix[5] == 'A' && modelPrefix[3] == '2')
			{
				maxZones = 2;
				maxChannelsPerZone = 16;
				thirdMaxRows = 32;
				secondMaxRows = 1;
			}
			else if (modelPrefix[5] == 'B' && modelPrefix[3] == '1')
			{
				// In the 'A' branches fourthMaxRows stays 0, and that 0 is still passed to
				// SetMaxRow below.
				maxZones = 4;
				maxChannelsPerZone = 16;
				thirdMaxRows = 128;
				secondMaxRows = 128;
				fourthMaxRows = 64;
			}
			else if (modelPrefix[5] == 'B' && modelPrefix[3] == '8')
			{
				maxZones = 8;
				maxChannelsPerZone = 16;
				thirdMaxRows = 128;
				secondMaxRows = 128;
				fourthMaxRows = 128;
			}
			else if (modelPrefix[5] == 'B' && modelPrefix[3] == '7')
			{
				maxZones = 8;
				maxChannelsPerZone = 16;
				thirdMaxRows = 256;
				secondMaxRows = 256;
				fourthMaxRows = 128;
			}
			else if (modelPrefix[3] == '6')
			{
				if (ModelNumberHelper.IsS35B3(modelNumber))
				{
					// S35B3 models get 6 zones and other '6' models get 12; S35U1KR raises the
					// second table to 256 rows.
					maxZones = 6;
				}
				else
				{
					maxZones = 12;
				}
				maxChannelsPerZone = 88;
				secondMaxRows = 128;
				thirdMaxRows = 128;
				fourthMaxRows = 160;
				if (ModelNumberHelper.IsS35U1KR(modelNumber))
				{
					secondMaxRows = 256;
				}
			}
			else
			{
				return null;
			}
			// The zone count becomes the page limit of the 2D table, and channels per zone become
			// its row limit.
			table2D.MaxPages = maxZones;
			table2D.MaxRowCount = maxChannelsPerZone;
			secondBlockData.Table.SetMaxRow(secondMaxRows);
			thirdBlockData.Table.SetMaxRow(thirdMaxRows);
			fourthBlockData.Table.SetMaxRow(fourthMaxRows);
			// With no zone tables yet, only the block-level limits are set.
			if (table2D.TableParams == null || table2D.TableParams.Count == 0)
			{
				return passivityParamBases;
			}
			for (int i = 0; i < table2D.TableParams.Count; i++)
			{
				TableParam tableParam = table2D.TableParams[i];
				// The sixth zone table (i == 5) on '6' models whose characters 17 and 18 are "B3"
				// is set to 88 rows.
				if (modelPrefix[3] == '6' && i == 5 && modelNumber.Substring(17, 2) == "B3")
				{
					tableParam.SetMaxRow(88);
				}
				else
				{
					tableParam.SetMaxRow(maxChannelsPerZone);
				}
			}
			return passivityParamBases;
		}
	}
}
