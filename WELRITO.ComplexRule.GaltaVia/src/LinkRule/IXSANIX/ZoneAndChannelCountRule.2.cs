/*
 * Sets capacity limits on four table blocks according to the template's model number. The
 * initiative entries with Index 0 to 3 give the zone 2D table, the channel table, the channel
 * RX/TX table and the scan list table. Limits are chosen from the characters at positions 3 and 5,
 * and two further substrings adjust some cases. An unrecognized model returns null before any
 * limit is changed. The zone block gets a page count and a row limit, and that row limit is then
 * repeated on each existing zone table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.DataManager;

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
      return LinkProductType.A6;
    }

    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {

      if (initiativeParamBases == null ||
        passivityParamBases == null ||
        relation == null ||
        !initiativeParamBases.Any() ||
        !passivityParamBases.Any())
      {
        return null;
      }

      //找到被动参考的blockId
      int zoneArrayBlockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).BlockId;
      int channelArrayBlockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).BlockId;
      int channelRXTX = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).BlockId;
      int scanListBlockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).BlockId;

      //通过id找到要改动的blockId
      var passivityZoneArrayBlockData = BlockDataFactory.Instance.FindBlockData(zoneArrayBlockId, template);
      var passivityChannelArrayBlockData = BlockDataFactory.Instance.FindBlockData(channelArrayBlockId, template);
      var passivityChannelRXTXlockData = BlockDataFactory.Instance.FindBlockData(channelRXTX, template);
      var passivityScanListData = BlockDataFactory.Instance.FindBlockData(scanListBlockId, template);

      var passivityZoneTable = passivityZoneArrayBlockData.Table2D;
      string modleNumer = template.ModelNumber;

      int ZoneTableMax = 0;
      int maxZoneChannelRow = 0;
      int maxChannelRxtxRow = 0;
      int maxChannelRow = 0;
      int maxScanListRow = 0;

      // The model number needs at least 41 characters for the second substring, which covers
      // positions 38 to 40.
      string modelPart1 = modleNumer.Substring(0, 8);
      string modelPart2 = modleNumer.Substring(38, 3);

      // Branches test position 5 ('A' or 'B') together with position 3; 'A' models leave the scan
      // list limit at 0.
      if (modelPart1[5] == 'A' && modelPart1[3] == '1')
      {
        ZoneTableMax = 2;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 32;
        maxChannelRow = 1;
      }
      else if (modelPart1[5] == 'A' && modelPart1[3] == '9')
      {
        ZoneTableMax = 8;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 128;
        maxChannelRow = 1;
        // When positions 15 to 18 equal "B2B2", the '9' variant is raised to 10 pages and 160
        // RX/TX rows; it keeps 16 zone rows and 1 channel row.
        if (modleNumer.Substring(15, 4) == "B2B2")
        {
          ZoneTableMax = 10;
          maxChannelRxtxRow = 160;
        }
      }
      else if (modelPart1[5] == 'A' && modelPart1[3] == '2')
      {
        ZoneTableMax = 2;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 32;
        maxChannelRow = 1;
      }
      else if (modelPart1[5] == 'B' && modelPart1[3] == '1')
      {
        ZoneTableMax = 4;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 128;
        maxChannelRow = 128;
        maxScanListRow = 64;
      }
      else if (modelPart1[5] == 'B' && modelPart1[3] == '8')
      {
        ZoneTableMax = 8;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 128;
        maxChannelRow = 128;
        maxScanListRow = 128;
      }
      else if (modelPart1[5] == 'B' && modelPart1[3] == '7')
      {
        ZoneTableMax = 8;
        maxZoneChannelRow = 16;
        maxChannelRxtxRow = 256;
        maxChannelRow = 256;
        maxScanListRow = 128;

        // When positions 38 to 40 equal "012", a 'B'/'7' model uses 20 pages and 160 rows for
        // every table except the zones, which keep 16 rows.
        if (modelPart2 == "012")
        {
          ZoneTableMax = 20;
          maxZoneChannelRow = 16;
          maxChannelRxtxRow = 160;
          maxChannelRow = 160;
          maxScanListRow = 160;
        }
      }
      else
      {
        return null;
      }
      //设置页数
      passivityZoneTable.SetMaxPages(ZoneTableMax);
      //设置行数
      passivityZoneTable.SetMaxRow(maxZoneChannelRow);

      //设置信道的行数
      passivityChannelArrayBlockData.Table.SetMaxRow(maxChannelRow);
      //设置信道频率表格的行数
      passivityChannelRXTXlockData.Table.SetMaxRow(maxChannelRxtxRow);
      //设置扫描列表的行数
      passivityScanListData.Table.SetMaxRow(maxScanListRow);

      // Without existing zone tables, only the block-level limits apply, and the passive list is
      // still returned.
      if (passivityZoneTable.TableParams == null || passivityZoneTable.TableParams.Count == 0)
      {
        return passivityParamBases;
      }

      //对表格的zone的最大行数做处理
      passivityZoneTable.TableParams.ToList().ForEach(table => table.SetMaxRow(maxZoneChannelRow));

      return passivityParamBases;
    }

  }
}
